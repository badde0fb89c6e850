/*
 * Runs a multi-part conversation quiz: a short tutorial, then questions whose parts each show a
 * prompt in a speech bubble and three answer buttons. Update drives a timed state machine
 * (showAnswer → waitAnswer, and after a correct non-final part showCorrect → showNext →
 * showAnswer), while AnswerButton steps through the parts of the current question. A correct last
 * part spawns the correct prefab, and WaitCorrect waits for it to go away before calling
 * NextQuestion. A wrong answer opens the wrong panel with the chosen answer's explanation. The
 * tallies and score gathered here go to the summary once questionsAsked reaches questionsToAsk.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;

public class Minigame_DAPR : MonoBehaviour
{
    public PlaceholderPanel parentPanel;
    public EMOpenCloseMotion wrongPanel;
    public EMOpenCloseMotion rightPanel;
    public TextMeshProUGUI wrongPanelText;
    public TextMeshProUGUI rightPanelText;
    public EMOpenCloseMotion tutorialPanel;
    public EMOpenCloseMotion tutorialPanelBox;
    public TextMeshProUGUI tutorialPanelText;
    public GameObject sceneObject;
    public Camera thisCamera;
    public MinigameSummary summary;
    public GameObject correctPrefab;
    public GameObject correctParent;
    /// <summary>
    /// Scenes are used in turn, one per question. When testScene is set, it replaces them for both
    /// the tutorial and every question.
    /// </summary>
    public Minigame_DAPR_Scene[] scenes;
    Minigame_DAPR_Scene scene;

    public EMOpenCloseMotion sceneOverlay;
    public Minigame_DAPR_Scene testScene;

    /// <summary>
    /// Index of the scene the next question uses. SetQuestionData advances and wraps it, so with 3
    /// scenes it runs 0, 1, 2, 0.
    /// </summary>
    int sceneIndex;

    /// <summary>
    /// Button slot numbers. After ShowCorrect reorders them, answerIndex[0] is the button that
    /// holds the correct answer, and answerIndex[1] and [2] hold wrong[0] and wrong[1].
    /// </summary>
    int[] answerIndex = { 0, 1, 2 };
    /// <summary>
    /// First overwrites this from the debug question mode. A mode it doesn't list keeps the current
    /// value.
    /// </summary>
    int questionsToAsk = 4;

    MinigameQuestionDAPR currentQuestion;
    public EMOpenCloseMotion[] answers;
    MinigameQuestionDAPRConversation part;

    /// <summary>
    /// Which entry of currentQuestion.part is showing. Answering it right moves on to the next
    /// entry.
    /// </summary>
    int partIndex;
    int questionsAsked = 0;
    public MinigameDAPRSpeechBubble[] speechBubble;
    public CountdownBar countDown;
    public GameObject countDownBar;
    public float countdownTime = 10.0f;
    int correctAnswers;
    int neutralAnswers;
    int wrongAnswers;
    float roundTime;
    public int scorePerQuestion = 100;
    bool started;

    [System.Serializable]
    public class MinigameDAPRSpeechBubble
    {
        public TextMeshProUGUI speechText;
        public EMOpenCloseMotion bubble;
    }

    public string[] introLines;
    int introLine = 0;

    /// <summary>
    /// The starting value of state is waitAnswer, the first member.
    /// </summary>
    enum State
    {
        waitAnswer,
        showCorrect,
        showNext,
        showAnswer,
    };

    State state;
    float timer = 0.0f;


    /// <summary>
    /// Seconds that Update waits in each timed state before moving on.
    /// </summary>
    float showQuestionTime = 2.0f;
    float showCorrectTime = 2.0f;
    float showNextTime = 0.2f;

    /// <summary>
    /// The spawned correct-answer object. WaitCorrect polls it until it is destroyed or
    /// deactivated.
    /// </summary>
    GameObject correct;
    /// <summary>
    /// Flash strength that DisableWrongAnswer gives the correct button, against 0.15 for every live
    /// answer and 0 for hidden ones.
    /// </summary>
    public float flashRange = 0.5f;

    // Start is called before the first frame update
    void Start()
    {
        started = true;
        First();
    }

    void OnEnable()
    {
        // Unity calls OnEnable before Start on the first activation, so this flag keeps First from
        // running twice then. Later re-enables reset the round.
        if (!started)
            return;
        First();
    }

    void First()
    {
        tutorialPanel.Close(true);
        summary.Hide(true);
        sceneOverlay.gameObject.SetActive(true);
        countDown.SetCountDownAmount(countdownTime);

        // Resets the round's tallies. Setting introLine to 0 also makes the next Update start the
        // tutorial again.
        questionsAsked = 0;
        correctAnswers = 0;
        neutralAnswers = 0;
        wrongAnswers = 0;
        roundTime = 0.0f;
        introLine = 0;
        countDownBar.SetActive(false);
        sceneObject.SetActive(true);
        wrongPanel.gameObject.SetActive(false);
        rightPanel.gameObject.SetActive(false);

        // Example: Normal asks 10 questions and OneQuestion asks 1. Both All modes ask as many
        // questions as the question data holds.
        switch (GeneralData.debugInfo.debugQuestionMode)
        {
            case DebugQuestionMode.OneQuestion:
                questionsToAsk = 1;
                break;
            case DebugQuestionMode.AllQuestions:
            case DebugQuestionMode.AllQuestionsPlusAlternatives:
                questionsToAsk = (int)MinigameQuestionsData.Instance.GetQuestionCount();
                break;
            case DebugQuestionMode.Normal:
                questionsToAsk = 10;
                break;
        }

        // The prefab stays inactive as a template; AnswerButton activates each copy it spawns.
        if (correctPrefab)
            correctPrefab.SetActive(false);
    }

    void StartTutorial()
    {
        if (testScene)
            scene = testScene;
        else
            scene = scenes[sceneIndex];
        // Begin puts each scene object back at its start pose before the tutorial text shows.
        scene.Begin();
        sceneOverlay.OpenClose(false);

        // Shows the first intro line and moves introLine to 1, so Update's introLine == 0 check
        // won't call this again. introLines needs at least one entry.
        tutorialPanelText.text = introLines[introLine++];
        tutorialPanel.Open(true);
    }

    public void NextTutorialLine()
    {
        if (introLine < introLines.Length)
        {
            tutorialPanelText.text = introLines[introLine];
            tutorialPanelBox.Open(false);
            introLine++;
        }
        else
        {
            tutorialPanel.Close(false);
            NextQuestion();
        }
    }

    //Player needs to add a way of getting the current question
    virtual public MinigameQuestionDAPR GetCurrentQuestion()
    {
        // Returns null when no question data instance exists, and then SetQuestionData does
        // nothing.
        if (MinigameQuestionsData.Instance != null)
            return MinigameQuestionsData.Instance.GetQuestion();
        return null;
    }

    //---------------------------------------------------------------------------
    //This will load the next question, if it exists
    public void SetQuestionData()
    {
        currentQuestion = GetCurrentQuestion();
        countDownBar.SetActive(false);

        if (currentQuestion != null)
        {
            countDown.SetCountDownAmount(countdownTime);
            // Counted here, when the question loads, so NextQuestion compares the number of
            // questions already started with questionsToAsk.
            questionsAsked++;

            if (wrongPanel.motionState != EMBaseMotion.MotionState.Closed)
                wrongPanel.Close(true);

            if (rightPanel.motionState != EMBaseMotion.MotionState.Closed)
                rightPanel.Close(true);

            // Every question starts at its first part, so each question needs at least one part.
            partIndex = 0;
            part = currentQuestion.part[partIndex];

            if (testScene)
                scene = testScene;
            else
                scene = scenes[sceneIndex];

            scene.Begin();
            sceneIndex++;
            sceneIndex %= scenes.Length;

            // The answers stay hidden until the showAnswer state's delay has passed.
            DisableAnswers();

            // ShowCorrect reorders the slots and puts the first part's prompt in the speech
            // bubble. The showAnswer state then opens the buttons after showQuestionTime.
            ShowCorrect();

            state = State.showAnswer;
            sceneOverlay.OpenClose(false);
        }
    }

    //---------------------------------------------------------------------------
    void OnDisable()
    {
        if (sceneObject)
            sceneObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // introLine is 0 only between First and StartTutorial, so the tutorial starts on the first
        // frame of each round.
        if (introLine == 0)
            StartTutorial();

        switch (state)
        {
            case State.showAnswer:
                {
                    timer += Time.deltaTime;
                    if (timer > showQuestionTime)
                    {
                        ShowAnswers();
                        state = State.waitAnswer;
                        timer = 0.0f;
                    }
                }
                break;

            case State.showNext:
                {
                    timer += Time.deltaTime;
                    if (timer > showNextTime)
                    {
                        timer = 0.0f;
                        // Reopens the speech bubble that AnswerButton closed, before the next
                        // part's answers show.
                        speechBubble[0].bubble.OpenClose(true);
                        state = State.showAnswer;
                    }
                }
                break;


            case State.waitAnswer:
                {
                    timer += Time.deltaTime;
                    // roundTime grows only while the game waits for an answer, so the summary time
                    // leaves out the timed transitions.
                    roundTime += Time.deltaTime;

                    if (timer > 2)
                    {
                        for (int i = 0; i < answers.Length; i++)
                        {

                        }
                    }
                }
                break;

            case State.showCorrect:
                {
                    timer += Time.deltaTime;
                    if (timer > showCorrectTime)
                    {
                        // Reached after a correct non-final part. After showCorrectTime this shows
                        // the new part's prompt; then showNext reopens the bubble and showAnswer
                        // brings the buttons back.
                        ShowCorrect();
                        state = State.showNext;
                        DisableAnswers();
                    }
                }
                break;
        }
    }


    //----------------------------------------------
    //Start the display
    void ShowAnswers()
    {
        timer = 0.0f;
        countDown.StartCountDown();

        countDownBar.SetActive(true);
        // The correct answer goes to button answerIndex[0] and wrong[i] to answerIndex[i + 1].
        // With three slots, a part can hold at most two wrong answers.
        answers[answerIndex[0]].GetComponentInChildren<ColourPingPongImage>().ChangeReduce(0.15f);
        answers[answerIndex[0]].GetComponentInChildren<Button>().interactable = true;
        answers[answerIndex[0]].GetComponentInChildren<TextMeshProUGUI>().text = part.correct.answer;
        answers[answerIndex[0]].OpenClose(true);

        for (int i = 0; i < part.wrong.Count; i++)
        {
            Answer_Explain answer = part.wrong[i];
            answers[answerIndex[i + 1]].GetComponentInChildren<ColourPingPongImage>().ChangeReduce(0.15f);
            answers[answerIndex[i + 1]].GetComponentInChildren<Button>().interactable = true;
            answers[answerIndex[i + 1]].GetComponentInChildren<TextMeshProUGUI>().text = answer.answer;
            answers[answerIndex[i + 1]].OpenClose(true);
        }
    }

    //----------------------------------------------
    //Shuffle the answers and show the question
    void ShowCorrect()
    {
        timer = 0.0f;
        // Only the slot order changes here. ShowAnswers writes the texts later, using this order.
        answerIndex = QuizQuestionsData.ShuffleArray2(answerIndex);

        speechBubble[0].bubble.OpenClose(true);
        speechBubble[0].speechText.text = part.question;
    }

    //----------------------------------------------
    //Disable the button answers.
    void DisableAnswers()
    {
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i].GetComponentInChildren<ColourPingPongImage>().ChangeReduce(0.0f);
            answers[i].GetComponentInChildren<Button>().interactable = false;
            answers[i].OpenClose(false);
        }
    }

    //---------------------------------------------------------------------------
    void DisableWrongAnswer(int correctAnswer)
    {
        // Locks every button and hides all of them except correctAnswer, which flashes at
        // flashRange.
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i].GetComponentInChildren<Button>().interactable = false;

            if (i != correctAnswer)
            {
                answers[i].GetComponentInChildren<ColourPingPongImage>().ChangeReduce(0.0f);
                answers[i].OpenClose(false);
            }
            else
                answers[i].GetComponentInChildren<ColourPingPongImage>().ChangeReduce(flashRange);
        }
    }

    //---------------------------------------------------------------------------
    //An answer button was pressed
    public void AnswerButton(int answer)
    {
        countDown.StopCountDown();
        timer = 0.0f;

        // answer is the pressed button's slot number, and it is right when it equals
        // answerIndex[0]. The bAlwaysCorrect debug flag treats every press as right.
        if (answer == answerIndex[0] || GeneralData.debugInfo.bAlwaysCorrect == true)
        {
            partIndex++;
            if (partIndex < currentQuestion.part.Count)
            {
                part = currentQuestion.part[partIndex];

                // A null entry in the part list ends the question early through NextQuestion,
                // without scoring it.
                if (part != null)
                {
                    DisableAnswers();
                    speechBubble[0].bubble.OpenClose(false);

                    state = State.showCorrect;
                    timer = 0.0f;
                }
                else
                    NextQuestion();
            }
            else
            {
                //Last part answered correctly, show the correct message.
                DisableAnswers();

                speechBubble[0].bubble.OpenClose(false);

                // Spawned under this object and then moved under correctParent. WaitCorrect waits
                // for it before moving on.
                correct = Instantiate(correctPrefab, transform);
                correct.SetActive(true);
                correct.transform.SetParent(correctParent.transform);

                GeneralData.Instance.buttonAudio.Correct();

                correctAnswers++;
                // Example: with scorePerQuestion 100 and a countdown score of 40, a fully answered
                // question adds 140.
                summary.AddScore(scorePerQuestion + countDown.GetCountDownScore());
                StartCoroutine(WaitCorrect());
            }
        }
        else
        {
            DisableAnswers();
            speechBubble[0].bubble.OpenClose(false);

            // If the button matches no wrong slot, the previous text stays.
            if (answer == answerIndex[1])
                wrongPanelText.text = part.wrong[0].explain;
            else if (answer == answerIndex[2])
                wrongPanelText.text = part.wrong[1].explain;

            // Unlike a right answer, this branch neither starts a coroutine nor calls
            // NextQuestion.
            wrongPanel.gameObject.SetActive(true);

            //If this is the first part of the question, it's wrong, otherwise it's neutral
            if (partIndex > 0)
            {
                // Example: with scorePerQuestion 100, a wrong pick on a later part adds 50 and
                // counts as neutral.
                GeneralData.Instance.buttonAudio.Neutral();
                neutralAnswers++;

                //Half points for a later part
                summary.AddScore(scorePerQuestion / 2);
            }
            else
            {
                GeneralData.Instance.buttonAudio.Wrong();
                wrongAnswers++;

                //No points
                summary.AddScore(0);
            }
        }
    }

    //---------------------------------------------------------------------------
    IEnumerator WaitNextQuestion()
    {
        // Waits for the end of the current frame before loading the question.
        yield return new WaitForEndOfFrame();
        SetQuestionData();
        yield return null;
    }

    //---------------------------------------------------------------------------
    public void GotoNextQuestion()
    {
        StartCoroutine(WaitNextQuestion());
    }

    //---------------------------------------------------------------------------
    IEnumerator WaitCorrect()
    {
        // Loops once per frame while the spawned object is still active. A destroyed object also
        // ends the wait, because Unity's object check treats it as false.
        while (correct && correct.gameObject.activeSelf)
            yield return new WaitForEndOfFrame();

        NextQuestion();

        yield return new WaitForEndOfFrame();
        yield return null;
    }

    //---------------------------------------------------------------------------
    public void NextQuestion()
    {
        // Example: with questionsToAsk at 10, the call made after the tenth loaded question shows
        // the summary instead.
        if (questionsAsked < questionsToAsk)
        {
            // This branch only advances the shared minigame data and opens the scene overlay.
            // Loading the new question is left to SetQuestionData.
            GameDataJSON_Data.data.minigame.AdvanceToNextQuestion();
            sceneOverlay.OpenClose(true);
        }
        else
        {
            summary.SetText(correctAnswers);
            // Passes the full and half score per question, along with the time spent answering.
            summary.Show(scorePerQuestion, scorePerQuestion / 2, roundTime);
        }
    }

    //---------------------------------------------------------------------------
    public void Done()
    {
        parentPanel.PanelButtonPressed();
    }

    //---------------------------------------------------------------------------
    public void SummaryDone()
    {
        // Hides the summary before handing control back to the parent panel, which Done does
        // without the hide.
        summary.Hide(false);
        parentPanel.PanelButtonPressed();
    }
}
