// Stands in for a UI motion asset's open/close component (no motion is played: states change at once).
using UnityEngine;

public class EMBaseMotion : MonoBehaviour
{
    public enum MotionState
    {
        Open,
        Closed
    }

    public MotionState motionState = MotionState.Open;
}

// Closed or hidden elements stay active but are scaled to nothing, so the code can still reach
// their children (Minigame_DAPR sets up closed answers before it opens them).
public class EMOpenCloseMotion : EMBaseMotion
{
    Vector3 shownScale = Vector3.one;
    bool hidden;

    public void Open(bool instant)
    {
        gameObject.SetActive(true);
        if (hidden)
        {
            transform.localScale = shownScale;
            hidden = false;
        }
        motionState = MotionState.Open;
    }

    public void Close(bool instant)
    {
        HideUIElement();
        motionState = MotionState.Closed;
    }

    public void OpenClose(bool open)
    {
        if (open)
        {
            Open(false);
        }
        else
        {
            Close(false);
        }
    }

    public void HideUIElement()
    {
        if (!hidden)
        {
            shownScale = transform.localScale;
            transform.localScale = Vector3.zero;
            hidden = true;
        }
    }

    public void SetStateToClose()
    {
        motionState = MotionState.Closed;
    }
}
