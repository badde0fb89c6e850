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
    int score;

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

    /// <summary>
    /// Stops and keeps the time bonus of the time left: the feed reads it after it has set up
    /// the next post's countdown.
    /// </summary>
    public void StopCountDown()
    {
        running = false;
        score = countDownAmount > 0.0f ? (int)(maxBonus * timeLeft / countDownAmount) : 0;
    }

    /// <summary>
    /// The bonus of the last stop: maxBonus for an answer at once, falling to 0 as the time runs out.
    /// </summary>
    public int GetCountDownScore()
    {
        return score;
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
