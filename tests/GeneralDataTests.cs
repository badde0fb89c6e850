using Xunit;
using static GeneralData;

public class GeneralDataTests : TestBase
{
	static ScoreEntry Entry(string name, int score, float time)
	{
		ScoreEntry e = new ScoreEntry(1);
		e.topic = name;
		e.correctAnswers[0] = 1;
		e.roundScores[0] = score;
		e.roundTimes[0] = time;
		return e;
	}

	[Theory]
	[InlineData(0, 5f, 0, 0f, true)]     // an empty best is always replaced
	[InlineData(20, 90f, 10, 30f, true)] // higher score
	[InlineData(10, 20f, 10, 30f, true)] // equal score, shorter time
	[InlineData(10, 30f, 10, 30f, false)] // equal score and time (or lower score)
	public void UpdateToLastIfBetter_KeepsTheBetterEntry(int lastScore, float lastTime, int bestScore, float bestTime, bool replaced)
	{
		ScoreEntry last = Entry("last", lastScore, lastTime);
		savedData.lastPlayedScoresList.Add(last);
		savedData.scoresList.Add(Entry("best", bestScore, bestTime));

		ScoreEntry_UpdateToLastIfBetter(1);

		ScoreEntry best = savedData.scoresList[0];
		Assert.NotSame(last, best);
		Assert.Equal(replaced ? "last" : "best", best.topic);
	}

	const string Early = "2026-01-01T10:00:00.0000000Z";
	const string Late = "2026-01-02T10:00:00.0000000Z";

	[Theory]
	[InlineData(true, Early, Late, true)]   // newer server copy wins
	[InlineData(true, Late, Late, false)]   // a tie (or an older copy) keeps the local copy
	[InlineData(true, "", "", false)]       // a server copy without timestamp is refused
	[InlineData(true, "", Early, true)]     // local copy without timestamp loses
	[InlineData(false, Late, Early, true)]  // no local progress: the server copy is taken
	public void ProcessPlayerProgress_MergesByTimestamp(bool localProgress, string localStamp, string serverStamp, bool serverWins)
	{
		savedData.topicIndex = 1;
		savedData.dateTimeSaved = localStamp;
		savedData.shuffledQuestionsData = localProgress ? new ShuffledQuestions() : null;

		ProcessPlayerProgress("{\"topicIndex\":2,\"dateTimeSaved\":\"" + serverStamp + "\"}");

		Assert.Equal(serverWins ? 2 : 1, savedData.topicIndex);
	}

	[Theory]
	[InlineData(200, false, false)]
	[InlineData(304, false, false)]
	[InlineData(404, false, true)]
	[InlineData(500, true, false)] // offline builds report no error
	public void IsStatusAnError_OnlyOutside2xxAnd304(int status, bool offline, bool error)
	{
		devVersion_NoInternet = offline;
		Assert.Equal(error, IsStatusAnError(status));
	}

	[Theory]
	[InlineData(65.25f, "01:05.25")]
	[InlineData(3725.5f, "01:02:05.50")]
	public void FormatSeconds_ShowsHoursOnlyWhenNonZero(float seconds, string text)
	{
		Assert.Equal(text, FormatSeconds(seconds));
	}
}
