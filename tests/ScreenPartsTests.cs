/*
 * Each test builds an offline scene through Start, which also runs one frame, then drives the UI
 * by clicks, toggles and frames. It checks component state, the static GeneralData settings or log
 * lines. Some tests change static values such as debugInfo, ShowDebugButton or the leaderboard
 * size, and the debug menu test sets the leaderboard size back itself.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The debug menu, translation, header, score bar, popups, motion resets, analytics and topic
// animations, in the scene the example builds.
public class ScreenPartsTests : TestBase
{
	void Start(string panel = "Loading", bool debugButton = true)
	{
		EngineHost.Init(Application.persistentDataPath);
		scene = GameScene.Build(new SceneOptions { Offline = true, DebugButton = debugButton, FirstPanel = panel });
		// One frame lets the scene's components run their start-up before the test reads them.
		EngineHost.Frame(0.1f);
	}

	bool On(string toggle)
	{
		return scene.Find<Toggle>(toggle).isOn;
	}

	[Fact]
	public void DebugMenuShowsStoredSettingsAndKeepsWhatIsChosen()
	{
		Start();
		// Waits, with a limit of 30, for loading to hand over to Main.
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 30));
		Assert.True(scene.Click("DebugButton"));
		Assert.True(On("Normal"));
		scene.Find<Toggle>("AllQuestions").isOn = true;
		// The toggle writes the question mode into debugInfo at once, before Exit.
		Assert.Equal(DebugQuestionMode.AllQuestions, GeneralData.debugInfo.debugQuestionMode);
		scene.Find<Toggle>("AddDummyHighscore").isOn = true;
		scene.Find<InputField>("HighScores").text = "25";
		Assert.True(scene.Click("Licence"));
		Assert.True(scene.Click("Debug/Exit"));
		Assert.False(Active("Debug"));
		Assert.Equal(25, LeaderboardScores.MaxNumberOfScores);
		Assert.True(GeneralData.debugInfo.bAddDummyHighscore);
		// Licence sets the licence expiry to the current time; the check allows 5 seconds of
		// difference.
		Assert.True(Math.Abs((DateTime.Now - GeneralData.serverRegistrationData.licenseExpiryDate).TotalSeconds) < 5);
		// A count that does not parse leaves the stored one.
		scene.Click("DebugButton");
		// Reopening the menu shows the stored count.
		Assert.Equal("25", scene.Find<InputField>("HighScores").text);
		scene.Find<InputField>("HighScores").text = "many";
		scene.Click("Debug/Exit");
		Assert.Equal(25, LeaderboardScores.MaxNumberOfScores);
		// The leaderboard size is static, so it is set back to 10 by hand.
		LeaderboardScores.MaxNumberOfScores = 10;

		// A restart shows what was saved; without the debug button the defaults apply.
		GeneralData.debugInfo = new GeneralData.DebugInfo();
		Start();
		scene.Click("DebugButton");
		Assert.True(On("AllQuestions"));
		Assert.False(On("Normal"));
		Assert.True(On("AddDummyHighscore"));
		Assert.False(On("SimulateIncorrectPin"));
		GeneralData.debugInfo = new GeneralData.DebugInfo();
		// With the debug button off, Start leaves debugInfo at its defaults even though settings
		// were saved.
		Start(debugButton: false);
		Assert.Equal(DebugQuestionMode.NoDebug, GeneralData.debugInfo.debugQuestionMode);
		Assert.False(GeneralData.debugInfo.bAddDummyHighscore);
	}

	[Fact]
	public void BracketedTextsShowTheirTranslation()
	{
		EngineHost.Init(Application.persistentDataPath);
		scene = GameScene.Build(new SceneOptions { Offline = true });
		GameObject main = scene.Panel("Main");
		Text unknown = new GameObject("Unknown").AddComponent<Text>();
		unknown.transform.SetParent(main.transform, false);
		unknown.text = "[NoSuchKey]";
		TextMeshProUGUI tmp = new GameObject("Tmp").AddComponent<TextMeshProUGUI>();
		tmp.transform.SetParent(main.transform, false);
		tmp.text = "[Done]";
		TextMeshProUGUI spaced = new GameObject("Spaced").AddComponent<TextMeshProUGUI>();
		spaced.transform.SetParent(main.transform, false);
		spaced.text = " [Done]";
		// The frame translates texts: a bracketed key becomes its translation, an unknown key
		// keeps its brackets, and a leading space stops the match.
		EngineHost.Frame(0.1f);

		Assert.Equal("Welcome to your compliance course", scene.Find<Text>("Main/Title").text);
		Assert.Equal("Debug settings", scene.Find<Text>("Debug/Title").text);
		Assert.Equal("[NoSuchKey]", unknown.text);
		Assert.Equal("Done", tmp.text);
		Assert.Equal(" [Done]", spaced.text);

		Assert.Equal("Try again", translate.ConvertLanguageString("Retry"));
		// An unknown key returns "<LanguageError>" and logs the missing translation.
		Assert.Equal("<LanguageError>", translate.ConvertLanguageString("NoSuchKey"));
		Assert.Contains("Error: Missing Translation NoSuchKey", log);
	}

	[Fact]
	public void HeaderHasTheCourseColourAndHidesWhatItShould()
	{
		Start();
		Assert.Equal(scene.Loader.courseData.headerColor, scene.Header.header.color);
		Assert.True(scene.Header.debugButton.activeSelf);
		scene.Header.LogOut_Button.SetActive(true);
		scene.Header.progressUpdata.SetActive(true);
		// With ShowDebugButton off, disabling and then enabling the header hides its debug, logout
		// and progress objects.
		GeneralData.ShowDebugButton = false;
		scene.Panel("Header").SetActive(false);
		scene.Panel("Header").SetActive(true);
		Assert.False(scene.Header.debugButton.activeSelf);
		Assert.False(scene.Header.LogOut_Button.activeSelf);
		Assert.False(scene.Header.progressUpdata.activeSelf);

		// A clear course colour leaves the header's own.
		EngineHost.Init(Application.persistentDataPath);
		scene = GameScene.Build(new SceneOptions { Offline = true });
		// A clear course colour leaves the white already on the header.
		scene.Loader.courseData.headerColor = Color.clear;
		scene.Header.header.color = Color.white;
		EngineHost.Frame(0.1f);
		Assert.Equal(Color.white, scene.Header.header.color);
		Assert.False(scene.Header.debugButton.activeSelf);
	}

	[Fact]
	public void ScoreBarMarkersFollowTheScoresEachFrame()
	{
		Start("Main");
		ScoreBar bar = scene.ScoreBar;
		// A marker's position is read as the local x of its third line.
		Func<ScoreBarIcon, float> x = icon => icon.line[2].localPosition.x;
		EngineHost.Frame(0.1f);
		// At start, the markers are ordered previous, me, next, and the bands red, bronze, silver,
		// gold from left to right.
		Assert.True(x(bar.previous) < x(bar.me) && x(bar.me) < x(bar.next));
		Assert.True(bar.red.transform.position.x < bar.bronze.transform.position.x);
		Assert.True(bar.bronze.transform.position.x < bar.silver.transform.position.x);
		Assert.True(bar.silver.transform.position.x < bar.gold.transform.position.x);

		// Raising my score to 0.98 moves my marker past next after one frame.
		bar.scoreNormalizedMe = 0.98f;
		EngineHost.Frame(0.1f);
		Assert.True(x(bar.previous) < x(bar.next) && x(bar.next) < x(bar.me));
		// A negative previous score hides that marker, while mine stays shown.
		bar.scoreNormalizedPrevious = -1f;
		EngineHost.Frame(0.1f);
		Assert.False(bar.previous.gameObject.activeSelf);
		Assert.True(bar.me.gameObject.activeSelf);
	}

	[Fact]
	public void PopupsShowTheirTextAndOkCallsBack()
	{
		Start("Editor");
		reviewpopup review = scene.EditorPopup;
		int calls = 0;
		review.SetOkCancel("Sure?", () => calls++);
		Assert.True(scene.Find<Button>("ReviewPopup/Cancel").gameObject.activeSelf);
		Assert.True(scene.Click("ReviewPopup/Cancel"));
		// Cancel closes the popup without calling back.
		Assert.Equal(0, calls);
		review.SetOkCancel("Sure?", () => calls++);
		Assert.Equal("Sure?", review.popupText.text);
		Assert.True(scene.Click("ReviewPopup/OK"));
		Assert.Equal(1, calls);
		// OK calls back once and hides the popup.
		Assert.False(review.gameObject.activeSelf);
		review.SetNoButton("Working");
		// SetNoButton leaves the popup with neither OK nor Cancel.
		Assert.False(review.okButton.gameObject.activeSelf);
		Assert.False(review.cancelButton.gameObject.activeSelf);

		scene.Panel("Popup").SetActive(true);
		EngineHost.Frame(0.1f);
		scene.Popup.SetText("Heading", "Explained");
		scene.Popup.SetButtonCallback(() => calls++);
		Assert.Equal("Explained", scene.Popup.explanationText.text);
		Assert.True(scene.Click("Popup/OK"));
		Assert.Equal(2, calls);
	}

	[Fact]
	public void MotionsReopenWhenShownAgain()
	{
		Start("Minigame");
		EMOpenCloseMotion wrong = scene.Dapr.wrongPanel;
		wrong.gameObject.SetActive(true);
		EngineHost.Frame(0.1f);
		// The motion is closed and its object disabled; when enabled again it is open and at scale
		// one.
		wrong.Close(true);
		wrong.gameObject.SetActive(false);
		wrong.gameObject.SetActive(true);
		EngineHost.Frame(0.1f);
		Assert.Equal(EMBaseMotion.MotionState.Open, wrong.motionState);
		Assert.Equal(Vector3.one, wrong.transform.localScale);

		// UIAnimResetForce reopens the motions of the children that were active when it woke.
		GameObject parent = new GameObject("Force");
		EMOpenCloseMotion shown = new GameObject("Shown").AddComponent<EMOpenCloseMotion>();
		EMOpenCloseMotion later = new GameObject("Later").AddComponent<EMOpenCloseMotion>();
		shown.transform.SetParent(parent.transform, false);
		later.transform.SetParent(parent.transform, false);
		// Later is inactive when UIAnimResetForce is added, so only Shown counts as active when it
		// woke; toggling the parent reopens Shown and leaves Later closed.
		later.gameObject.SetActive(false);
		parent.AddComponent<UIAnimResetForce>();
		later.gameObject.SetActive(true);
		shown.Close(true);
		later.Close(true);
		parent.SetActive(false);
		parent.SetActive(true);
		Assert.Equal(EMBaseMotion.MotionState.Open, shown.motionState);
		Assert.Equal(EMBaseMotion.MotionState.Closed, later.motionState);
	}

	[Fact]
	public void LogTellsEachPanelShownAndHidden()
	{
		Start();
		Assert.True(EngineHost.RunUntil(() => Active("Main"), 30));
		scene.Panel("Main").SetActive(false);
		scene.Panel("Replay").SetActive(true);
		Assert.True(scene.Click("Replay/Back"));
		string[] expected =
		{
			"Analytics start: Panel / Loading", "Analytics end: Panel / Loading", "Analytics start: Panel / Main",
			"Analytics end: Panel / Main", "Analytics start: Panel / Replay", "Analytics marker: Panel_ReplayLevel / PanelButtonPressed",
			"Analytics end: Panel / Replay", "Analytics start: Panel / GameOver"
		};
		// Each panel logs a start when shown and an end when hidden. Back on Replay logs a button
		// marker, ends Replay and starts GameOver.
		Assert.Equal(expected, log.FindAll(l => l.StartsWith("Analytics")).ToArray());
	}

	// Back leaves the replay panel with its buttons off; shown again from game over, retry works.
	[Fact]
	public void ReplayPanelRetryWorksWhenShownAgain()
	{
		Start("Replay");
		Assert.True(scene.Click("Replay/Back"));
		Assert.True(scene.Click("GameOver/Retry"));
		Assert.True(scene.Click("Replay/Retry"));
	}

	[Fact]
	public void TopicAnimationsStartHiddenAndRotate()
	{
		Start();
		TopicVideoManager m = scene.Animations;
		Assert.Same(m, TopicVideoManager.Instance);
		// Every topic animation starts hidden.
		Assert.All(m.topicAnimations, a => Assert.False(a.go.activeSelf));
		// DEBUG_GetNextTopic moves through 2, 3 and then back to 1.
		Assert.Equal("TopicAnimation2", m.DEBUG_GetNextTopic().go.name);
		Assert.Equal("TopicAnimation3", m.DEBUG_GetNextTopic().go.name);
		Assert.Equal("TopicAnimation1", m.DEBUG_GetNextTopic().go.name);

		Assert.False(m.isPlaying());
		// A 1-second clip plays, and after 1.5 of run time the manager no longer reports playing.
		m.audioTrack.clip = AudioClip.CreateForHost("voice", 1f);
		m.audioTrack.Play();
		Assert.True(m.isPlaying());
		EngineHost.RunFor(1.5f);
		Assert.False(m.isPlaying());

		// A second manager removes itself and leaves the first in place.
		GameObject copy = new GameObject("Copy");
		copy.AddComponent<TopicVideoManager>();
		// UnityEngine.Object converts to false once destroyed, so this asserts that the second
		// manager's object is gone.
		Assert.False(copy);
		Assert.Same(m, TopicVideoManager.Instance);
	}
}
