/*
 * Runs the startup loading sequence for the online game, then fetches the player's saved progress
 * from the server before closing itself. Update drives everything: offline builds load bundled
 * data and exit at once, a pending reset check or a signed-out player hands control to the sign-in
 * panel, and otherwise the Loading state machine advances one stage per frame. Its last stage
 * schedules a request, which Update sends after a short delay. The HTTP callback either processes
 * the progress and exits, or shows an error dialog whose retry path schedules a new request.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GetProgressFromServer : SimplePanel {
    /// <summary>
    /// Error dialog shown for failed requests; its answer comes back through retryCallback.
    /// </summary>
    public simpleServerError serverErrorScreen;
    public GameObject contactingServer;
    public TextMeshProUGUI contactingServerText;

    /// <summary>
    /// Time after which Update may send the queued request, set 0.75 seconds ahead by the
    /// TryGettingthe methods.
    /// </summary>
    private float timeToGetData;
    bool triggerExit = false;
    float awakeTime;
    /// <summary>
    /// Starts true so no request is sent until TryGettingtheData queues one by clearing it.
    /// </summary>
    bool bTriedToGetData = true;
    bool checkingReset = false;
    /// <summary>
    /// Current step of the Loading state machine, reset to 0 each time the panel is enabled.
    /// </summary>
    int nStage = 0;

    private void Awake() {
        awakeTime = Time.time;
    }

    private void Update() {
        // Offline builds skip the stage machine and server request and do all loading at once.
        if (GeneralData.DontAccessInternet()) {  //early die if dev version or live offline
            LoadSalesVersion();
            ExitThisPanel();
            return;
        } else
        if (ResetRequestHandler.checkingReset) {
            ResetRequestHandler.CheckForReset();

            if (!GeneralData.LoggedIn && GeneralData.Instance.signInPanel != null) {
                GeneralData.Instance.signInPanel.SetActive(true);
                this.gameObject.SetActive(false);
                return;
            }
            return;
        }

        // Turning the sign-in panel off and on again restarts its Unity OnDisable and OnEnable
        // callbacks even if it was already active.
        if (!GeneralData.LoggedIn && GeneralData.Instance.signInPanel != null) {
            GeneralData.Instance.signInPanel.SetActive(false);
            GeneralData.Instance.signInPanel.SetActive(true);
            this.gameObject.SetActive(false);
            return;
        }

        // Loading returns true only once every stage has finished, so the request and exit checks
        // wait for it; after a retry nStage is still past the last stage, so a newly queued
        // request is sent straight after its delay.
        if (Loading()) {
            if (!bTriedToGetData && Time.time > timeToGetData) {
                GetProgressData();
                bTriedToGetData = true;
            }

            if (triggerExit) {
                triggerExit = false;
                ExitThisPanel();
            }
        }
    }

    private void OnEnable() {
        base.OnEnable();
        // Re-enabling the panel restarts the whole load from stage 0.
        nStage = 0;

        ResetRequestHandler.Reset_CheckForReset();
    }

    /// <summary>
    /// Hides any error dialog, shows the contacting indicator and queues a request for Update to
    /// send 0.75 seconds later; if the player retries at 10.0s, the request goes out on the first
    /// frame after 10.75s.
    /// </summary>
    public void TryGettingtheData() {
        if (serverErrorScreen)
            serverErrorScreen.gameObject.SetActive(false);

        if (contactingServer)
            contactingServer.SetActive(true);

        if (contactingServerText)
            contactingServerText.enabled = true;

        timeToGetData = Time.time + 0.75f;
        bTriedToGetData = false;
    }

    /// <summary>
    /// Same as TryGettingtheData but leaves the error dialog visible.
    /// </summary>
    public void TryGettingtheDataFromErrorScreen() {
        if (contactingServer)
            contactingServer.SetActive(true);

        if (contactingServerText)
            contactingServerText.enabled = true;

        timeToGetData = Time.time + 0.75f;
        bTriedToGetData = false;
    }

    public void GetProgressData() {
        // If the internet can't be reached the panel closes without a request; otherwise the reply
        // arrives in OnGetProgressData_FinishedCallback.
        if (GeneralData.CantAccessInternet()) {
            ExitThisPanel();
            return;
        } else {
            GeneralData.RequestServerProgressData(OnGetProgressData_FinishedCallback);
        }
    }

    public void ExitThisPanel() {
        GeneralData.justSigningIn = false;
        GeneralData.RecalculateEverythingFromScoreValues();
        HandleCloseAnimations(null);
    }

    void ErrorMessage(string errorMessage) {
        string errorStr = "Oops, something went a bit wrong!\n The server returned an error - " + errorMessage;
            serverErrorScreen.SetupDialogue(errorStr, false, retryCallback);
    }

    /// <summary>
    /// Retrying queues a new request; declining closes the panel with whatever data is already
    /// loaded.
    /// </summary>
    void retryCallback(bool retry) {
        if (retry) {
            TryGettingtheData();
        } else {
            ExitThisPanel();
        }
    }

    public void SaveData() {
        Debug.Assert(false, "should not be here!");
    }

    void OnGetProgressData_FinishedCallback(BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse response) {
        if (response == null)
            Debug.LogError("Respones is NULL!");

        if (request == null)
            Debug.LogError("request is NULL!");


        switch (request.State) {
            // The request finished without any problem.
            case BestHTTP.HTTPRequestStates.Finished:
                // Only a finished request has a status code worth checking; timeouts and other
                // failures are handled in the outer switch.
                switch (response.StatusCode) {
                    case 200:
                    // 304 is treated like 200, so its body is processed as progress data too.
                    case 304:

                        if (response.DataAsText != null) {
                            GeneralData.ProcessPlayerProgress(response.DataAsText);
                            ExitThisPanel();
                        } else {
                            Debug.LogWarning("Response.DataAsText is null");
                            ExitThisPanel();
                        }
                        break;

                    case 201:
                    // These codes mean the server holds no progress yet, so the panel closes with
                    // local data only.
                    case 204:
                        Debug.LogWarning("No server stored data");
                        ExitThisPanel();
                        break;
                    case 404:
                        Debug.LogError("Whacky 404 error");
                        // Clearing LoggedIn makes the next Update open the sign-in panel and hide
                        // this one.
                        GeneralData.LoggedIn = false;
                        break;
                    default:
                        GeneralData.ReportFail(request, response);
                        // Other status codes log the failure and show the error dialog, whose
                        // callback either retries or exits.
                        ErrorMessage(response.Message + " (Code : " + response.StatusCode + ")");
                        break;
                }
                break;
            case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
            case BestHTTP.HTTPRequestStates.TimedOut:
                // Mobile players get extra advice about their wireless signal.
                if (GeneralData.IsMobileBuild()) {
                    ErrorMessage("The server timed out.  You may have a very poor internet connection.  Please find somewhere with a better WIFI signal and try again.");
                } else {
                    ErrorMessage("The server timed out.  You may have a very poor internet connection.  Please try again.");
                }
                break;
            default:
                GeneralData.ReportFail(request, response);
                // Other failed states show the error dialog too.
                ErrorMessage(request.Exception != null ? request.Exception.Message : request.State.ToString());
                break;
        }
    }

    public TextAsset GetGeneral() {
        // Returns the course's main JSON asset, or null when no course data is loaded.
        var data = GeneralData.Instance.courseDataLoader.courseData;
        if (data)
            return data.json;

        return null;
    }

    public TextAsset GetMinigame() {
        var data = GeneralData.Instance.courseDataLoader.courseData;
        if (data)
            return data.minigameJson;

        return null;
    }

    void LoadSalesVersion() {
        // Quiz data from a file takes priority; the bundled course JSON is the fallback, and
        // minigame JSON is loaded only if the course has it.
        if (!GameDataJSON_Data.LoadQuizFromFile()) {
            GameDataJSON_Data.LoadQuizFromString(GetGeneral().text);

            if (GetMinigame())
                GameDataJSON_Data.LoadMinigameFromString(GetMinigame().text);
        }

        // Repeats in one frame the setup that Loading spreads over several frames for the online
        // build.
        GeneralData.LoadShuffledQuestionData();
        GeneralData.ValidateShuffledQuestionData();
        GeneralData.SetupScoreDataFromTopics();
        MinigameQuestionsData.Instance.CreateQuestionsList();
        GeneralData.ScoreEntry_RecalculateAllValues();
        QuizQuestionsData.CalculateNextTopicIndex();
        ComplianceGame.RecalculateNextTopicID();
        Leaderboards.Load();

        GeneralData.GetScoreDataNow();
        TopicVideoManagerMP4.Instance.LoadVideoData();

        GeneralData.UpdateHandler_WipeRetriedFlag();
        GeneralData.UpdateHandler_SendUnsentData();
        GeneralData.UpdateHandler_HaveAllRetried();
    }

    bool Loading() {
        // These asserts mark this path as online-only; the offline case is handled earlier in
        // Update.
        Debug.Assert(GeneralData.devVersion_NoInternet == false);
        Debug.Assert(GeneralData.SalesVersion == false);

        switch (nStage)
        {
            case 0:
                GeneralData.Load_SavedData();
                GeneralData.UpdateHandler_Load();

                // When saved game data loads, the minigame and quiz loading stages are skipped and
                // the machine jumps to stage 5.
                if (GameDataJSON_Data.Load()) {
                    if (GeneralData.Instance.CheckLatestVersion())
                        return false;      //exit early, updating game
 
                    GeneralData.LoadShuffledQuestionData();
                    GeneralData.ValidateShuffledQuestionData();
                    GeneralData.SetupScoreDataFromTopics();
                    MinigameQuestionsData.Instance.CreateQuestionsList();
                    GeneralData.ScoreEntry_RecalculateAllValues();
                    QuizQuestionsData.CalculateNextTopicIndex();
                    ComplianceGame.RecalculateNextTopicID();
                    nStage = 5; //go straight to server response data
                } else {
                    nStage++;
                }
                break;
            case 1:
                // Stays on this stage, calling the loader each frame, until it reports the
                // minigame questions are complete.
                if (MinigameQuestionsData.Instance.LoadMinigameQuestions_NextStage()) {
                    nStage++;
                    MinigameQuestionsData.Instance.CreateQuestionsList();
                }
                break;
            case 2:
                nStage++;
                break;
            case 3:
                nStage++;
                break;
            case 4:
                // Waits here, frame after frame, while quiz questions are still loading.
                if (QuizQuestionsData.bIsLoading)
                    break;

                GeneralData.ScoreEntry_RecalculateAllValues();
                QuizQuestionsData.CalculateNextTopicIndex();
                ComplianceGame.RecalculateNextTopicID();
                nStage++;
                break;
            case 5:
                GeneralData.ReadServerResponseData();
                Leaderboards.Load();
                nStage++;
                break;
            case 6:
                GeneralData.GetScoreDataNow();  //from server
                nStage++;
                break;
            case 7:
                TopicVideoManagerMP4.Instance.LoadVideoData(); //what topics have we viewed?
                nStage++;
                break;
            case 8:
                ServerDataSender.ClearListRetryCounters();
                GeneralData.UpdateHandler_WipeRetriedFlag();
                GeneralData.UpdateHandler_SendUnsentData();
                nStage++;
                break;
            case 9:
                // Waits until every pending update has been retried and the sender has tried at
                // least once, so unsent data goes out before progress is fetched.
                if (GeneralData.UpdateHandler_HaveAllRetried() && ServerDataSender.HaveWeTriedToSendOnce())
                    nStage++;

                break;
            case 10:
                ResetRequestHandler.ResetRequest_SendAllConfirmations();
                nStage++;
                break;
            case 11:
                triggerExit = false;
                // Queues the progress request; Update sends it once Loading returns true on a
                // following frame and 0.75 seconds have passed.
                TryGettingtheData();                //ask nicely
                nStage++;
                break;
            default:
                // Any stage past 11 means loading is done, so every later call returns true
                // without doing work.
                return true;
        }

        return false;
    }
}
