/*
 * Tests of start-up and sign-in. Start rebuilds the scene over the same data folder, so saved data
 * survives a restart, and each test waits for loading to hand over to Main, SignIn or ServerError.
 * Changes to the server's course, players, sessions, delays, failures and resets between starts
 * choose which path the load takes. SignedInWithUnsentScore leaves a signed-in player with a score
 * that could not be sent, which later starts are checked against.
 */
using System;
using System.Linq;
using BestHTTP;
using CourseServer;
using UnityEngine;
using Xunit;
using static GeneralData;

// Starting the game offline and online against the course server stand-in, and signing in.
public class StartTests : TestBase
{
	public StartTests()
	{
		StartServer();
	}

	// Starts (or restarts, keeping the saved data) the game, online unless offline.
	void Start(bool offline = false)
	{
		// Reusing dir on every start keeps the saved files from the previous run.
		EngineHost.Init(dir);
		scene = GameScene.Build(new SceneOptions { Offline = offline, Server = offline ? null : url });
	}

	[Fact]
	public void Offline_LoadsTheBundledCourseAndHandsOver()
	{
		Start(true);
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 10f));
		Assert.False(Active("Loading"));
		uint[] topics = GameDataJSON_Data.data.quiz.topic.Select(t => t.topicID).ToArray();
		// scoresList holds one entry per quiz topic, in course order, followed by the minigame's
		// entry.
		Assert.Equal(topics.Append(GameDataJSON_Data.data.minigame.topicID), savedData.scoresList.Select(e => e.topicID));
		Assert.Equal(topics[0], ComplianceGame.GetCurrentTopicID());
	}

	[Fact]
	public void Online_NobodySignedIn_GoesToSignIn()
	{
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("SignIn"), 10f));
		Assert.False(Active("Loading"));
	}

	[Fact]
	public void SignIn_RegistrationThenPin()
	{
		Start();
		localOnlySavedData.UserEmailAddress = string.Empty;
		// With no email set, the login answer does not decode and no public_id is set.
		Assert.False(DecodeLoginRequest(Answer(SendLoginRequest).DataAsText));
		Assert.True(string.IsNullOrEmpty(public_id));

		localOnlySavedData.UserEmailAddress = "ann@example.com";
		// With the course starting 90 minutes ahead, the server answers 403. The reported wait
		// falls between 89 and 90 minutes, allowing for time already passed.
		server.CourseStartsAt = DateTime.UtcNow.AddMinutes(90);
		HTTPResponse answer = Answer(SendLoginRequest);
		Assert.Equal(403, answer.StatusCode);
		Assert.True(DecodeLoginRequest_CantStart(answer.DataAsText));
		Assert.InRange(TimeUntilCanStartCourse(), 89, 90);

		server.CourseStartsAt = null;
		Assert.True(DecodeLoginRequest(Answer(SendLoginRequest).DataAsText));
		CourseState.Player player = server.FindByEmail("ann@example.com");
		Assert.Equal(player.PublicId, public_id);
		// The licence expiry is compared by date only.
		Assert.Equal(player.LicenceExpiry.Date, serverRegistrationData.licenseExpiryDate.Date);

		localOnlySavedData.UserEnteredPin = "000000";
		// A wrong pin gets 422 and leaves the player signed out.
		Assert.Equal(422, Answer(SendPinCode).StatusCode);
		Assert.False(LoggedIn);

		localOnlySavedData.UserEnteredPin = player.ConfirmationCode;
		answer = Answer(SendPinCode);
		Assert.Equal(201, answer.StatusCode);
		Assert.True(DecodePinCodeResponse(answer.DataAsText));
		Assert.True(LoggedIn);

		// A restart keeps the sign-in and the public_id from saved data.
		Start();
		Assert.True(LoggedIn);
		Assert.Equal(player.PublicId, public_id);
	}

	// Loading again, as the sign-in screen (not in the commit) does once the player is in.
	void LoadAfterSignIn()
	{
		scene.Panel("SignIn").SetActive(false);
		scene.Panel("Loading").SetActive(true);
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 200f));
	}

	// Signs in, plays on with the server out of reach so that a score stays unsent, and quits.
	CourseState.Player SignedInWithUnsentScore()
	{
		Start();
		SignIn();
		LoadAfterSignIn();
		// Requests to port 1 on loopback fail, so this leaderboard score cannot reach the server
		// before Quit.
		URL_HEADER = "http://127.0.0.1:1";
		ServerDataSender.Add_Leaderboard(0, 500, 60);
		Application.Quit();
		return server.FindByEmail("ann@example.com");
	}

	// Progress saved on the server later than on this device.
	static string NewerSession
	{
		// A dateTimeSaved one day ahead makes the server's progress newer than the device's;
		// showSubtitles true lets the test see whether that progress was taken.
		get { return "{\"showSubtitles\":true,\"dateTimeSaved\":\"" + DateTime.Now.AddDays(1).ToString("O") + "\"}"; }
	}

	[Fact]
	public void Online_SignedIn_LoadsAllStagesAndHandsOver()
	{
		CourseState.Player player = SignedInWithUnsentScore();
		player.Session = NewerSession;
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 200f));
		Assert.Equal(server.Version, GameDataJSON_Data.data.version);
		// The score of 500 left unsent before quit reaches the server's board 0 during the next
		// load.
		Assert.Equal(500, server.Boards[0][player.PublicId].score);
		Assert.True(savedData.showSubtitles);
		Assert.NotEqual(0u, MinigameQuestionsData.Instance.GetQuestionCount());
	}

	// The minigame's result saved at quit is there after loading again.
	[Fact]
	public void Online_Restart_KeepsTheMinigameScore()
	{
		Start();
		SignIn();
		LoadAfterSignIn();
		uint minigame = GameDataJSON_Data.data.minigame.topicID;
		ComplianceGame.SetTopicByID(minigame);
		ScoreEntry_SetStats_Minigame(minigame, 1399, 10, 0, 0, 60);
		ScoreEntry_RecalculateAllValues();
		UpdateLeaderboardsAndScore();
		int score = ScoreEntry_GetTotalScoreByTopicID(minigame);
		Application.Quit();
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 200f));
		ScoreEntry entry = savedData.scoresList.Single(e => e.topicID == minigame);
		// The total and the 3 stars computed before quit match those after reloading.
		Assert.Equal(score, entry.GetTotalScore());
		Assert.Equal(3, entry.numStars);
	}

	[Fact]
	public void Online_NoQuestionsFromServer_TheBundledCourseIsUsed()
	{
		SignedInWithUnsentScore();
		server.Course = null;
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 200f));
		GameDataJSON bundled = new GameDataJSON();
		JsonUtility.FromJsonOverwrite(scene.Loader.courseData.json.text, bundled);
		// With no course on the server, the topic headings match the bundled JSON.
		Assert.Equal(bundled.quiz.topic.Select(t => t.heading), GameDataJSON_Data.data.quiz.topic.Select(t => t.heading));
	}

	[Fact]
	public void Online_SessionUnknown_GoesToSignIn_SigningInAgainLoads()
	{
		CourseState.Player player = SignedInWithUnsentScore();
		// Removing the player makes the server no longer know the saved session.
		server.Players.Remove(player.PublicId);
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("SignIn"), 200f));
		Assert.False(Active("Main"));
		Assert.False(LoggedIn);
		TypeEmail();
		// Typing the right code signs in again, and loading goes on to Main.
		scene.Type("Code", server.ConfirmationCodeFor("ann@example.com"));
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 200f));
	}

	// The example's sign-in fields stand for the missing sign-in screen.
	[Fact]
	public void SignInFields_AWrongCodeStays_TheRightOneLoads_TheNextStartGoesStraightToMain()
	{
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("SignIn"), 10f));
		TypeEmail();
		scene.Type("Code", "000000");
		// A second for the server's answer, then a frame to run its callback.
		System.Threading.Thread.Sleep(1000);
		EngineHost.Frame(0.1f);
		// A wrong code leaves the SignIn panel up and the player signed out.
		Assert.True(Active("SignIn"));
		Assert.False(LoggedIn);
		scene.Type("Code", server.ConfirmationCodeFor("ann@example.com"));
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 200f));
		Assert.False(Active("SignIn"));

		Application.Quit();
		Start();
		// Waiting for either panel makes a wrong hand-over fail on the next assert, instead of on
		// a timeout.
		Assert.True(EngineHost.RunUntil(() => Active("Main") || Active("SignIn"), 200f));
		Assert.True(Active("Main"));
	}

	// Types the email and waits until the registration's answer is decoded.
	void TypeEmail()
	{
		scene.Type("Email", "ann@example.com");
		// A public_id equal to the server's id for this email shows that the registration answer
		// was decoded; the ?. covers the player not existing yet.
		Assert.True(EngineHost.RunUntil(() => public_id != null && public_id == server.FindByEmail("ann@example.com")?.PublicId, 10f));
	}

	// A time-out, an error status or no server for the progress: the error dialog, whose Retry or Cancel goes on.
	[Theory]
	[InlineData(true, 0, "timed out")]
	[InlineData(false, 0, "timed out")]
	[InlineData(true, 500, "(Code : 500)")]
	[InlineData(false, -1, "refused")]
	public async System.Threading.Tasks.Task Online_SessionFails_ErrorDialogRetriesOrGoesOn(bool retry, int status, string message)
	{
		CourseState.Player player = SignedInWithUnsentScore();
		HTTPManager.RequestTimeout = TimeSpan.FromSeconds(1);
		// Status 0 delays /session past the 1-second timeout, a positive status makes it fail with
		// that code, and -1 stops the server so that the connection is refused.
		if (status == 0)
			server.Delays["/session"] = 3;
		else if (status > 0)
			server.Failures["/session"] = status;
		else
			await app.StopAsync();
		try
		{
			Start();
			Assert.True(EngineHost.RunUntil(() => Active("ServerError"), 400f));
			Assert.Contains(message, scene.ServerError.messageText.text);
			// The server is fixed before the click, and the newer session shows whether it was
			// fetched: Retry loads it with subtitles on, while Cancel goes on without it.
			server.Delays.Clear();
			server.Failures.Clear();
			player.Session = NewerSession;
			Assert.True(scene.Click(retry ? "Retry" : "Cancel"));
			Assert.True(EngineHost.RunUntil(() => Active("Main"), 200f));
			Assert.Equal(retry, savedData.showSubtitles);
		}
		finally
		{
			// The timeout is static, so it is set back even when an assert fails.
			HTTPManager.RequestTimeout = TimeSpan.FromSeconds(60);
		}
	}

	[Fact]
	public void Online_ResetHeldByServer_WipesSignsInAgainAndAcknowledges()
	{
		SignedInWithUnsentScore();
		// A reset held for this device's UniqueID wipes the saved scores and sign-in on the next
		// start.
		server.Resets[UniqueID] = 7;
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("SignIn"), 200f));
		Assert.Empty(savedData.scoresList);
		Assert.False(LoggedIn);
		SignIn();
		LoadAfterSignIn();
		// After signing in again, the reset is acknowledged and removed, and the unsent board 0
		// score never reaches the server.
		Assert.Empty(server.Resets);
		Assert.False(server.Boards.ContainsKey(0));
	}
}
