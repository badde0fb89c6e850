/*
 * Drives one help tab of the AML minigame, where accept and reject act as two mutually exclusive
 * toggles that recolour their buttons, show the matching icon and hide any displayed score.
 * OnClickedGood and OnClickedBad set a choice directly by priming the flag to the opposite value
 * and then calling the matching toggle. Awake caches the tab image and the buttons' ping-pong
 * components, and Init clears both choices back to neutral colours. DisplayScore shows the points
 * object only once a choice exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Controls the individual tabs to help with the minigame for AML
public class Minigame_AML_TabHandler : MonoBehaviour
{
    public GameObject acceptIcon;
    public GameObject rejectIcon;
    public TextMeshProUGUI Title;
    public Image Image;
    public TextMeshProUGUI Text;
    /// <summary>
    /// Each toggle that runs keeps accept and reject from both being true, because turning one on
    /// clears the other.
    /// </summary>
    public bool accept { get; set; }
    public bool reject { get; set; }
    public GameObject points;

    public GameObject buttonGood;
    public GameObject buttonNo;
    ColourPingPongImage buttonGood_PingPong;
    ColourPingPongImage buttonNo_PingPong;

    public Color colorNeutral;
    public Color colorPositive;
    public Color colorNegative;

    Image tabOnImage;
    
    // When the reject button is pushed
    public void OnClickedToggle()
    {
        // Each toggle checks its own icon, so a tab without a reject icon ignores reject clicks.
        if (rejectIcon != null)
        {
            reject = !reject;
            if (reject)
            {
                accept = false;
                buttonNo.GetComponent<Image>().color = colorNegative;
                if (buttonNo_PingPong != null)
                    buttonNo_PingPong.ResampleColour();

            }
            else
            {
                buttonNo.GetComponent<Image>().color = colorNeutral;
                if (buttonNo_PingPong != null)
                    buttonNo_PingPong.ResampleColour();
            }
            // When reject was just switched on, accept is already false, so the accept button is
            // neutralised too. After reject is switched off, that happens only if accept is not
            // set.
            if (!accept)
            {
                buttonGood.GetComponent<Image>().color = colorNeutral;
                if (buttonGood_PingPong != null)
                    buttonGood_PingPong.ResampleColour();
            }

            if (rejectIcon != null)
                rejectIcon.SetActive(reject);

            if (acceptIcon != null)
                acceptIcon.SetActive(accept);

            // Any change of choice hides a score shown earlier.
            points.SetActive(false);
        }
    }

    public void OnClickedGood(bool turnOn)
    {
        // The flag is set to the opposite of turnOn so the toggle flips it to turnOn. For example,
        // turnOn true sets accept to false, and the toggle then makes it true.
        accept = !turnOn;
        OnClickedToggleGood();
    }

    public void OnClickedBad(bool turnOn)
    {
        // Uses the same priming as OnClickedGood: OnClickedBad(false) sets reject to true, and the
        // toggle then clears it.
        reject = !turnOn;
        OnClickedToggle();
    }
    // When the accept button is pushed
    public void OnClickedToggleGood()
    {
        if(acceptIcon != null)
        {
            accept = !accept;
            if (accept)
            {
                reject = false;

                buttonGood.GetComponent<Image>().color = colorPositive;
                if (buttonGood_PingPong != null)
                    buttonGood_PingPong.ResampleColour();
            }
            else
            {
                buttonGood.GetComponent<Image>().color = colorNeutral;
                if (buttonGood_PingPong != null)
                    buttonGood_PingPong.ResampleColour();
            }

            // Mirrors the reject toggle: reject was cleared above if accept just turned on, so the
            // reject button goes neutral then; otherwise it does so only when no rejection is
            // held.
            if(!reject)
            {
                buttonNo.GetComponent<Image>().color = colorNeutral;
                if (buttonNo_PingPong != null)
                    buttonNo_PingPong.ResampleColour();
            }

            if (rejectIcon != null)
                rejectIcon.SetActive(reject);

            if(acceptIcon != null)
                acceptIcon.SetActive(accept);

            points.SetActive(false);
        }
    }
    
    public void Init()
    {
        accept = false;
        reject = false;

        buttonGood.GetComponent<Image>().color = colorNeutral;
        buttonNo.GetComponent<Image>().color = colorNeutral;

        if (buttonGood_PingPong != null)
            buttonGood_PingPong.ResampleColour();
        if (buttonNo_PingPong != null)
            buttonNo_PingPong.ResampleColour();

        // The icons are optional here; Unity's bool check on an object also treats a destroyed
        // icon as missing.
        if (rejectIcon)
            rejectIcon.SetActive(false);
        if (acceptIcon)
            acceptIcon.SetActive(false);
    }

    private void Awake()
    {
        if (tabOnImage == null) {
            // GetComponentInChildren searches this GameObject too, so an Image on the tab root
            // itself is taken before any child's.
            tabOnImage = GetComponentInChildren<Image>();
        }
        buttonGood_PingPong = buttonGood.GetComponentInChildren<ColourPingPongImage>();
        buttonNo_PingPong = buttonNo.GetComponentInChildren<ColourPingPongImage>();
    }

    public void SetTabColour(Color color) {
        if (tabOnImage != null) {
            tabOnImage.color = color;
        }
    }

    private void OnEnable()
    {
        // Hides the points whenever the tab is enabled again, so an earlier score is not left
        // visible.
        points.SetActive(false);
    }


    // Pass in a score and this should display it. If we have not clicked accept or reject then you should get a negative answer
    public bool DisplayScore(int numberOfPoints)
    {
        // With neither choice made, the points object is left untouched and false is returned.
        if(accept || reject)
        {
            TextMeshProUGUI text = points.GetComponentInChildren<TextMeshProUGUI>();
            // Logs the previous score text, which is read before being overwritten below.
            Debug.Log("Score is " + text.text + ", object is " + points.GetInstanceID().ToString());
            text.text = ScoreSystem.ScoreToString(numberOfPoints);
            text.color = ScoreSystem.ScoreToColour(numberOfPoints);

            Outline outline = points.GetComponentInChildren<Outline>();
            if (outline)
            {
                outline.effectColor = ScoreSystem.ScoreToOutlineColour(numberOfPoints);
                outline.effectDistance = new Vector2(3, -3);
            }

            points.SetActive(true);
            return true;
        }
        else
        {
            return false;
        }
    }

    public void HideScore()
    {
        points.SetActive(false);
    }
}
