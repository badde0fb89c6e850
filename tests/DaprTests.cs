using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;
using static GeneralData;

// The conversation minigame (Minigame_DAPR) in the scene the example builds, opened at its panel.
public class DaprTests : TestBase
{
	Minigame_DAPR dapr;

	// Online against a closed port of this machine, so results stay queued.
	void Open(DebugQuestionMode mode = DebugQuestionMode.NoDebug)
	{
		ServerDataSender.Delete_Save();
		scene = GameScene.Build(new SceneOptions { Server = "http://127.0.0.1:9", FirstPanel = "Minigame" });
		debugInfo.debugQuestionMode = mode;
		dapr = scene.Dapr;
	}

	static Minigame_DAPR_Data Data
	{
		get { return (Minigame_DAPR_Data)GameDataJSON_Data.data.minigame; }
	}

	// The next question asked is the first with that many parts.
	static MinigameQuestionDAPR AskNext(int parts)
	{
		int q = System.Array.FindIndex(Data.questions, x => x.part.Count == parts);
		Data.questionIndexes[(Data.questionIndex + 1) % Data.questionIndexes.Length] = q;
		return Data.questions[q];
	}

	void Intro()
	{
		foreach (string line in dapr.introLines)
		{
			Assert.True(EngineHost.RunUntil(() => dapr.tutorialPanelText.text == line, 5f));
			Assert.True(EngineHost.Click(scene.Find<Button>("Tutorial/Box/Next")));
		}
	}

	// The open answer buttons
	Button[] Buttons()
	{
		return dapr.answers.Where(a => a.motionState == EMBaseMotion.MotionState.Open).Select(a => a.GetComponentInChildren<Button>()).ToArray();
	}

	// Waits for the part's buttons, then clicks the correct or a wrong answer.
	void Answer(bool correct)
	{
		Assert.True(EngineHost.RunUntil(() => Buttons().Any(b => b.interactable), 10f));
		string prompt = dapr.speechBubble[0].speechText.text;
		MinigameQuestionDAPRConversation part = Data.questions.SelectMany(q => q.part).First(p => p.question == prompt);
		string text = correct ? part.correct.answer : part.wrong[0].answer;
		Assert.True(EngineHost.Click(Buttons().First(b => b.GetComponentInChildren<TextMeshProUGUI>().text == text)));
	}

	bool SummaryShown()
	{
		return dapr.summary.gameObject.activeInHierarchy;
	}

	[Fact]
	public void PlaysThroughToTheSummaryAndHandsOver()
	{
		Open();
		Intro();
		// the prompt first, the answers and the countdown two seconds later
		Assert.True(EngineHost.RunUntil(() => dapr.speechBubble[0].speechText.text != string.Empty, 5f));
		EngineHost.RunFor(1.8f);
		Assert.Empty(Buttons());
		Assert.True(dapr.countDown.IsStopped);
		EngineHost.RunFor(0.4f);
		Assert.Equal(2, Buttons().Length);
		Assert.False(dapr.countDown.IsStopped);
		int asked = 0;
		while (!SummaryShown())
		{
			Assert.True(EngineHost.RunUntil(() => Buttons().Any(b => b.interactable) || SummaryShown(), 10f));
			if (!SummaryShown())
			{
				Answer(true);
				asked++;
			}
		}
		// 10 questions, two-part ones answered twice
		Assert.Equal("10 / 10", dapr.summary.correctText.text);
		Assert.True(asked > 10);

		ScoreEntry e = savedData.lastPlayedScoresList.Single(x => x.topicID == Data.topicID);
		Assert.Equal(ScoreSystem.ScoreToString(e.roundScores[0]), dapr.summary.scoreText.text);
		Assert.InRange(e.roundScores[0], 1000, 1500);
		Assert.Equal(new[] { 10, 0, 0 }, e.correctAnswers);
		Assert.Equal(3, e.numStars);
		Assert.True(e.bTopicPassed);
		Assert.Equal(e.roundScores[0], savedData.scoresList.Single(x => x.topicID == Data.topicID).roundScores[0]);
		string queued = PlayerPrefs.GetString("sentScores");
		Assert.Contains("\"uTopicID\":" + Data.topicID + ",", queued);
		Assert.Contains("\"nScore\":" + e.GetTotalScore() + ",", queued);

		Assert.True(EngineHost.Click(scene.Find<Button>("Summary/Done")));
		Assert.False(Active("Minigame"));
		Assert.True(Active("GameOver"));
	}

	// One question of two parts (a correct one is the first test's): a wrong first part gets 0 with
	// its explanation, a wrong later part 50 (neutral: no failure, so 3 stars).
	[Theory]
	[InlineData(false, 0, 0)]
	[InlineData(true, 50, 3)]
	public void ScoresAWrongPart(bool first, int points, int stars)
	{
		Open(DebugQuestionMode.OneQuestion);
		MinigameQuestionDAPR q = AskNext(2);
		Intro();
		Answer(first);
		if (first)
		{
			Assert.True(EngineHost.RunUntil(() => dapr.speechBubble[0].speechText.text == q.part[1].question, 5f));
			Answer(false);
		}
		Assert.Equal(q.part[first ? 1 : 0].wrong[0].explain, dapr.wrongPanelText.text);
		Assert.True(EngineHost.Click(scene.Find<Button>("Wrong/Continue")));
		Assert.True(EngineHost.RunUntil(SummaryShown, 10f));

		ScoreEntry e = savedData.lastPlayedScoresList.Single(x => x.topicID == Data.topicID);
		Assert.Equal(points, e.roundScores[0]);
		Assert.Equal("0 / 1", dapr.summary.correctText.text);
		Assert.Equal(stars, e.numStars);
	}

	// A part with two wrong answers shows three buttons, and the second wrong one has its own
	// explanation.
	[Fact]
	public void ShowsAndExplainsASecondWrongAnswer()
	{
		Open(DebugQuestionMode.OneQuestion);
		MinigameQuestionDAPRConversation part = AskNext(1).part[0];
		part.wrong.Add(new Answer_Explain { answer = "Maybe later.", explain = "Later is still no." });
		Intro();
		Assert.True(EngineHost.RunUntil(() => Buttons().Count(b => b.interactable) == 3, 10f));
		Assert.True(EngineHost.Click(Buttons().First(b => b.GetComponentInChildren<TextMeshProUGUI>().text == "Maybe later.")));
		Assert.Equal("Later is still no.", dapr.wrongPanelText.text);
	}

	// No debug mode asks 10 (the first test) and OneQuestion one (the test above); AllQuestions asks
	// each question once.
	[Fact]
	public void AsksTheDebugModesQuestionCount()
	{
		Open(DebugQuestionMode.AllQuestions);
		Intro();
		while (!SummaryShown())
		{
			Answer(false);
			Assert.True(EngineHost.Click(scene.Find<Button>("Wrong/Continue")));
			Assert.True(EngineHost.RunUntil(() => Buttons().Any(b => b.interactable) || SummaryShown(), 10f));
		}
		Assert.Equal("0 / 4", dapr.summary.correctText.text);
		Assert.Equal(0, savedData.lastPlayedScoresList.Single(x => x.topicID == Data.topicID).numStars);
	}
}
