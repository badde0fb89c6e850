using UnityEngine;
using TMPro;

public static class ScoreSystem
{
	public class RoundValues
	{
		public int correct;
	}

	public class ScoreValues
	{
		// Bonus of each star, added in order: two stars add the first two
		public int[] starValues;
		public RoundValues[] round;
	}

	public static ScoreValues scoreValues = new ScoreValues
	{
		starValues = new int[] { 100, 200, 300 },
		round = new RoundValues[] { new RoundValues { correct = 100 }, new RoundValues { correct = 200 } }
	};

	static readonly Color positive = new Color(0.2f, 0.75f, 0.2f);
	static readonly Color negative = new Color(0.85f, 0.2f, 0.2f);
	static readonly Color neutral = new Color(0.85f, 0.85f, 0.85f);

	/// <summary>
	/// Shows the total rebuilt from the saved entries as the running score on the header when the
	/// scene has one.
	/// </summary>
	public static void ForceScoreAfterLoad(int total)
	{
		if (GeneralData.Instance != null && GeneralData.Instance.headerScore)
		{
			TextMeshProUGUI text = GeneralData.Instance.headerScore.GetComponentInChildren<TextMeshProUGUI>();
			if (text)
			{
				text.text = total.ToString();
			}
		}
	}

	public static string ScoreToString(int points)
	{
		return points > 0 ? "+" + points : points.ToString();
	}

	public static Color ScoreToColour(int points)
	{
		if (points > 0) return positive;
		if (points < 0) return negative;
		return neutral;
	}

	public static Color ScoreToOutlineColour(int points)
	{
		Color colour = ScoreToColour(points);
		return new Color(colour.r * 0.4f, colour.g * 0.4f, colour.b * 0.4f);
	}
}
