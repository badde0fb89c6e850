/*
 * Builds the question editor panel and its review popup. The editor's infobox gets a version
 * label, two RoundPane panes numbered 0 and 1 with only the first active, and buttons wired to its
 * handlers. The popup is a child panel of the editor. Its reviewpopup is stored both on the scene
 * and in the infobox's popupDialog.
 */
using UnityEngine;

// The question editor (infobox) with its two round panes and its review popup.
public static partial class GameScene
{
	static partial void BuildEditor(Scene s, SceneOptions o)
	{
		GameObject editor = Panel(s, "Editor");
		Label(editor, "Title", "[Editor]");
		infobox e = s.Editor = editor.AddComponent<infobox>();
		e.versionInfo = Label(editor, "Version", string.Empty);
		e.round1 = Pane(editor, "Round1Pane", 0, true);
		e.round2 = Pane(editor, "Round2Pane", 1, false);
		Btn(editor, "Round1", "Round 1", e.OnClickRound1);
		Btn(editor, "Round2", "Round 2", e.OnClickRound2);
		Btn(editor, "Get", "Get from server", e.GetServerData);
		Btn(editor, "SaveLocal", "Save locally", e.OnClickSaveLocal);
		Btn(editor, "Send", "Send to server", e.OnClickSendToServer);
		Btn(editor, "Export", "Export JSON", e.OnClickExportJSON);
		Btn(editor, "OpenCSV", "Import CSV", e.OnClickOpenCSV);
		Btn(editor, "OpenText", "Import UTF-8 text", e.OnClickOpenUTF8);

		GameObject popup = Panel(s, "ReviewPopup", editor);
		reviewpopup p = s.EditorPopup = e.popupDialog = popup.AddComponent<reviewpopup>();
		p.popupText = Label(popup, "Text", string.Empty);
		p.okButton = Btn(popup, "OK", "OK", p.OnOkButton);
		p.cancelButton = Btn(popup, "Cancel", "[Cancel]", p.OnCancelButton);
	}

	static GameObject Pane(GameObject editor, string name, int round, bool active)
	{
		// Obj sets the active state at creation, so Round2Pane starts hidden until something
		// activates it.
		GameObject pane = Obj(name, editor, active);
		RoundPane r = pane.AddComponent<RoundPane>();
		r.round = round;
		r.text = Label(pane, "Questions", string.Empty);
		return pane;
	}
}
