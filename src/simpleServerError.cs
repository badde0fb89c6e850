using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Dialog for a server error: retry and cancel hide it and answer the callback with true or false.
/// </summary>
public class simpleServerError : MonoBehaviour
{
    public TextMeshProUGUI messageText;

    Action<bool> callback;

    public void SetupDialogue(string message, bool flag, Action<bool> callback)
    {
        this.callback = callback;
        messageText.text = message;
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
