/*
 * Runs a timed, four-step tutorial: an intro text, then the question, answer and decision objects,
 * each flashed for `time` seconds with its own text, highlight and overlay. Update advances a
 * displayState machine and calls DoFlash on every frame of a step. DoFlash runs its one-off setup
 * only on the frame when timer is exactly zero. That holds because every transition resets timer
 * and DoFlash is called before the increment. The texts list and the overlays array are indexed by
 * step, so each needs at least four entries. After the decision step it restores the button,
 * notifies the parent Minigame_AML's tutorial and deactivates itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Order matters: the integer values 0 to 3 index texts and overlays, and DoFlash uses the
    /// value minus one to find the previous step's overlay.
    /// </summary>
    private enum displayState
    {
        start,
        showQuestion,
        showAnswer,
        showDecision

    }

    public GameObject question;
    public GameObject answer;
    public GameObject decision;

    public GameObject questionHighlight;
    public GameObject answerHighlight;
    public GameObject decisionHighlight;

    /// <summary>
    /// One optional overlay per step, indexed by displayState; null entries are skipped, but the
    /// array itself must reach index 3.
    /// </summary>
    public GameObject[] overlays;

    /// <summary>
    /// Seconds spent in the current step; it is reset to zero on each transition, which is what
    /// triggers DoFlash's setup on the next frame.
    /// </summary>
    private float timer = 0f;
    private displayState state = displayState.start;

    /// <summary>
    /// Colours captured from the flashed object when its step starts; a single pair is shared, so
    /// it only ever refers to the current step's object.
    /// </summary>
    private Color originalTextColor;
    private Color originalImageColor;

    /// <summary>
    /// Last object whose colours were captured; SetButton restores it.
    /// </summary>
    private GameObject currentObj;

    /// <summary>
    /// Highlight chosen for the current step; DoFlash moves it onto the flashed object at step
    /// start and hides it on a forced restore.
    /// </summary>
    private GameObject highlight;

    /// <summary>
    /// Step texts in order: intro, question, answer, decision.
    /// </summary>
    public List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();

    /// <summary>
    /// Length of each step in seconds; the flash rate does not depend on it.
    /// </summary>
    public float time = 2.0f;

    /// <summary>
    /// Selects whether the tab handler is driven through its Good or its Bad calls.
    /// </summary>
    public bool good = true;

    /// <summary>
    /// Every step text is hidden so each step can detect its first frame by its text being
    /// inactive; the object then deactivates itself.
    /// </summary>
    void Awake()
    {
        foreach (TextMeshProUGUI t in texts)
        {
            t.gameObject.SetActive(false);
        }

        if (questionHighlight)
        {
            questionHighlight.SetActive(false);
        }

        if (answerHighlight)
        {
            answerHighlight.SetActive(false);
        }

        if (decisionHighlight)
        {
            decisionHighlight.SetActive(false);
        }

        this.gameObject.SetActive(false);
    }

    void Update()
    {

        switch (state)
        {
            case displayState.start:

                // An inactive text marks the step's first frame, since each step deactivates its
                // text when it ends.
                if (!texts[0].gameObject.activeSelf)
                {

                    texts[0].gameObject.SetActive(true);

                    if (overlays[0] != null)
                    {
                        overlays[0].SetActive(true);
                        // Reparenting under this object and moving it to first sibling draws the
                        // overlay behind the tutorial's other children.
                        overlays[0].transform.SetParent(this.gameObject.transform);
                        overlays[0].transform.SetAsFirstSibling();
                    }


                }

                timer += Time.deltaTime;
                // Example: with time 2 at 60 frames per second the step ends after about 120
                // frames; any overshoot past 2 is dropped when timer resets.
                if (timer >= time)
                {
                    state = displayState.showQuestion;
                    timer = 0.0f;

                    texts[0].gameObject.SetActive(false);
                }
                break;

            case displayState.showQuestion:

                if (!texts[1].gameObject.activeSelf)
                {
                    highlight = questionHighlight;

                    texts[1].gameObject.SetActive(true);

                }

                DoFlash(question);
                timer += Time.deltaTime;
                if (timer >= time)
                {
                    // The forced call restores the question's colours; timer is not zero here, so
                    // DoFlash's setup block is skipped.
                    DoFlash(question, true);
                    state = displayState.showAnswer;
                    timer = 0.0f;

                    texts[1].gameObject.SetActive(false);
                }

                break;

            case displayState.showAnswer:

                // Without an answer object the step ends on its first frame, falling straight
                // through to the transition below.
                if (answer != null)
                {


                    if (!texts[2].gameObject.activeSelf)
                    {
                        highlight = answerHighlight;

                        texts[2].gameObject.SetActive(true);

                    }

                    DoFlash(answer);
                    timer += Time.deltaTime;
                    // Breaking here keeps the step running; only expiry falls through to the
                    // transition.
                    if (timer < time)
                    {
                        break;
                    }

                }

                DoFlash(answer, true);
                state = displayState.showDecision;
                timer = 0.0f;

                texts[2].gameObject.SetActive(false);

                break;

            case displayState.showDecision:

                // Without a decision object the tutorial finishes on the first frame of this step.
                if (decision != null)
                {
                    if (!texts[3].gameObject.activeSelf)
                    {
                        highlight = decisionHighlight;

                        texts[3].gameObject.SetActive(true);

                    }

                    DoFlash(decision);
                    timer += Time.deltaTime;
                    if (timer < time)
                    {
                        break;
                    }
                }
                // SetButton restores the last flashed object and leaves the decision tab selected
                // before control is handed back.
                SetButton();
                DoFlash(decision, true);
                // Hands control to the parent minigame's tutorial sequence.
                this.gameObject.GetComponentInParent<Minigame_AML>().minigameTutorial.NextElement();
                this.gameObject.SetActive(false);
                timer = 0f;

                texts[3].gameObject.SetActive(false);

                break;
        }


    }

    /// <summary>
    /// Normal per-frame call, alternating the object between its flashed and restored looks.
    /// </summary>
    void DoFlash(GameObject go)
    {
        DoFlash(go, false);
    }

    /// <summary>
    /// forceOn skips both the flash half and the overlay display, so the call only restores the
    /// object and hides the highlight. A null object is ignored, which lets Update pass an absent
    /// answer or decision.
    /// </summary>
    void DoFlash(GameObject go, bool forceOn)
    {

        if (go == null)
        {
            return;
        }

        Image image = go.GetComponentInChildren<Image>();
        TextMeshProUGUI text = go.GetComponentInChildren<TextMeshProUGUI>();

        // Falls back to a text on the direct parent when the object has none of its own.
        if (text == null)
        {
            text = go.transform.parent.GetComponent<TextMeshProUGUI>();
        }

        // Step setup runs only on the first frame, because Update calls DoFlash before adding
        // deltaTime.
        if (timer == 0f)
        {
            if (text)
            {
                currentObj = go;


                originalTextColor = text.color;

            }

            if (image)
            {
                currentObj = go;
                originalImageColor = image.color;
            }

            if (highlight)
            {
                highlight.SetActive(true);
                highlight.transform.position = go.transform.position;
            }

            // Hides the previous step's overlay; (int)state - 1 is that step's index.
            if (state != displayState.start && overlays[(int)state - 1] != null)
            {
                overlays[(int)state - 1].SetActive(false);
            }

            // With no answer object the answer step is skipped, so the question step's overlay is
            // hidden here.
            if (state == displayState.showDecision && answer == null && overlays[(int)displayState.showQuestion] != null)
            {
                overlays[(int)displayState.showQuestion].SetActive(false);
            }

            // Shows this step's overlay behind the other children, placed on the flashed object.
            if (overlays[(int)state] != null && !forceOn)
            {
                overlays[(int)state].SetActive(true);
                overlays[(int)state].transform.SetParent(this.gameObject.transform);
                overlays[(int)state].transform.SetAsFirstSibling();
                overlays[(int)state].transform.position = go.transform.position;
            }
        }

        //Flash on and off twice a second
        if ((timer * 2) % 1 < 0.5f && !forceOn)
        {
            // The flash half covers the first quarter of each half second: at timer 0.1, (0.1*2)%1
            // is 0.2, so the object flashes; at 0.3 it is 0.6, so the else branch restores it.
            if (image)
            {
                // Inside a tab handler, except during the answer step, the tab is driven by its
                // Good or Bad call with false instead of recolouring, and the restore half passes
                // true.
                if (go.GetComponentInParent<Minigame_AML_TabHandler>() != null && state != displayState.showAnswer)
                {
                    if (good)
                    {
                        go.GetComponentInParent<Minigame_AML_TabHandler>().OnClickedGood(false);
                    }
                    else
                    {
                        go.GetComponentInParent<Minigame_AML_TabHandler>().OnClickedBad(false);
                    }
                }
                else if (image.GetComponentInParent<Button>() != null)
                {
                    // Button images are dimmed rather than hidden; multiplying a Color by 0.8 also
                    // scales its alpha.
                    image.color = originalImageColor * 0.8f;
                }
                else
                {
                    image.enabled = false;
                }
            }

            if (text)
            {
                if (image)
                {
                    // Text on a button keeps its colour; any other text turns red during the
                    // flash.
                    if (image.GetComponentInParent<Button>() == null)
                    {
                        text.color = Color.red;
                    }
                }
                else
                {
                    text.color = Color.red;
                }
            }
        }
        else // second half of equation
        {

            if (image)
            {
                if (go.GetComponentInParent<Minigame_AML_TabHandler>() != null && state != displayState.showAnswer)
                {
                    if (good)
                    {
                        go.GetComponentInParent<Minigame_AML_TabHandler>().OnClickedGood(true);
                    }
                    else
                    {
                        go.GetComponentInParent<Minigame_AML_TabHandler>().OnClickedBad(true);
                    }
                }
                else
                {
                    image.enabled = true;

                    image.color = originalImageColor;
                }

            }

            if (text)
            {
                text.color = originalTextColor;
            }

            // Only a forced restore hides the step's highlight.
            if (forceOn && highlight)
            {
                highlight.SetActive(false);
            }



        }

    }

    /// <summary>
    /// Restores the last flashed object, then sets the decision tab to its selected state through
    /// the handler call that matches good.
    /// </summary>
    public void SetButton()
    {
        DoFlash(currentObj, true);

        if (decision != null)
        {
            if (good)
            {
                decision.GetComponentInParent<Minigame_AML_TabHandler>().OnClickedGood(true);
            }
            else
            {
                decision.GetComponentInParent<Minigame_AML_TabHandler>().OnClickedBad(true);
            }
        }
    }

    /// <summary>
    /// Toggles the decision tab through the handler call that matches good; unlike SetButton it
    /// restores no flashed object.
    /// </summary>
    public void ClearButton()
    {

        if (decision != null)
        {
            if (good)
            {
                decision.GetComponentInParent<Minigame_AML_TabHandler>().OnClickedToggleGood();
            }
            else
            {
                decision.GetComponentInParent<Minigame_AML_TabHandler>().OnClickedToggle();
            }
        }
    }


}
