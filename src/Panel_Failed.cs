/*
 * Game-over panel. On enable it records the global score; during a topic replay it moves straight
 * to the failed panel, otherwise it resets pass/fail state, picks the normal or ninja title and
 * sends progress and the result to the server. Update re-shows the no-internet and send-data
 * panels while the connection is down or data is unsent. PanelButtonPressed picks the next panel
 * from whether all topics were passed and the mode, routing through a branding screen when
 * required.
 */
using TMPro;
using UnityEngine;

public class Panel_Failed : PlaceholderPanel
{
	public TextMeshProUGUI gameOver;
    public TextMeshProUGUI gameOverNinja;
	public GameObject NextObjectPassed; 
	public GameObject NextObjectFailed;
    public GameObject NextObjectFailedNinja;
	public GameObject NextObjectRetryLevel;
	public GameObject ServerSendDataPanel;
	public GameObject NoInternetPanel;
	public Branding_GameOver BrandingPanel;

	// Use this for initialization
	private void Awake ()
	{
		base.Awake ();
	}
	
	// Use this for initialization
	private void Start ()
	{
	}
	
	// Update is called once per frame
	private void Update ()
	{
		//If disabled get it back
		if ( !GeneralData.DontAccessInternet() && GeneralData.CantAccessInternet() && NoInternetPanel && !NoInternetPanel.activeSelf) NoInternetPanel.SetActive (true);

		if (this.gameObject.activeSelf == true)
		{
			// The send panel is shown while unsent updates remain or the result is not confirmed
			// as sent; nothing here hides it again.
			if (GeneralData.UpdateHandler_IsThereUnsentData() == true || GeneralData.PassFail_SentOK() == false)
			{
				if (ServerSendDataPanel && ServerSendDataPanel.activeInHierarchy == false)
				{
					ServerSendDataPanel.SetActive(true);
				}
			}		
		}
	}

	public void OnEnable()
	{
		// The score is added before the replay check, so it is recorded even when this panel moves
		// on at once.
		Leaderboards.AddMyGlobalScore (GeneralData.ScoreEntry_GetTotalScores(), GeneralData.ScoreEntry_GetTotalTimes());
       
        base.OnEnable();

		if (ComplianceGame.ReplayingTopic() == true)
		{
			nextObject = NextObjectFailed;
			base.PanelButtonPressed();
			return;
		}

		GeneralData.PassFail_Reset();

        if (GeneralData.IsNinjaMode())
        {
            gameOver.enabled = false;
            gameOverNinja.enabled = true;
        }
        else
        {
            gameOver.enabled = true;
            gameOverNinja.enabled = false;
        }

		// Both status panels start hidden; Update shows them again while their conditions hold.
		NoInternetPanel.SetActive (false);
		ServerSendDataPanel.SetActive (false);
		// This flag stays set until PanelButtonPressed clears it.
		GeneralData.savedData.passFailPanelActive = true;

		ServerDataSender.AddPlayerProgress ();
		GeneralData.PassFailData_SendResult();
	}
	
	public override void PanelButtonPressed()
	{
		GeneralData.savedData.passFailPanelActive = false;
		// Leaves the normal title visible, the state OnEnable sets for non-ninja runs.
		gameOver.enabled = true;

		if (ComplianceGame.HasPlayerPassedAllTopics())
		{
			nextObject = NextObjectPassed;

			GeneralData.SetGameStateModeTo_Passed();

			//@Ninja
			if (GeneralData.IsNinjaMode() == true)
				GAWrapper.Marker("Passed", "Ninja");
			else 
				GAWrapper.Marker("Passed", "Normal");
		}
		else
		{
            //@Ninja
            if (GeneralData.IsNinjaMode() == true)
            {
                nextObject = NextObjectFailedNinja;
                GAWrapper.Marker("Failed", "Ninja");

            }
            else {
			    nextObject = NextObjectFailed;
			    GAWrapper.Marker("Failed", "Normal");
            }

			// On failure the game mode returns to Normal, even from ninja mode, before the failure
			// data is set up.
			GeneralData.savedData.gameMode = GameMode.Normal;
			GeneralData.SetupDataForFailure();
		}
       
		// The branding panel is given the real next panel and shown in its place, so the player
		// sees branding first.
		if (Singleton<BrandingHandler>.Instance.ShowGameOverBrandingScreen() == true)
		{
			BrandingPanel.SetNextPanel(nextObject);
			nextObject = BrandingPanel.gameObject;
        }

		base.PanelButtonPressed();
	}

	public void RetryLevelButtonPressed()
	{
		// Retry bypasses the pass/fail checks and the branding screen.
		nextObject = NextObjectRetryLevel;
		base.PanelButtonPressed();
	}
}
