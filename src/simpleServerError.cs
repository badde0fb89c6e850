using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Dialog for a server error: retry and cancel hide it and answer the callback with true or false.
/// </summary>
public class simpleServerError : MonoBehaviour
{
    public TextMeshProUGUI messageText;
    public Button cancelButton;

    Action<bool> callback;

    /// <summary>
    /// With retryOnly set the cancel button is hidden.
    /// </summary>
    public void SetupDialogue(string message, bool retryOnly, Action<bool> callback)
    {
        this.callback = callback;
        messageText.text = message;
        cancelButton.gameObject.SetActive(!retryOnly);
        gameObject.SetActive(true);
    }

    public void OnRetry()
    {
        Answer(true);
    }

    public void OnCancel()
    {
        Answer(false);
    }

    void Answer(bool retry)
    {
        // Hidden first, so a callback may show the dialog again.
        gameObject.SetActive(false);
        callback(retry);
    }
}
