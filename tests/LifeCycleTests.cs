/*
 * Covers app-level events through built and rebuilt scenes. Start builds the scene offline or
 * against the course server. StartSignedIn signs in on one build, then rebuilds so the next launch
 * loads as that player. Tests press Escape, click dialog buttons, pause, destroy the general
 * object and deliver a notification from the host. They check the active panels, the quit request
 * flag, log lines naming where a save came from, and the files left in the persistent data path.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static GeneralData;

// Quit, logout, the update check, the self test, saving on pause and destroy, push notifications.
public class LifeCycleTests : TestBase
{
	public override void Dispose()
	{
		// The destroy test sets this static flag; clearing it keeps later tests from wiping the
		// saved data.
		bResetProgress = false;
		base.Dispose();
	}

	// Builds the scene (again, keeping the saved data on a restart), offline or against the server.
	void Start(bool offline = true)
	{
		EngineHost.Init(Application.persistentDataPath);
		scene = GameScene.Build(new SceneOptions { Offline = offline, Server = offline ? null : url });
	}

	// Starts online with a player signed in through the game's own calls, and loads to the main panel.
	void StartSignedIn()
	{
		StartServer();
		Start(false);
		SignIn();
		// The second build starts as a new launch with the player already signed in.
		Start(false);
	}

	[Fact]
	public void Escape_TogglesTheQuitDialog()
	{
		Start();
		EngineHost.RunFor(1f);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame(0.1f);
		Assert.True(Active("QuitDialog"));
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame(0.1f);
		Assert.False(Active("QuitDialog"));
	}

	[Fact]
	public void QuitContinue_ClosesTheQuitDialog()
	{
		Start();
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame(0.1f);
		Assert.True(scene.Click("QuitDialog/Continue"));
		Assert.False(Active("QuitDialog"));
		// Continue only closes the dialog and does not request a quit.
		Assert.False(EngineHost.QuitRequested);
	}

	[Fact]
	public void Logout_OnClick_OpensTheLogoutDialog()
	{
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 10f));
		Assert.True(scene.Click("Main/Logout"));
		Assert.True(Active("LogoutDialog"));
	}

	[Fact]
	public void QuitQuit_SavesAndQuits_TheNextStartFindsTheProgress()
	{
		StartSignedIn();
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 30f));
		// A changed score shows whether the save on quitting took in-memory data.
		savedData.scoresList[0].roundScores[0] = 120;
		float played = PlayTime_GetTime();
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame(0.1f);
		Assert.True(scene.Click("QuitDialog/Quit"));
		Assert.True(EngineHost.QuitRequested);
		Assert.Contains("SavePersistentGameData QuitQuit", log);

		// Fresh saved data, so the 120 can only come from what was saved on quitting.
		savedData = new GeneralData_SavedData();
		Start(false);
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 30f));
		Assert.Equal(120, savedData.scoresList[0].roundScores[0]);
		// Play time carries over from the save and does not start again from zero.
		Assert.True(PlayTime_GetTime() >= played);
	}

	[Fact]
	public void ACourseForANewerAppVersion_OpensTheUpdateScreen_GetLatestVersionOpensTheStoreAndQuits()
	{
		StartSignedIn();
		lock (server.Lock)
		{
			// The course's minimum version is raised under the lock; the running check then opens
			// UpdateVersion.
			server.Course["min_app_version"] = "1.1";
		}
		Assert.True(EngineHost.RunUntil(() => Active("UpdateVersion"), 30f));
		Assert.True(scene.Click("UpdateVersion/Update"));
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.compliance", log);
		Assert.True(EngineHost.QuitRequested);
	}

	// The course's min_app_version (the data's) against the app's (the course loader's), both as major.minor.
	[Theory]
	[InlineData("0.9", "1.0", false)]
	[InlineData("1.2", "1.2", false)]
	[InlineData("1.3", "1.2", true)]
	[InlineData("2.0", "1.5", true)]
	[InlineData("1", "1.0", false)] // versions of different forms are not compared
	public void CheckLatestVersion_ComparesMajorThenMinor(string course, string loader, bool update)
	{
		StartServer();
		Start(false);
		// Replaces the course data with one holding only the minimum version.
		GameDataJSON_Data.data = new GameDataJSON { min_app_version = course };
		scene.Loader.min_app_version = loader;
		// The check's return value and the UpdateVersion panel agree in every case.
		Assert.Equal(update, scene.General.CheckLatestVersion());
		Assert.Equal(update, Active("UpdateVersion"));
	}

	[Fact]
	public void PerformSelfTest_ListsEachWiringFault()
	{
		Start();
		// Two wired references are cleared; the self test on the next frame reports each one.
		scene.General.quitDialog = null;
		scene.CanvasManager.gameOver = null;
		EngineHost.Frame(0.1f);
		Assert.True(Active("InternalError"));
		// The faults are listed one per line, the quit dialog's first.
		Assert.Equal("quitDialog ==null, will cause issues on android and pc if we try to quit\n"
			+ "CanvasManager.Instance.gameOver  ==null, end of game will fail\n", scene.InternalError.text.text);
	}

	[Fact]
	public void Pausing_Saves_Resuming_DoesNot()
	{
		StartServer();
		Start(false);
		EngineHost.RunFor(1f);
		// Resuming (false) writes no save; pausing (true) does.
		EngineHost.Pause(false);
		Assert.DoesNotContain("SavePersistentGameData OnApplicationPause", log);
		EngineHost.Pause(true);
		Assert.Contains("SavePersistentGameData OnApplicationPause", log);
		// PlayerPrefs are stored in playerprefs.json under the persistent data path.
		Assert.Contains("GeneralData_SavedData", File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerprefs.json")));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void OnDestroy_Saves_AndWithResetProgress_WipesEverything(bool reset)
	{
		StartServer();
		Start(false);
		EngineHost.RunFor(1f);
		string dir = Application.persistentDataPath;
		Directory.CreateDirectory(Path.Combine(dir, "videos"));
		string video = Path.Combine(dir, "videos", "topic1.mp4");
		File.WriteAllText(video, "v");
		bResetProgress = reset;
		// Destroying the general object runs its OnDestroy save.
		UnityEngine.Object.Destroy(scene.General.gameObject);
		EngineHost.Frame(0.1f);
		Assert.Contains("SavePersistentGameData OnDestroy", log);
		Assert.Equal(reset, !PlayerPrefs.HasKey("GeneralData_SavedData"));
		Assert.Equal(!reset, File.Exists(video));
		// With a reset, the saved key, the videos and every other entry are gone, leaving the
		// folder empty.
		Assert.Equal(reset, Directory.GetFileSystemEntries(dir).Length == 0);
	}

	[Fact]
	public void ADeliveredNotification_ReachesHandleNotification()
	{
		Start();
		EngineHost.Frame(0.1f);
		// The host delivers the notification as if it came from outside, and it shows up in the
		// log.
		OneSignal.DeliverNotificationForHost("Course reminder");
		Assert.Contains("OneSignal Says OSNotification : Course reminder", log);
	}
}
