using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Collects a minigame's answer scores, records the result when shown and shows the number correct
/// and the total. Its done button calls the minigame's SummaryDone.
/// </summary>
public class MinigameSummary : MonoBehaviour
{
    public TextMeshProUGUI correctText;
    public TextMeshProUGUI scoreText;

    List<int> scores = new List<int>();

    public void AddScore(int score)
    {
        scores.Add(score);
    }

    public void SetText(int correctAnswers)
    {
        correctText.text = correctAnswers + " / " + scores.Count;
    }

    /// <summary>
    /// Scores of at least fullPoints are correct answers, scores equal to halfPoints neutral ones
    /// (neither correct nor wrong), the rest wrong.
    /// </summary>
    public void Show(int fullPoints, int halfPoints, float roundTime)
    {
        int total = 0;
        int correct = 0;
        int neutral = 0;
        foreach (int score in scores)
        {
            total += score;
            if (score >= fullPoints)
                correct++;
            else if (score == halfPoints)
                neutral++;
        }

        GeneralData.ScoreEntry_SetStats_Minigame(GameDataJSON_Data.data.minigame.topicID, total, correct, scores.Count - correct - neutral, 0, roundTime);
        GeneralData.UpdateLeaderboardsAndScore();

        scoreText.text = ScoreSystem.ScoreToString(total);
        EMOpenCloseMotion motion = GetComponent<EMOpenCloseMotion>();
        if (motion)
            motion.Open(false);
        else
            gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the summary (at once with instant, through its motion if it has one) and starts a new
    /// list of scores.
    /// </summary>
    public void Hide(bool instant)
    {
        scores.Clear();
        EMOpenCloseMotion motion = GetComponent<EMOpenCloseMotion>();
        if (motion)
            motion.Close(instant);
        gameObject.SetActive(false);
    }
}
