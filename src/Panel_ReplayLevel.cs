using UnityEngine;
using UnityEngine.UI;


public class Panel_ReplayLevel : IntroPanel
{
	public GameObject NextObjectBack;
	public GameObject NextObjectRetryLevel;
	public Button continueButton;

	/// <summary>
	/// Disabling every child button stops a second press while the move to the next screen is under
	/// way.
	/// </summary>
	private void EnableAllButtons(bool enable)
	{
		var buttons = GetComponentsInChildren<Button>(); 
		if (buttons != null)
			foreach (var btn in buttons)
			{
				btn.enabled = enable;
			}
	}

	new void OnEnable()
	{
		base.OnEnable();
		// Buttons disabled by a previous press are switched back on, and the continue button
		// even where it is not a child.
		EnableAllButtons(true);
		if (continueButton != null)
			continueButton.enabled = true;
	}

	public override void PanelButtonPressed()
	{
		EnableAllButtons(false);
        GAWrapper.Marker ("Panel_ReplayLevel", "PanelButtonPressed");
		nextObject = NextObjectBack;
		
		base.PanelButtonPressed();
	}
	
	public void RetryLevelButtonPressed()
	{
		EnableAllButtons(false);
		GAWrapper.Marker("Panel_ReplayLevel", "RetryLevelButtonPressed");
		// The retry target depends on the current topic, with the retry object and the minigame
		// panel passed as choices.
		nextObject = ComplianceGame.GetPanelFromCurrentTopicID(NextObjectRetryLevel, GeneralData.Instance.panelMinigame);


        base.PanelButtonPressed();
	}
}
