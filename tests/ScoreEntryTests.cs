/*
 * Tests of ScoreEntry scoring. Played builds an entry with chosen correct and wrong counts for
 * three rounds, and CalculateData turns them into percentages, stars and a pass against two marks.
 * The minigame tests set round data through ForceRoundData_Minigame or recalculate without it.
 */
using Xunit;
using static GeneralData;

public class ScoreEntryTests : TestBase
{
	// Round failures are wrong answers; -1 correct marks an unplayed round.
	static ScoreEntry Played(int c1, int f1, int c2, int f2, int c3)
	{
		ScoreEntry e = new ScoreEntry(1);
		e.correctAnswers = new int[] { c1, c2, c3 };
		// Round three never has wrong answers here; only its correct count varies.
		e.wrongAnswers = new int[] { f1, f2, 0 };
		return e;
	}

	[Theory]
	[InlineData(80, 60, 5, 0, 5, 0, -1, 3, true)]  // no failures
	[InlineData(80, 60, 4, 1, 3, 2, 0, 2, true)]   // 80% and 60%: both pass marks met exactly
	[InlineData(80, 60, 3, 1, 3, 2, 0, 1, false)]  // 75% < 80 but both reach half their marks
	[InlineData(80, 60, 1, 4, 5, 0, -1, 0, false)] // 20% < 40
	public void CalculateData_StarBandsAndPassMarks(int mark1, int mark2, int c1, int f1, int c2, int f2, int c3, int stars, bool passed)
	{
		ScoreEntry e = Played(c1, f1, c2, f2, c3);
		// For the second row, 4 of 5 is 80% and 3 of 5 is 60%, each equal to its mark, so the
		// topic passes with 2 stars.
		e.CalculateData(mark1, mark2);
		Assert.True(e.bTopicCompleted);
		Assert.Equal(stars, e.numStars);
		Assert.Equal(passed, e.bTopicPassed);
	}

	[Fact]
	public void CalculateData_WeightsPercentagesByPassMarks()
	{
		ScoreEntry e = Played(4, 1, 6, 4, 0);
		e.CalculateData(80, 60);
		// 4 of 5 is 80 and 6 of 10 is 60. Each ratio is its mark over the sum of the marks, 140,
		// and each adjusted value is percentage times ratio; for example, 80 × 80 / 140 ≈ 45.71.
		Assert.Equal(new[] { 80, 60 }, e.percentage);
		Assert.Equal(80f / 140f, e.percentageRatio[0], 5);
		Assert.Equal(60f / 140f, e.percentageRatio[1], 5);
		Assert.Equal(80f * 80f / 140f, e.adjustedPercentage[0], 4);
		Assert.Equal(60f * 60f / 140f, e.adjustedPercentage[1], 4);
	}

	[Fact]
	public void CalculateData_UnfinishedTopicHasNoStars()
	{
		ScoreEntry e = Played(5, 0, 4, 1, -1);
		e.numStars = 3;
		e.bTopicPassed = true;
		// The stars and pass set beforehand are cleared, because this topic does not count as
		// completed.
		e.CalculateData(80, 60);
		Assert.True(e.bRound3Played);
		Assert.False(e.bTopicCompleted);
		Assert.Equal(0, e.numStars);
		Assert.False(e.bTopicPassed);
	}

	[Fact]
	public void CalculateData_Round3CorrectAnswersCountForRound2()
	{
		ScoreEntry e = Played(5, 0, 6, 4, 3);
		e.CalculateData(80, 60);
		// Round 2 had 6 of 10; adding round 3's 3 correct gives 9 of 10, which is 90. With 4 it
		// gives 10 of 10, which is 100 and 3 stars.
		Assert.Equal(90, e.percentage[1]);

		e = Played(5, 0, 6, 4, 4);
		e.CalculateData(80, 60);
		Assert.Equal(100, e.percentage[1]);
		Assert.Equal(3, e.numStars);
	}

	[Theory]
	[InlineData(4, 0, 0, 3, true)]  // no failures
	[InlineData(1, 0, 1, 2, true)]  // a time-out is a failure: 1 correct against 1 failed
	[InlineData(2, 6, 2, 1, true)]  // 2 / 8 = 0.25
	[InlineData(1, 4, 1, 0, false)] // 1 / 5 = 0.2
	public void Minigame_StarBands(int correct, int wrong, int timeOut, int stars, bool passed)
	{
		ScoreEntry e = new ScoreEntry(99);
		// The row comments divide the correct answers by wrong plus timed-out answers; for
		// example, the third row is 2 / (6 + 2).
		e.ForceRoundData_Minigame(100, correct, wrong, timeOut, 10f);
		Assert.True(e.bTopicCompleted);
		Assert.Equal(stars, e.numStars);
		Assert.Equal(passed, e.bTopicPassed);
	}

	[Fact]
	public void Minigame_UncompletedKeepsEarlierStars()
	{
		ScoreEntry e = new ScoreEntry(99);
		e.numStars = 2;
		e.bTopicPassed = true;
		// With no minigame data, recalculating keeps the stars and pass set before.
		e.RecalculateMinigameScores();
		Assert.Equal(2, e.numStars);
		Assert.True(e.bTopicPassed);
	}
}
