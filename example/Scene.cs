using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// What the scene is built from: the start options of the example.
/// </summary>
public class SceneOptions
{
	public bool Offline;
	// The course server's address (GeneralData.URL_HEADER); null keeps the current one.
	public string Server;
	// The panel active first (a name of Scene.Panels).
	public string FirstPanel = "Loading";
	public bool DebugButton;
	// The Resources name of the course's minigame JSON.
	public string Minigame = "MinigameDAPR";
}

/// <summary>
/// Handles to the objects of a built scene, and lookups by name for tests and typed commands.
/// </summary>
public class Scene
{
	public readonly List<GameObject> Roots = new List<GameObject>();
	public readonly Dictionary<string, GameObject> Panels = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
	public GameObject Canvas;
	public GeneralData General;
	public CourseDataLoader Loader;
	public TopicVideoManagerMP4 Videos;
	public TopicVideoManager Animations;
	public CanvasManager CanvasManager;
	public PanelHeader Header;
	public GetProgressFromServer Loading;
	public simpleServerError ServerError;
	public internalError InternalError;
	public QG_PopupDialog Popup;
	public UpdateVideoFiles_panel VideoDownload;
	public ScoreBar ScoreBar;
	public Minigame_DAPR Dapr;
	public Minigame_Equality Equality;
	public Minigame_AML Aml;
	public Panel_Failed GameOver;
	public Branding_GameOver Branding;
	public infobox Editor;
	public reviewpopup EditorPopup;

	public GameObject Panel(string name)
	{
		return Panels[name];
	}

	/// <summary>
	/// A component by its object's name or the end of its path ("Main/Play"); visible ones first,
	/// then active ones.
	/// </summary>
	public T Find<T>(string nameOrPath) where T : Component
	{
		T active = null;
		T found = null;
		foreach (GameObject root in Roots)
		{
			if (!root)
				continue;
			foreach (T c in root.GetComponentsInChildren<T>(true))
			{
				string path = PathOf(c.transform);
				if (path != nameOrPath && !path.EndsWith("/" + nameOrPath, StringComparison.OrdinalIgnoreCase) && !string.Equals(c.gameObject.name, nameOrPath, StringComparison.OrdinalIgnoreCase))
					continue;
				if (c.gameObject.activeInHierarchy && !Hidden(c.transform))
					return c;
				if (c.gameObject.activeInHierarchy && active == null)
					active = c;
				if (found == null)
					found = c;
			}
		}
		return active ?? found;
	}

	public bool Click(string nameOrPath)
	{
		return EngineHost.Click(Find<Button>(nameOrPath));
	}

	// Types into a field and ends the edit.
	public void Type(string nameOrPath, string text)
	{
		InputField f = Find<InputField>(nameOrPath);
		f.text = text;
		f.onEndEdit.Invoke(text);
	}

	public static string PathOf(Transform t)
	{
		string path = t.gameObject.name;
		for (Transform p = t.parent; p != null; p = p.parent)
			path = p.gameObject.name + "/" + path;
		return path;
	}

	/// <summary>
	/// The active panels, each with its visible texts and input fields and the buttons that can be clicked.
	/// </summary>
	public string Describe()
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, GameObject> p in Panels)
		{
			if (!p.Value || !p.Value.activeInHierarchy)
				continue;
			sb.Append("[").Append(p.Key).Append("]\n");
			foreach (Component c in p.Value.GetComponentsInChildren<Component>())
			{
				if (OwnerPanel(c.transform) != p.Value || Hidden(c.transform))
					continue;
				string line = null;
				if (c is Text t && t.enabled && !(t.transform.parent && t.transform.parent.GetComponent<Button>()) && !(t.GetComponentInParent<InputField>()))
					line = "  " + t.text;
				else if (c is TextMeshProUGUI m && m.enabled && !(m.transform.parent && m.transform.parent.GetComponent<Button>()))
					line = "  " + m.text;
				else if (c is InputField f)
					line = "  field " + c.gameObject.name + ": " + f.text;
				else if (c is Toggle g)
					line = "  toggle " + c.gameObject.name + ": " + (g.isOn ? "on" : "off");
				else if (c is Button b && b.interactable)
					line = "  button " + c.gameObject.name + Label(b);
				else if (c is PanelHeader h)
					line = "  colour " + h.header.color;
				else if (c is ScoreBarIcon i && i.line[2])
					line = "  marker " + c.gameObject.name + " at x " + i.line[2].localPosition.x;
				if (line != null && line.Trim().Length > 0)
					sb.Append(line.TrimEnd().Replace("\n", "\n    ")).Append('\n');
			}
		}
		return sb.ToString();
	}

	static string Label(Button b)
	{
		Text t = b.GetComponentInChildren<Text>();
		if (t && t.text != b.gameObject.name)
			return " (" + t.text + ")";
		TextMeshProUGUI m = b.GetComponentInChildren<TextMeshProUGUI>();
		if (m && m.text.Length > 0)
			return " (" + m.text + ")";
		return string.Empty;
	}

	// A closed motion leaves its element active but scaled to nothing.
	static bool Hidden(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			if (t.localScale.x == 0.0f)
				return true;
		}
		return false;
	}

	GameObject OwnerPanel(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			if (Panels.ContainsValue(t.gameObject))
				return t.gameObject;
		}
		return null;
	}
}
