/*
 * Builds the debug menu and the score bar. BuildDebug puts an inactive Debug panel inside a
 * DebugMenu object on the canvas. It fills that panel's Panel2 with four grouped mode toggles,
 * five plain toggles and two input fields, and wires its two buttons to Panel2's handlers. The
 * header's debug button only shows that panel. BuildScoreBar then fills a ScoreBar on the main
 * panel with its end points, band and round images, and three markers made by Marker.
 */
using UnityEngine;
using UnityEngine.UI;

// The debug menu (DebugMenu holding Panel2), opened by the header's debug button, and the score
// bar on the main panel.
public static partial class GameScene
{
	static partial void BuildDebug(Scene s, SceneOptions o)
	{
		GameObject menu = Obj("DebugMenu", s.Canvas);
		menu.AddComponent<DebugMenu>();
		// Panel registers this under "Debug" and leaves it inactive, so it shows only once the
		// header button turns it on.
		GameObject debug = Panel(s, "Debug", menu);
		Label(debug, "Title", "[DebugMenu]");
		Panel2 p = debug.AddComponent<Panel2>();
		GameObject modes = Obj("Modes", debug);
		ToggleGroup group = modes.AddComponent<ToggleGroup>();
		// The four mode toggles share one ToggleGroup, so turning one on turns the one that was on
		// off.
		p.Normal = Mode(modes, group, "Normal", p);
		p.AllQ = Mode(modes, group, "AllQuestions", p);
		p.AllQPlusAlt = Mode(modes, group, "AllQuestionsPlusAlternatives", p);
		p.OneQuestion = Mode(modes, group, "OneQuestion", p);
		p.SimulateIncorrectPin = Tgl(debug, "SimulateIncorrectPin");
		p.OfflineSimulateHS = Tgl(debug, "OfflineSimulateHS");
		p.AddDummyHighscore = Tgl(debug, "AddDummyHighscore");
		p.VideoSoakTest = Tgl(debug, "VideoSoakTest");
		p.GameSoakTest = Tgl(debug, "GameSoakTest");
		p.HighScoreEntry = Field(debug, "HighScores");
		p.SoakTestTopics = Field(debug, "SoakTopics");
		Btn(debug, "Licence", "Licence expires now", p.OnClickSetLicenseExpiry);
		Btn(debug, "Exit", "[Back]", p.OnClickExit);
		// Go(null, debug) only turns the debug panel on and hides nothing. s.Panel("Header") needs
		// the header that BuildCanvas registered, so this area must be built after the canvas.
		s.Header.debugButton = Btn(s.Panel("Header"), "DebugButton", "[DebugMenu]", Go(null, debug)).gameObject;

		BuildScoreBar(s, s.Panel("Main"));
	}

	static Toggle Mode(GameObject modes, ToggleGroup group, string name, Panel2 p)
	{
		Toggle t = Tgl(modes, name);
		t.group = group;
		// The listener ignores the new value. Every change calls UpdateButtonSelection, so
		// switching modes can call it twice: once for the toggle turned off and once for the one
		// turned on.
		t.onValueChanged.AddListener(on => p.UpdateButtonSelection());
		return t;
	}

	static void BuildScoreBar(Scene s, GameObject main)
	{
		GameObject go = Obj("ScoreBar", main);
		ScoreBar b = s.ScoreBar = go.AddComponent<ScoreBar>();
		b.wStart = Obj("Start", go);
		b.wEnd = Obj("End", go);
		// wEnd sits b.width along local x from the bar's origin, using the width the ScoreBar
		// holds at build time.
		b.wEnd.transform.localPosition = new Vector3(b.width, 0.0f, 0.0f);
		b.red = Obj("Red", go);
		b.bronze = Obj("Bronze", go);
		b.silver = Obj("Silver", go);
		b.gold = Obj("Gold", go);
		b.end = Obj("BandEnd", go);
		foreach (GameObject band in new[] { b.red, b.bronze, b.silver, b.gold, b.end })
			band.AddComponent<Image>();
		b.roundBack = Obj("RoundBack", go).AddComponent<Image>();
		b.roundFront = Obj("RoundFront", go).AddComponent<Image>();
		b.previous = Marker(go, "Previous", "Next best");
		b.me = Marker(go, "Me", "You");
		b.next = Marker(go, "Next", "Best");
	}

	static ScoreBarIcon Marker(GameObject bar, string name, string player)
	{
		GameObject go = Obj(name, bar);
		ScoreBarIcon icon = go.AddComponent<ScoreBarIcon>();
		icon.image = go.AddComponent<Image>();
		icon.playerName = Tmp(go, "Name", player);
		icon.score = Tmp(go, "Score", string.Empty);
		// Fills the line array the ScoreBarIcon already holds, one child per slot, so its length
		// decides how many Line objects exist.
		for (int i = 0; i < icon.line.Length; i++)
			icon.line[i] = (RectTransform)Obj("Line" + i, go).transform;
		return icon;
	}
}
