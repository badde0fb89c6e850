/*
 * Popup with a heading, explanation text and an OK button: callers set the texts and an OK
 * callback, Start plays the open animation and wires the button, and each later enable replays the
 * animation from closed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class QG_PopupDialog : MonoBehaviour
{
    public TextMeshProUGUI headingText;
    public TextMeshProUGUI explanationText;
    public InputField explanationTextInput;

    private EMOpenCloseMotion OCanimation;
    protected PopupOkButtonCallback callbackOkPressed = null;

	// button
	private Button okButton;

    // Use this for initialization
    void Awake()
    {
        // Takes the first Button among the children as the OK button.
        okButton = GetComponentInChildren<Button>();
        // Replaces any InputField assigned in the inspector.
        explanationTextInput = GetComponentInChildren<InputField>();
    }

    void Start()
    {
        OCanimation = GetComponent<EMOpenCloseMotion>();
        if (OCanimation != null)
            OCanimation.Open(false);

        okButton.onClick.AddListener(() => { OkButtonPressed(); });
    }

    public void SetText(string header, string explanation)
    {
        headingText.text = header;
        explanationText.text = explanation;
    }
	public void SetExplanationText(string explanation)
	{
		explanationText.text = explanation;
	}

    public void SetButtonCallback(PopupOkButtonCallback callbackOkPressed)
    {
        this.callbackOkPressed = callbackOkPressed;
    }

    void OnEnable()
    {
        // On the first enable OCanimation is still unset because Start has not run; later enables
        // reset to closed and reopen.
        if (OCanimation)
        {
            OCanimation.HideUIElement();
            OCanimation.SetStateToClose();
            OCanimation.Open(false);
        }
    }
    public void OkButtonPressed()
    {
        // The assert flags a missing callback in development, while the null check keeps it from
        // throwing.
        Debug.Assert(callbackOkPressed != null);

        if (callbackOkPressed != null) callbackOkPressed();
    }
}
