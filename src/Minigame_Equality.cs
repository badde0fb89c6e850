/*
 * Runs a feed-moderation round. Each question from the equality JSON becomes a post panel in a
 * scrolling vertical layout, and the player accepts, ignores or reports each one. Accept and
 * ignore are checked against the panel's CorrectResult: a right call scores and slides the post
 * out, while a wrong one opens the explanation, and HandleWrongAnswer later slides that post out
 * for no points. Reports take a post out of the count without scoring. When correct plus wrong
 * answers reach questionsToAsk, the summary shows. Posts tell PanelGone when their slide-out ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

//For setting up the equality minigame UI:
//  Assign Canvas > Scroll View > Viewport > Content to Equality_vLayout
//  Assign MinigamePanel_SM_1 from the Project hierarchy as dummyPanel
//

public class Minigame_Equality : MonoBehaviour
{
    public PlaceholderPanel parentPanel;
    public GameObject[] socialTabs;
    public float countdownTime;
    public CountdownBar countDown;
    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static Minigame_Equality instance;

    public Transform DIEQ_vLayout;

    public GameObject dummyPanel;
    public EMOpenCloseMotion tutorial;
    List<UnityEngine.GameObject> minigamePanels = new List<GameObject>();

    GameObject lastPanel;

    int pointsScored;
    int correctAnswers;
    int wrongAnswers;
    float roundTime;
    bool gameover;

    int questionsToAsk;

    public MinigameSummary summary;
    public EMOpenCloseMotion explanation;
    public TextMeshProUGUI explanationText;

    bool started;
    public ScrollRect scrollRect;

    public int minimumPointsPerQuestion;

    Minigame_MediaPanel selectedPanel;

    private void Awake()
    {
        instance = this;
        questionsToAsk = 0;
        countDown.SetCountDownAmount(countdownTime);
    }

    // Start is called before the first frame update
    void Start()
    {
        StartOrEnable();
        started = true;
    }

    private void StartOrEnable()
    {
        // The questions load afresh on each start or re-enable. OnDisable destroys the panels
        // built here, so a new round doesn't keep old posts.
        Minigame_Equality_Data data = new Minigame_Equality_Data().LoadJSON();
        SpriteNameMapping sprites = FindObjectOfType<SpriteNameMapping>();

        foreach (Minigame_Equality_Question question in data.questions)
        {
            GameObject panel = Instantiate(dummyPanel, DIEQ_vLayout);
            Minigame_MediaPanel mediaPanel = panel.GetComponent<Minigame_MediaPanel>();
            mediaPanel.SetSpriteLookup(sprites);
            mediaPanel.SetQuestion(question);
            minigamePanels.Add(panel);
        }

        // An empty marker below the posts, which stays while they slide out: Update sizes the
        // content to its depth.
        lastPanel = new GameObject("LastPanel");
        lastPanel.transform.SetParent(DIEQ_vLayout);

        questionsToAsk = minigamePanels.Count;
        pointsScored = correctAnswers = wrongAnswers = 0;
        roundTime = 0.0f;
        gameover = false;
        selectedPanel = null;
        summary.Hide(true);
        countDown.SetCountDownAmount(countdownTime);
        tutorial.Open(false);
    }

    /// <summary>
    /// OnEnable runs before Start on the first activation, so this flag leaves the first build to
    /// Start.
    /// </summary>
    private void OnEnable()
    {
        if (started)
            StartOrEnable();
    }

    private void OnDisable()
    {
        foreach (GameObject panel in minigamePanels)
        {
            Destroy(panel);
        }

        minigamePanels.Clear();

        if (lastPanel)
        {
            Destroy(lastPanel);
            lastPanel = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Any panel that was switched off, such as the one PanelGone deactivates, is turned back
        // on here on the next frame.
        foreach (GameObject panel in minigamePanels)
        {
            if (panel.activeSelf == false)
                panel.SetActive(true);
        }

        VerticalLayoutGroup lg = DIEQ_vLayout.GetComponent<VerticalLayoutGroup>();

        // Turned off once, so each post keeps its own height in the layout.
        if (lg.childControlHeight)
        {
            lg.childControlHeight = false;
            lg.childForceExpandHeight = false;
        }

        RectTransform view = DIEQ_vLayout.GetComponent<RectTransform>();
        Vector2 sz = view.sizeDelta;

        // Example: a marker at local y -2400 makes the content 2400 high.
        sz.y = -lastPanel.transform.localPosition.y;
        view.sizeDelta = sz;

        scrollRect.verticalNormalizedPosition = Mathf.Clamp(scrollRect.verticalNormalizedPosition, 0.0f, 1.0f);

        // Round time counts only while the countdown runs and the round isn't over.
        if (!gameover && !countDown.IsStopped)
        {
            roundTime += Time.deltaTime;
        }
    }

    private int GetCorrectResultFromPanel(Minigame_MediaPanel panel)
    {
        return panel.GetCorrectResult();
    }

    private void SlideOutPanel(Minigame_MediaPanel panel, bool left)
    {
        panel.SlideOut(left, "Shrink");
    }

    private void MoveToNextPanel(Minigame_MediaPanel panel, bool left)
    {
        countDown.SetCountDownAmount(countdownTime);
        countDown.StartCountDown();

        SlideOutPanel(panel, left);
    }

    private void Summary()
    {
        gameover = true;
        summary.SetText(this.correctAnswers);
        summary.Show(1, -1, roundTime);
    }


    private void Trigger_AllAnswered_Dialog()
    {
        Summary();
    }

    public void HandleCorrectAnswer(Minigame_MediaPanel panel)
    {
        // A correct post slides left and scores minimumPointsPerQuestion plus the countdown score,
        // for example 50 + 30 = 80.
        MoveToNextPanel(panel, true);
        correctAnswers++;
        GeneralData.Instance.buttonAudio.Correct();
        ScorePoints();

        if (wrongAnswers + correctAnswers >= questionsToAsk)
            Trigger_AllAnswered_Dialog();
    }

    public void TutorialDone()
    {
        tutorial.Close(false);
        countDown.StartCountDown();
    }

    public void HandleWrongAnswer()
    {
        // Reached after the explanation. selectedPanel is the post that Explain showed last.
        explanation.Close(false);

        if (selectedPanel)
        {
            MoveToNextPanel(selectedPanel, true);
            wrongAnswers++;

            summary.AddScore(0);

            if (wrongAnswers + correctAnswers >= questionsToAsk)
                Trigger_AllAnswered_Dialog();
        }
        else
        {
            // With no post chosen, this only resumes the countdown.
            countDown.StartCountDown();
        }
    }

    void ScorePoints()
    {
        int pointsForAnswer = minimumPointsPerQuestion + countDown.GetCountDownScore();
        summary.AddScore(pointsForAnswer);
        pointsScored += pointsForAnswer;
    }


    public void Equality_IgnoreButton(Minigame_MediaPanel panel)
    {
        countDown.StopCountDown();
        if (GeneralData.debugInfo.bAlwaysCorrect)
        {
            HandleCorrectAnswer(panel);
        }
        else
        {
            // CorrectResult 0 marks a post to ignore: ignoring it is right, and any other value
            // opens the explanation.
            if (GetCorrectResultFromPanel(panel) != 0)
            {
                Explain(panel);
            }
            else
            {
                HandleCorrectAnswer(panel);
            }
        }
    }

    public void Equality_AcceptButton(Minigame_MediaPanel panel)
    {
        countDown.StopCountDown();
        if (GeneralData.debugInfo.bAlwaysCorrect)
        {
            HandleCorrectAnswer(panel);
        }
        else
        {
            // The reverse of ignore: accepting is right for any nonzero CorrectResult.
            if (GetCorrectResultFromPanel(panel) == 0)
            {
                Explain(panel);
            }
            else
            {
                HandleCorrectAnswer(panel);
            }
        }
    }

    public void Equality_ReportButton(Minigame_MediaPanel panel)
    {
        countDown.StopCountDown();
        // A reported post slides right and leaves the round. Example: with 5 posts, 3 answered and
        // one reported, questionsToAsk drops to 4, so one more answer is needed.
        MoveToNextPanel(panel, false);
        questionsToAsk--;
        if (wrongAnswers + correctAnswers >= questionsToAsk)
            Trigger_AllAnswered_Dialog();
    }

    public void OnClick_GameOverOK()
    {
        parentPanel.PanelButtonPressed();
    }

    public void Explain(Minigame_MediaPanel panel)
    {
        GeneralData.Instance.buttonAudio.Wrong();

        countDown.StopCountDown();

        explanation.Open(false);
        explanationText.text = panel.mgq.Explanation;
        selectedPanel = panel;
    }

    public void SummaryDone()
    {
        summary.Hide(false);
        parentPanel.PanelButtonPressed();
    }

    public void PanelGone(GameObject mgp)
    {
        // Each post calls this as it destroys itself. The first remaining post is then deactivated
        // here and turned back on by the next Update.
        minigamePanels.Remove(mgp);
        if (minigamePanels.Count > 0)
            minigamePanels[0].SetActive(false);
    }
}
