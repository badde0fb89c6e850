/*
 * Checks what follows the end of play. PlayAll writes stats for each quiz topic and the minigame
 * straight into GeneralData, then presses the minigame panel's button to hand over. Offline tests
 * click through GameOver, Branding, Passed, Failed and Replay. They check the game-state mode, the
 * game mode, the scores and the topic index after each step. Online tests start the in-process
 * course server, sign in on a SignIn scene and load through the Loading panel. They then check the
 * boards, the course completion and the session the server receives, including queued results sent
 * on a later start.
 */
using System.Linq;
using CourseServer;
using UnityEngine;
using Xunit;
using static GeneralData;

// Game over, its next panels and the results sent, through the example's scene and the in-process course server.
public class GameOverTests : TestBase
{
	public GameOverTests()
	{
		// Run here as well as in Dispose, so state left by an earlier test class is cleared too.
		Reset();
	}

	// The queues and the replay are statics: none is left for the next test.
	static void Reset()
	{
		ServerDataSender.Delete_Save();
		Delete_UpdateHandler_Save();
		UpdateHandler_Load();
		// Overwrites any topic that ReplayedTopic_SkipsTheResult remembered.
		ComplianceGame.RememberTopicID(uint.MaxValue);
	}

	public override void Dispose()
	{
		Reset();
		base.Dispose();
	}

	void Build(string first)
	{
		EngineHost.Init(Application.persistentDataPath);
		// Offline exactly when no server has been started and url is still null.
		scene = GameScene.Build(new SceneOptions { Offline = url == null, Server = url, FirstPanel = first });
	}

	// Online: the loading panel runs its stages and hands over to the main panel.
	void StartOnline()
	{
		Build("Loading");
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 600));
	}

	// Each quiz topic ends (all right, or none right in round 0), then the minigame; its panel hands over to game over.
	void PlayAll(bool passQuiz, bool passMinigame = true)
	{
		foreach (QD_Topic topic in GameDataJSON_Data.data.quiz.topic)
		{
			ComplianceGame.SetTopicByID(topic.topicID);
			// Round one has 5 right answers when passing and 5 wrong when failing; round two
			// always has 5 right.
			ScoreEntry_SetStats(topic, QG_Round.One, passQuiz ? 5 : 0, passQuiz ? 0 : 5, 0, 0, 500, 20);
			ScoreEntry_SetStats(topic, QG_Round.Two, 5, 0, 0, 0, 500, 20);
			// Totals are recalculated before the leaderboards are updated from them.
			ScoreEntry_RecalculateAllValues();
			UpdateLeaderboardsAndScore();
		}
		uint minigame = GameDataJSON_Data.data.minigame.topicID;
		ComplianceGame.SetTopicByID(minigame);
		// A passed minigame gets 900 points and 9 right answers; a failed one gets 0 points and 9
		// wrong.
		ScoreEntry_SetStats_Minigame(minigame, passMinigame ? 900 : 0, passMinigame ? 9 : 0, passMinigame ? 0 : 9, 0, 60);
		ScoreEntry_RecalculateAllValues();
		UpdateLeaderboardsAndScore();
		// Pressing the panel's button acts as the minigame ending.
		scene.Panel("Minigame").GetComponent<PlaceholderPanel>().PanelButtonPressed();
		EngineHost.Frame(0.1f);
		Assert.False(Active("Minigame"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AllPassed_ContinueGoesToPassed_ThroughBranding(bool branding)
	{
		Build("Main");
		GameDataJSON_Data.data.quiz.branding.gameOverScreen = branding;
		PlayAll(true);
		Assert.True(Active("GameOver"));
		Assert.True(ComplianceGame.HasPlayerPassedAllTopics());

		Assert.True(scene.Click("GameOver/Continue"));
		// The branding flag decides whether Branding sits between GameOver and Passed.
		if (branding)
		{
			Assert.True(Active("Branding"));
			Assert.True(scene.Click("Branding/Continue"));
		}
		Assert.True(Active("Passed"));
		Assert.False(Active("Failed"));
		Assert.Equal(GameStateMode.Passed, GetGameStateMode());
		Assert.True(scene.Click("Passed/Continue"));
		Assert.True(Active("Main"));
		// Passed stays the state after returning to Main.
		Assert.Equal(GameStateMode.Passed, GetGameStateMode());
	}

	[Theory]
	[InlineData(false, "Failed")]
	[InlineData(true, "FailedNinja")]
	public void NotPassed_ContinueGoesToFailed_ResetsForANewFirstTry(bool ninja, string failed)
	{
		Build("Main");
		GameDataJSON_Data.data.quiz.branding.gameOverScreen = false;
		savedData.gameMode = ninja ? GameMode.Ninja : GameMode.Normal;
		PlayAll(false);
		Assert.False(ComplianceGame.HasPlayerPassedAllTopics());
		// Checked before Continue, to show that the zero totals below come from Continue.
		Assert.True(ScoreEntry_GetTotalScores() > 0);
		// Ninja mode picks the second game-over graphic.
		Assert.Equal(ninja, scene.GameOver.gameOverNinja.enabled);
		Assert.Equal(!ninja, scene.GameOver.gameOver.enabled);

		Assert.True(scene.Click("GameOver/Continue"));
		Assert.True(Active(failed));
		Assert.Equal(failed == "Failed", !Active("FailedNinja"));
		// Continue after failing puts the game back to Normal mode, a first try, zero scores and
		// topic index 0.
		Assert.Equal(GameMode.Normal, savedData.gameMode);
		Assert.Equal(GameStateMode.FirstTime, GetGameStateMode());
		Assert.Equal(0, ScoreEntry_GetTotalScores());
		Assert.Equal(0, ScoreEntry_CountTopicsPassed());
		Assert.Equal(0, QuizQuestionsData.GetTopicIndex());
	}

	[Theory]
	[InlineData("Back", 0, "GameOver")]
	[InlineData("Retry", 1, "Quiz")]
	[InlineData("Retry", -1, "MinigameIntro")]
	public void Retry_OpensTheReplayPanel_BackOrRetryTheTopic(string button, int topicIndex, string opened)
	{
		Build("Main");
		PlayAll(false, false);
		Assert.True(scene.Click("GameOver/Retry"));
		Assert.True(Active("Replay"));
		Assert.False(Active("GameOver"));

		// The current topic decides where Retry goes: a quiz topic opens Quiz and the minigame
		// opens MinigameIntro.
		ComplianceGame.SetTopicByID(topicIndex < 0 ? GameDataJSON_Data.data.minigame.topicID : GameDataJSON_Data.data.quiz.topic[topicIndex].topicID);
		Assert.True(scene.Click("Replay/" + button));
		Assert.True(Active(opened));
		Assert.False(Active("Replay"));
		// The index is checked only for quiz topic 1.
		if (topicIndex > 0)
			Assert.Equal(topicIndex, QuizQuestionsData.GetTopicIndex());
	}

	[Fact]
	public void ReplayedTopic_SkipsTheResult()
	{
		StartServer();
		// Signs in on a scene that starts at SignIn; StartOnline then rebuilds from the Loading
		// panel.
		Build("SignIn");
		SignIn();
		StartOnline();
		// Marks this play as a replay of the current topic.
		ComplianceGame.RememberCurrentTopicID();
		PlayAll(true);
		// Waits until nothing is left to send.
		Assert.True(EngineHost.RunUntil(() => !UpdateHandler_IsThereUnsentData(), 300));

		Assert.True(Active("Failed"));
		Assert.False(Active("GameOver"));
		Assert.True(ComplianceGame.HasPlayerPassedAllTopics());
		// The replayed play records no course completion, although all topics passed.
		Assert.Null(server.Players[public_id].CourseComplete);
		// The global score is posted all the same.
		Assert.True(server.Boards.ContainsKey(0));
	}

	[Fact]
	public void Results_ReachTheServer_AndTheSendingPanelGoes()
	{
		StartServer();
		Build("SignIn");
		SignIn();
		StartOnline();
		Assert.Null(server.Players[public_id].Session);
		// The result's answer is held back a second, so the sending panel is seen first.
		server.Delays["/player_registration_results"] = 1;
		PlayAll(true);
		Assert.True(Active("Sending"));

		Assert.True(EngineHost.RunUntil(() => !Active("Sending"), 300));
		CourseState.Player me = server.Players[public_id];
		// Every quiz topic plus the minigame, each expected on its own board.
		uint[] topics = GameDataJSON_Data.data.quiz.topic.Select(t => t.topicID).Append(GameDataJSON_Data.data.minigame.topicID).ToArray();
		foreach (uint topic in topics)
		{
			CourseState.Score score = server.Boards[topic][public_id];
			Assert.Equal(ScoreEntry_GetTotalScoreByTopicID(topic), score.score);
			Assert.True(score.passed);
		}
		// Board 0 holds the total over all topics.
		Assert.Equal(ScoreEntry_GetTotalScores(), server.Boards[0][public_id].score);
		Assert.True(me.CourseComplete);
		// The session arrives after the results, so this waits for it.
		Assert.True(EngineHost.RunUntil(() => me.Session != null, 300));
		Assert.Contains("\"scoresList\"", me.Session);
		Assert.True(PassFail_SentOK());
		Assert.False(UpdateHandler_IsThereUnsentData());
	}

	[Fact]
	public async System.Threading.Tasks.Task ServerStopped_SendingPanelStays_QueuedScoresAndProgressGoAtTheNextStart()
	{
		StartServer();
		Build("SignIn");
		SignIn();
		StartOnline();
		// Kept so the server can be restarted on the same address the game uses.
		int port = new System.Uri(url).Port;
		CourseState.Player me = server.Players[public_id];
		Assert.Null(me.Session);
		await app.StopAsync();

		PlayAll(true);
		Assert.True(EngineHost.RunUntil(UpdateHandler_HaveAllRetried, 300));
		// Two more seconds show that the data stays queued and does not vanish.
		EngineHost.RunFor(2);
		Assert.True(UpdateHandler_IsThereUnsentData());
		Assert.True(Active("Sending"));
		Assert.False(PassFail_SentOK());
		Assert.True(PassFail_IsError());
		Application.Quit();

		StartServer(port);
		// The restarted server gets the old player record back, so it knows this player.
		server.Players[me.PublicId] = me;
		// This start sends the queued scores and progress.
		StartOnline();
		Assert.NotNull(me.Session);
		Assert.Equal(ScoreEntry_GetTotalScores(), server.Boards[0][me.PublicId].score);
		Assert.Equal(ScoreEntry_GetTotalScoreByTopicID(GameDataJSON_Data.data.minigame.topicID), server.Boards[GameDataJSON_Data.data.minigame.topicID][me.PublicId].score);
		Assert.False(UpdateHandler_IsThereUnsentData());
		Assert.True(ServerDataSender.HaveWeTriedToSendOnce());
		Assert.True(UpdateHandler_HaveAllRetried());
	}
}
