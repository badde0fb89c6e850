/*
 * Shows one message with zero, one or two buttons and holds at most one OK callback. Each Set
 * method replaces the text and stored callback and shows the popup. OK hides the popup before
 * running the callback, so a callback that opens another message keeps it visible, which lets
 * confirmations chain.
 */
using UnityEngine;

public class reviewpopup : MonoBehaviour
{

	// Use this for initialization
	void Start () {
		
	}


    public delegate void OnButtonClicked();

    OnButtonClicked callbackOK;

    public UnityEngine.UI.Text popupText;
    public UnityEngine.UI.Button okButton;
    public UnityEngine.UI.Button cancelButton;

    /// <summary>
    /// The stored OK callback is left as it was, but it cannot fire while the OK button is hidden.
    /// </summary>
    public void SetNoButton(string text)
    {
        popupText.text = text;
        okButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        this.gameObject.SetActive(true);
    }

    public void SetOK(string text, OnButtonClicked callbackOK = null)
    {
        this.callbackOK = callbackOK;
        popupText.text = text;
        okButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(false);
        this.gameObject.SetActive(true);
    }

    public void SetOkCancel(string text, OnButtonClicked callbackOK = null)
    {
        this.callbackOK = callbackOK;
        popupText.text = text;
        okButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
    }

    public void OnOkButton()
    {
        this.gameObject.SetActive(false);
        if (callbackOK != null)
        {
            callbackOK();
        }
    }

    
    public void OnCancelButton()
    {
        this.gameObject.SetActive(false);
    }
}
