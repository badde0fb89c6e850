using System;
using System.Collections.Generic;

/// <summary>
/// One topic's board, best first (higher score, then shorter time), at most MaxNumberOfScores
/// long. The entries have the shape of the server's board.
/// </summary>
[Serializable]
public class LeaderboardScores
{
	[Serializable]
	public class Entry
	{
		public string player_name;
		public int score;
		public float app_duration;
		// The player's own entry
		public bool me;
	}

	public static int MaxNumberOfScores = 10;

	public List<Entry> scores = new List<Entry>();

	public void SetMyScore(string playerName, int score, float time)
	{
		scores.RemoveAll(e => e.me);
		scores.Add(new Entry { player_name = playerName, score = score, app_duration = time, me = true });
		SortAndCap();
	}

	/// <summary>
	/// The server's board replaces the other players' entries. The player's own entry stays the
	/// local one when there is one, else the server's.
	/// </summary>
	public void SetServerScores(List<Entry> serverScores)
	{
		Entry mine = scores.Find(e => e.me);
		scores = serverScores;
		if (mine != null)
		{
			scores.RemoveAll(e => e.me);
			scores.Add(mine);
		}
		SortAndCap();
	}

	void SortAndCap()
	{
		scores.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : a.app_duration.CompareTo(b.app_duration));
		if (scores.Count > MaxNumberOfScores)
		{
			scores.RemoveRange(MaxNumberOfScores, scores.Count - MaxNumberOfScores);
		}
	}
}
