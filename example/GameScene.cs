/*
 * Creates the whole scene in code and returns a Scene holding references to its parts. Build first
 * copies the options into GeneralData's statics. It then builds the manager roots, the canvas with
 * its core panels, and the minigame, game over, editor and debug areas, each registering panels by
 * name in s.Panels. Everything starts inactive. Build turns on the chosen first panel and its
 * ancestors, then each root in creation order. When the first panel is not the loading one, it
 * loads the course just before the canvas wakes. The helpers at the end make and wire every
 * object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// Builds the game's scene as Unity would load it: one GameObject per panel and component, fields
/// wired, buttons calling the handlers the game's files offer. Everything is built inactive and
/// activated at the end, roots in order, so each Awake finds what it needs; only the first panel
/// of the canvas is active. Areas live in partial files (GameScene.*.cs).
/// </summary>
public static partial class GameScene
{
	// The bundled course (a Resources name); the host its media URLs are written with, which Build
	// points at URL_HEADER.
	const string Course = "ComplianceCourse";
	const string PlaceholderHost = "https://api.course-server.example";

	static partial void BuildMinigames(Scene s, SceneOptions o);
	static partial void BuildGameOver(Scene s, SceneOptions o);
	static partial void BuildEditor(Scene s, SceneOptions o);
	static partial void BuildDebug(Scene s, SceneOptions o);

	public static Scene Build(SceneOptions o)
	{
		// These statics are set before any object exists, so components that read them when they
		// wake see the options.
		GeneralData.devVersion_NoInternet = o.Offline;
		GeneralData.ShowDebugButton = o.DebugButton;
		// Only a given server replaces URL_HEADER. TrimEnd removes every trailing slash, so
		// "host/" and "host//" both become "host".
		if (o.Server != null)
			GeneralData.URL_HEADER = o.Server.TrimEnd('/');

		Scene s = new Scene();
		// The order matters. BuildManagers reads URL_HEADER and sets s.General and s.Loader for
		// the canvas. The areas look up panels BuildCanvas registered, such as Main and Header,
		// and BuildGameOver uses the Minigame panel from BuildMinigames.
		BuildManagers(s, o);
		BuildCanvas(s);
		BuildMinigames(s, o);
		BuildGameOver(s, o);
		BuildEditor(s, o);
		BuildDebug(s, o);

		// An unknown name throws ArgumentException listing every registered panel name; Main
		// catches it and exits with 1.
		if (!s.Panels.TryGetValue(o.FirstPanel, out GameObject first))
			throw new ArgumentException("No panel " + o.FirstPanel + "; panels: " + string.Join(", ", s.Panels.Keys));
		first.SetActive(true);
		// Walks from the panel's parent up to just below the canvas, turning each ancestor on. A
		// nested panel such as ReviewPopup, under Editor, would otherwise stay hidden; the canvas
		// itself comes on with the roots.
		for (Transform t = first.transform.parent; t != null && t.gameObject != s.Canvas; t = t.parent)
			t.gameObject.SetActive(true);

		// Roots come on in creation order: GeneralData, the data managers, TopicVideoManager, then
		// Canvas last, since only BuildManagers and BuildCanvas call Root. Every manager is awake
		// before any panel is.
		foreach (GameObject root in s.Roots)
		{
			// Opened at another screen than the loading one, the scene needs the course loaded
			// before that screen wakes up (the editor reads it in Awake).
			if (root == s.Canvas && first != s.Loading.gameObject)
				LoadCourseForFirstPanel();
			root.SetActive(true);
		}
		// Opened at the minigame, it is the topic being played.
		if (first == s.Panel("MinigameIntro") || first == s.Panel("Minigame"))
			ComplianceGame.SetTopicByID(GameDataJSON_Data.data.minigame.topicID);
		return s;
	}

	/// <summary>
	/// Does the course loading for a scene opened past the loading screen. It takes saved quiz data
	/// from file when that succeeds, otherwise the bundled course and minigame JSON. It then loads
	/// and validates the shuffled questions, sets up scores, builds the minigame question list and
	/// works out the next topic, in that order.
	/// </summary>
	static void LoadCourseForFirstPanel()
	{
		// Build calls this just before the canvas activates, after every manager root is active.
		CourseData data = GeneralData.Instance.courseDataLoader.courseData;
		if (!GameDataJSON_Data.LoadQuizFromFile())
		{
			GameDataJSON_Data.LoadQuizFromString(data.json.text);
			GameDataJSON_Data.LoadMinigameFromString(data.minigameJson.text);
		}
		GeneralData.LoadShuffledQuestionData();
		GeneralData.ValidateShuffledQuestionData();
		GeneralData.SetupScoreDataFromTopics();
		MinigameQuestionsData.Instance.CreateQuestionsList();
		GeneralData.ScoreEntry_RecalculateAllValues();
		QuizQuestionsData.CalculateNextTopicIndex();
		ComplianceGame.RecalculateNextTopicID();
	}

	static void BuildManagers(Scene s, SceneOptions o)
	{
		// GeneralData's root is created first, so it is the first root activated.
		GameObject gd = Root(s, "GeneralData");
		// The course asset is created in memory and filled here instead of being loaded as an
		// asset.
		CourseData course = ScriptableObject.CreateInstance<CourseData>();
		course.name = Course;
		// Only the course's media URLs carry the placeholder host.
		string json = Resources.Load<TextAsset>(Course).text.Replace(PlaceholderHost, GeneralData.URL_HEADER);
		course.json = new TextAsset(json);
		course.json.name = Course;
		// Loaded by the option's value, so --minigame must name a text asset under Resources.
		course.minigameJson = Resources.Load<TextAsset>(o.Minigame);
		course.headerColor = new Color(0.12f, 0.35f, 0.6f, 1.0f);
		course.minigameName = o.Minigame == "MinigameEquality" ? "Social feed" : "Conversations";
		course.CourseMnemonic = "cmp";
		course.internalVersionNumber = 1;
		s.Loader = gd.AddComponent<CourseDataLoader>();
		s.Loader.courseData = course;
		s.Loader.min_app_version = "1.0";
		s.Loader.appPage = "com.example.compliance";
		ButtonAudio audio = gd.AddComponent<ButtonAudio>();
		audio.correct = Obj("SoundCorrect", gd).AddComponent<AudioSource>();
		audio.wrong = Obj("SoundWrong", gd).AddComponent<AudioSource>();
		audio.neutral = Obj("SoundNeutral", gd).AddComponent<AudioSource>();
		gd.AddComponent<AvatarNameMapping>();
		// GeneralData is added after the loader and the audio component exist, and its references
		// to both are set right after.
		s.General = gd.AddComponent<GeneralData>();
		s.General.courseDataLoader = s.Loader;
		s.General.buttonAudio = audio;

		Root(s, "QuizQuestionsData").AddComponent<QuizQuestionsData>();
		Root(s, "ComplianceGame").AddComponent<ComplianceGame>();
		s.Videos = Root(s, "TopicVideoManagerMP4").AddComponent<TopicVideoManagerMP4>();
		Root(s, "MinigameQuestionsData").AddComponent<MinigameQuestionsData>();
		Root(s, "OneSignal").AddComponent<oneSignalWrapper>();

		GameObject anim = Root(s, "TopicVideoManager");
		s.Animations = anim.AddComponent<TopicVideoManager>();
		anim.AddComponent<AudioSource>();
		// Three topic animations, each an entry object holding a child GameObject under the
		// manager.
		s.Animations.topicAnimations = new TopicVideoManager.TopicAnimation[3];
		for (int i = 0; i < 3; i++)
		{
			s.Animations.topicAnimations[i] = new TopicVideoManager.TopicAnimation();
			s.Animations.topicAnimations[i].go = Obj("TopicAnimation" + (i + 1), anim);
		}
	}

	static void BuildCanvas(Scene s)
	{
		// The canvas is the last root created, so Build activates it last.
		GameObject canvas = s.Canvas = Root(s, "Canvas");
		canvas.AddComponent<translate>();
		GeneralData g = s.General;

		GameObject header = Obj("Header", canvas);
		// The header is registered directly rather than through Panel, so it starts active and
		// gets no Panalytics.
		s.Panels["Header"] = header;
		s.Header = header.AddComponent<PanelHeader>();
		s.Header.header = header.AddComponent<Image>();
		Label(header, "Title", "[Welcome]");
		g.headerScore = Obj("Score", header);
		Tmp(g.headerScore, "Text", "0");
		g.header = header;
		s.Header.LogOut_Button = Btn(header, "HeaderLogOut", "[Logout]", g.Logout_OnClick).gameObject;
		s.Header.progressUpdata = Label(header, "ProgressUpdate", "[Sending]").gameObject;

		// The loading panel and the sign-in panel.
		GameObject loading = Panel(s, "Loading");
		Label(loading, "Title", "[Loading]");
		s.Loading = loading.AddComponent<GetProgressFromServer>();
		s.Loading.contactingServer = Obj("ContactingServer", loading, false);
		s.Loading.contactingServerText = Tmp(s.Loading.contactingServer, "Text", "Contacting the server...");
		GameObject signIn = Panel(s, "SignIn");
		Label(signIn, "Title", "[SignIn]");
		g.signInPanel = signIn;
		// Two fields stand for the missing screen: the email, then the code the server mails.
		Field(signIn, "Email").onEndEdit.AddListener(text =>
		{
			GeneralData.localOnlySavedData.UserEmailAddress = text;
			// The email is stored before the request is sent. The response text is decoded
			// whatever its status.
			GeneralData.SendLoginRequest((request, response) => GeneralData.DecodeLoginRequest(response.DataAsText));
		});
		Field(signIn, "Code").onEndEdit.AddListener(text =>
		{
			GeneralData.localOnlySavedData.UserEnteredPin = text;
			GeneralData.SendPinCode((request, response) =>
			{
				// Only status 201 with a response that decodes to true moves from sign-in to
				// loading; && skips decoding for any other status.
				if (response.StatusCode == 201 && GeneralData.DecodePinCodeResponse(response.DataAsText))
					Go(signIn, loading)();
			});
		});

		GameObject main = Panel(s, "Main");
		g.panelContinueWelcome = main;
		s.Loading.nextPanel = main;
		Label(main, "Title", "[Welcome]");
		Obj("Topics", main).AddComponent<TopicList>().text = Label(main, "TopicList", string.Empty);
		Btn(main, "Logout", "[Logout]", g.Logout_OnClick);
		GameObject quiz = Panel(s, "Quiz");
		Label(quiz, "Title", "The quiz screen is not in the commit.");
		Btn(quiz, "Back", "[Back]", Go(quiz, main));
		// Play hides main and shows whichever of the quiz or g.panelMinigame
		// GetPanelFromCurrentTopicID returns. g.panelMinigame is read at click time, not here.
		Btn(main, "Play", "[Continue]", () =>
		{
			main.SetActive(false);
			ComplianceGame.GetPanelFromCurrentTopicID(quiz, g.panelMinigame).SetActive(true);
		});

		GameObject error = Panel(s, "ServerError");
		s.ServerError = error.AddComponent<simpleServerError>();
		s.ServerError.messageText = Tmp(error, "Message", string.Empty);
		Btn(error, "Retry", "[Retry]", s.ServerError.OnRetry);
		Btn(error, "Cancel", "[Cancel]", s.ServerError.OnCancel);
		// The loading panel's server errors go to this panel.
		s.Loading.serverErrorScreen = s.ServerError;

		GameObject internalError = Panel(s, "InternalError");
		Label(internalError, "Title", "[InternalError]");
		s.InternalError = internalError.AddComponent<internalError>();
		s.InternalError.text = Label(internalError, "Lines", string.Empty);
		g.internalErrorPanel = s.InternalError;

		GameObject quit = g.quitDialog = Panel(s, "QuitDialog");
		Label(quit, "Title", "[QuitTitle]");
		Btn(quit, "Quit", "[Quit]", g.QuitQuit);
		Btn(quit, "Continue", "[Continue]", g.QuitContinue);
		GameObject logout = g.logoutDialog = Panel(s, "LogoutDialog");
		Label(logout, "Title", "[LogoutTitle]");
		// Cancel only hides the dialog; nothing is shown in its place.
		Btn(logout, "Cancel", "[Cancel]", Go(logout, null));
		GameObject update = g.updateVersion = Panel(s, "UpdateVersion");
		Label(update, "Title", "[UpdateTitle]");
		Btn(update, "Update", "[Update]", g.GetLatestVersion);

		GameObject popup = Panel(s, "Popup");
		popup.AddComponent<EMOpenCloseMotion>();
		popup.AddComponent<UIAnimResetForce>();
		s.Popup = popup.AddComponent<QG_PopupDialog>();
		s.Popup.headingText = Tmp(popup, "Heading", string.Empty);
		s.Popup.explanationText = Tmp(popup, "Explanation", string.Empty);
		// The OK button gets no handler here.
		Btn(popup, "OK", "OK", null);

		GameObject videos = Panel(s, "VideoDownload");
		Label(videos, "Title", "Downloading lesson videos");
		s.VideoDownload = videos.AddComponent<UpdateVideoFiles_panel>();
		s.VideoDownload.progressBar = Obj("Progress", videos).AddComponent<Image>();

		// CanvasManager's first panel is sign-in, which is separate from the first panel Build
		// activates.
		s.CanvasManager = canvas.AddComponent<CanvasManager>();
		s.CanvasManager.firstPanel = signIn;
		s.CanvasManager.panelHeaderBar = header;
	}

	// ---- building blocks ----

	static GameObject Root(Scene s, string name)
	{
		// Roots start inactive and are recorded in creation order; Build activates them in that
		// order.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		s.Roots.Add(go);
		return go;
	}

	static GameObject Obj(string name, GameObject parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the local position, rotation and scale, so a new child sits at its
		// parent's origin.
		go.transform.SetParent(parent.transform, false);
		// An inactive child stays hidden even when its parent becomes active.
		go.SetActive(active);
		return go;
	}

	static GameObject Panel(Scene s, string name, GameObject parent = null)
	{
		// A null parent means the canvas. Every panel starts inactive and is registered by name; a
		// later panel with the same name replaces the earlier entry.
		GameObject go = Obj(name, parent ?? s.Canvas, false);
		go.AddComponent<Panalytics>();
		s.Panels[name] = go;
		return go;
	}

	static Text Label(GameObject parent, string name, string text)
	{
		Text t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	static TextMeshProUGUI Tmp(GameObject parent, string name, string text)
	{
		TextMeshProUGUI t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
		t.text = text;
		return t;
	}

	static Button Btn(GameObject parent, string name, string label, UnityAction click)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		// A null click means no listener, for buttons wired some other way.
		if (click != null)
			b.onClick.AddListener(click);
		// A null label adds no Text child, while an empty string still adds one.
		if (label != null)
			Label(go, "Text", label);
		return b;
	}

	static Toggle Tgl(GameObject parent, string name)
	{
		Toggle t = Obj(name, parent).AddComponent<Toggle>();
		return t;
	}

	static InputField Field(GameObject parent, string name)
	{
		return Obj(name, parent).AddComponent<InputField>();
	}

	// A button's persistent call of two SetActive: from goes away, to comes up (either may be null).
	static UnityAction Go(GameObject from, GameObject to)
	{
		// Unity's bool test counts a destroyed object like null, so such an object is skipped.
		return () =>
		{
			if (from)
				from.SetActive(false);
			if (to)
				to.SetActive(true);
		};
	}
}
