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
		public string public_id;
		public string player_name;
		public int score;
		public float app_duration;
	}

	public static int MaxNumberOfScores = 10;

	public List<Entry> scores = new List<Entry>();

	public void SetMyScore(int score, float time)
	{
		scores.RemoveAll(IsMine);
		scores.Add(new Entry { public_id = GeneralData.public_id, player_name = GeneralData.localOnlySavedData.UserName, score = score, app_duration = time });
		SortAndCap();
	}

	/// <summary>
	/// The server's board replaces this one; the player's own entry is kept, the better of the
	/// local one and the server's.
	/// </summary>
	public void SetServerScores(List<Entry> serverScores)
	{
		Entry mine = scores.Find(IsMine);
		scores = serverScores;
		if (mine != null)
		{
			scores.Add(mine);
		}
		SortAndCap();
	}

	static bool IsMine(Entry entry)
	{
		return entry.public_id == GeneralData.public_id;
	}

	void SortAndCap()
	{
		scores.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : a.app_duration.CompareTo(b.app_duration));
		Entry best = scores.Find(IsMine);
		scores.RemoveAll(e => IsMine(e) && e != best);
		if (scores.Count > MaxNumberOfScores)
		{
			scores.RemoveRange(MaxNumberOfScores, scores.Count - MaxNumberOfScores);
		}
	}
}
