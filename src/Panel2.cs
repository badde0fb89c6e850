/*
 * Debug settings panel whose toggles and input fields mirror global debug values. OnEnable loads
 * the current values from GeneralData and LeaderboardScores into the controls. OnClickExit writes
 * them back, asks a parent DebugMenu to refresh and hides the panel. UpdateButtonSelection applies
 * only the question-mode choice, without saving anything else or closing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Panel2 : MonoBehaviour
{
    public Toggle Normal;
    public Toggle AllQ;
	public Toggle AllQPlusAlt; //all questions plus alternatives
    public Toggle OneQuestion;
    public Toggle SimulateIncorrectPin;
    public Toggle OfflineSimulateHS;

    public InputField HighScoreEntry;

	//testing
	public Toggle AddDummyHighscore;
	public Toggle VideoSoakTest;
	public Toggle GameSoakTest;
	public InputField SoakTestTopics;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {

    }
///////////////////////////////////////////////////////
	//Open => Free and After Trial LICENSE SETTINGS
///////////////////////////////////////////////////////
	public void OnClickSetLicenseExpiry()
	{
		// Overwrites the registered license expiry with the current local time.
		GeneralData.serverRegistrationData.licenseExpiryDate = System.DateTime.Now;
        
	}
    public void OnClickExit()
    {
	    GeneralData.debugInfo.bSimulateIncorrectPin = SimulateIncorrectPin.isOn;
	    GeneralData.debugInfo.bOfflineSimulateHS = OfflineSimulateHS.isOn;
	    GeneralData.debugInfo.bAddDummyHighscore = AddDummyHighscore.isOn;

	    GeneralData.bVideoSoakTest = VideoSoakTest.isOn;
	    GeneralData.bGameSoakTest = GameSoakTest.isOn;

	    int val = 0;
	    // Text that is not a whole number leaves the maximum unchanged; for example "10" sets it
	    // to 10, while "ten" or an empty field changes nothing.
	    if (int.TryParse(HighScoreEntry.text, out val))
	    {
		    LeaderboardScores.MaxNumberOfScores = val;
	    }

	    // The soak-topic field may be unassigned, so it is checked before parsing; a failed parse
	    // leaves the stored topic count as it was.
	    if (SoakTestTopics && int.TryParse(SoakTestTopics.text, out val))
	    {
		    GeneralData.numberOfTopicsForSoak = val;
	    }

	    // The toggles are tested in a fixed order, so if several are on, the first match wins;
	    // with none of these three on, the mode falls back to Normal.
	    if (AllQ.isOn)
	    {
		    GeneralData.debugInfo.debugQuestionMode = DebugQuestionMode.AllQuestions;
	    }
	    else if(AllQPlusAlt.isOn)
	    {
			GeneralData.debugInfo.debugQuestionMode = DebugQuestionMode.AllQuestionsPlusAlternatives;
		}
	    else if (OneQuestion.isOn)
	    {
		    GeneralData.debugInfo.debugQuestionMode = DebugQuestionMode.OneQuestion;
	    }
	    else
	    {
		    GeneralData.debugInfo.debugQuestionMode = DebugQuestionMode.Normal;
	    }

		//Work out what was set and send it back
	    DebugMenu menu = gameObject.GetComponentInParent<DebugMenu>();
	    // GetComponentInParent also searches this object itself; with no DebugMenu found the
	    // settings are still stored, just not pushed to a menu.
	    if (menu)
	    {
		    menu.UpdateSettings();
	    }
            
	    // Reopening the panel runs OnEnable again, which reloads the controls from the values just
	    // saved.
	    gameObject.SetActive(false);
    }

    /// <summary>
    /// Same selection rule as in OnClickExit, applied on its own.
    /// </summary>
    public void UpdateButtonSelection()
    {
		if (AllQ.isOn)
		{
			GeneralData.debugInfo.debugQuestionMode = DebugQuestionMode.AllQuestions;
		}
		else if(AllQPlusAlt.isOn)
		{
			GeneralData.debugInfo.debugQuestionMode = DebugQuestionMode.AllQuestionsPlusAlternatives;
		}
	    else if (OneQuestion.isOn)
	    {
		    GeneralData.debugInfo.debugQuestionMode = DebugQuestionMode.OneQuestion;
	    }
	    else
	    {
		    GeneralData.debugInfo.debugQuestionMode = DebugQuestionMode.Normal;
	    }
    }

	public void OnEnable()
	{
        // Only the toggle for the stored mode is switched on; the others are not switched off
        // here.
        switch (GeneralData.debugInfo.debugQuestionMode)
        {
            case DebugQuestionMode.Normal:
                Normal.isOn = true;
                break;
            case DebugQuestionMode.AllQuestions:
                AllQ.isOn = true;
                break;
            case DebugQuestionMode.AllQuestionsPlusAlternatives:
                AllQPlusAlt.isOn = true;
                break;
            case DebugQuestionMode.OneQuestion:
	            OneQuestion.isOn = true;
		        break;
        }

        SimulateIncorrectPin.isOn = GeneralData.debugInfo.bSimulateIncorrectPin;
	    OfflineSimulateHS.isOn = GeneralData.debugInfo.bOfflineSimulateHS;
	    AddDummyHighscore.isOn = GeneralData.debugInfo.bAddDummyHighscore;
        HighScoreEntry.text = LeaderboardScores.MaxNumberOfScores.ToString();


	    // The soak-topic field is optional, as in OnClickExit.
	    if (SoakTestTopics)
	    {
			SoakTestTopics.text = GeneralData.numberOfTopicsForSoak.ToString();
	    }
	    //Video soak test
	    VideoSoakTest.isOn = GeneralData.bVideoSoakTest;
	    GameSoakTest.isOn = GeneralData.bGameSoakTest;
    }
}
