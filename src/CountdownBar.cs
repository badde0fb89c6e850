using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Counts an answer's time down, shows what is left and turns it into a time bonus.
/// </summary>
public class CountdownBar : MonoBehaviour
{
    public Image bar;
    public TextMeshProUGUI timeText;
    public int maxBonus = 50;

    float countDownAmount;
    float timeLeft;
    bool running;

    public bool IsStopped
    {
        get { return !running; }
    }

    /// <summary>
    /// Sets a full countdown of this many seconds, stopped until StartCountDown.
    /// </summary>
    public void SetCountDownAmount(float seconds)
    {
        countDownAmount = seconds;
        timeLeft = seconds;
        running = false;
        Show();
    }

    public void StartCountDown()
    {
        running = timeLeft > 0.0f;
    }

    public void StopCountDown()
    {
        running = false;
    }

    /// <summary>
    /// The bonus is maxBonus for an answer at once, falling to 0 as the time runs out.
    /// </summary>
    public int GetCountDownScore()
    {
        if (countDownAmount <= 0.0f)
            return 0;
        return (int)(maxBonus * timeLeft / countDownAmount);
    }

    void Update()
    {
        if (!running)
            return;

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0.0f)
        {
            timeLeft = 0.0f;
            running = false;
        }
        Show();
    }

    void Show()
    {
        if (bar)
            bar.fillAmount = countDownAmount > 0.0f ? timeLeft / countDownAmount : 0.0f;
        if (timeText)
            timeText.text = ((int)System.Math.Ceiling(timeLeft)).ToString();
    }
}
