using UnityEngine;
using UnityEngine.UI;

// Game over (Panel_Failed) with its next panels: passed, failed, failed in ninja mode, the replay
// panel for retry, the branding screen, and the sending and no-internet panels.
public static partial class GameScene
{
	static partial void BuildGameOver(Scene s, SceneOptions o)
	{
		GameObject main = s.Panel("Main");
		GeneralData g = s.General;
		GameObject gameOver = Panel(s, "GameOver");
		Panel_Failed f = s.GameOver = gameOver.AddComponent<Panel_Failed>();
		f.gameOver = Tmp(gameOver, "Title", "[GameOver]");
		f.gameOverNinja = Tmp(gameOver, "TitleNinja", "[GameOverNinja]");
		Btn(gameOver, "Continue", "[Continue]", f.PanelButtonPressed);
		Btn(gameOver, "Retry", "[RetryLevel]", f.RetryLevelButtonPressed);
		s.CanvasManager.gameOver = gameOver;
		s.Panel("Minigame").GetComponent<PlaceholderPanel>().nextObject = gameOver;

		f.NextObjectPassed = Ending(s, "Passed", "[Passed]", main);
		f.NextObjectFailed = Ending(s, "Failed", "[Failed]", main);
		f.NextObjectFailedNinja = Ending(s, "FailedNinja", "[Failed]", main);

		// The topic screens are not in the commit: the main panel replays the minigame topic as they
		// replay a played topic, and leaving the failed panel (where a replay ends) brings the
		// remembered topic back.
		Btn(main, "Replay", "Replay " + s.Loader.courseData.minigameName, () =>
		{
			ComplianceGame.RememberCurrentTopicID();
			ComplianceGame.SetTopicByID(GameDataJSON_Data.data.minigame.topicID);
			main.SetActive(false);
			g.panelMinigame.SetActive(true);
		});
		f.NextObjectFailed.GetComponentInChildren<Button>(true).onClick.AddListener(() =>
		{
			if (ComplianceGame.ReplayingTopic())
			{
				ComplianceGame.SetTopicByID(ComplianceGame.GetRememberedTopicID());
				ComplianceGame.RememberTopicID(uint.MaxValue);
			}
		});

		GameObject branding = Panel(s, "Branding");
		Label(branding, "Title", "Brought to you by the Compliance Team");
		s.Branding = f.BrandingPanel = branding.AddComponent<Branding_GameOver>();
		Btn(branding, "Continue", "[Continue]", s.Branding.PanelButtonPressed);

		GameObject sending = f.ServerSendDataPanel = Panel(s, "Sending");
		Label(sending, "Title", "[Sending]");
		sending.AddComponent<SendingPanel>();
		GameObject offline = f.NoInternetPanel = Panel(s, "NoInternet");
		Label(offline, "Title", "[NoInternet]");
		Btn(offline, "OK", "OK", Go(offline, null));

		GameObject replay = f.NextObjectRetryLevel = Panel(s, "Replay");
		Label(replay, "Title", "[RetryLevel]");
		Panel_ReplayLevel r = replay.AddComponent<Panel_ReplayLevel>();
		r.NextObjectBack = gameOver;
		r.NextObjectRetryLevel = s.Panel("Quiz");
		r.continueButton = Btn(replay, "Back", "[Back]", r.PanelButtonPressed);
		Btn(replay, "Retry", "[Retry]", r.RetryLevelButtonPressed);
	}

	static GameObject Ending(Scene s, string name, string title, GameObject next)
	{
		GameObject go = Panel(s, name);
		Label(go, "Title", title);
		PlaceholderPanel p = name == "Passed" ? go.AddComponent<Panel_Passed>() : go.AddComponent<PlaceholderPanel>();
		p.nextObject = next;
		Btn(go, "Continue", "[Continue]", p.PanelButtonPressed);
		return go;
	}
}
