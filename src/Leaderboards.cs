using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

/// <summary>
/// The boards by topic ID; topic 0 is the overall board.
/// </summary>
public static class Leaderboards
{
	const string saveKey = "Leaderboards";

	static Dictionary<uint, LeaderboardScores> boards = new Dictionary<uint, LeaderboardScores>();

	[Serializable]
	class ServerBoard
	{
		public List<LeaderboardScores.Entry> scores = new List<LeaderboardScores.Entry>();
	}

	public static LeaderboardScores GetLeaderboardFromTopicID(uint topicID)
	{
		LeaderboardScores board;
		if (!boards.TryGetValue(topicID, out board))
		{
			board = new LeaderboardScores();
			boards[topicID] = board;
		}
		return board;
	}

	public static void AddMyScore(uint topicID, int score, float time)
	{
		GetLeaderboardFromTopicID(topicID).SetMyScore(score, time);
	}

	public static void AddMyGlobalScore(int score, float time)
	{
		AddMyScore(0, score, time);
		ServerDataSender.Add_Leaderboard(0, score, time);
	}

	/// <summary>
	/// Reads the board from where SendToServer_Leaderboard puts the scores: /scores for the overall
	/// board, /topic_scores with topic_id for a topic.
	/// </summary>
	public static void GetLeaderboardFromServer(uint topicID)
	{
		if (GeneralData.DontAccessInternet())
		{
			return;
		}
		UV.Url url = topicID == 0 ? GeneralData.HighScore_URL : GeneralData.TopicScore_URL;
		url.AddField("public_id", GeneralData.public_id);
		if (topicID != 0)
		{
			url.AddField("topic_id", topicID.ToString());
		}

		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnLeaderboardFromServer);
		request.Tag = topicID;
		request.DisableCache = true;
		request.Send();
	}

	static void OnLeaderboardFromServer(HTTPRequest request, HTTPResponse response)
	{
		if (request.State != HTTPRequestStates.Finished || !response.IsSuccess)
		{
			GeneralData.ReportFail(request, response);
			return;
		}
		uint topicID = (uint)request.Tag;
		ServerBoard board = JsonUtility.FromJson<ServerBoard>(response.DataAsText);
		GetLeaderboardFromTopicID(topicID).SetServerScores(board.scores);
		GeneralData.ScoreUpdated(topicID);
	}

	public static void Load()
	{
		boards = playerPrefsLoadSave.Load<Dictionary<uint, LeaderboardScores>>(saveKey);
		if (boards == null)
		{
			boards = new Dictionary<uint, LeaderboardScores>();
		}
	}

	public static void Save()
	{
		playerPrefsLoadSave.Save<Dictionary<uint, LeaderboardScores>>(saveKey, boards);
	}

	/// <summary>
	/// Clears the boards in memory as well, so that the next Save does not write them back.
	/// </summary>
	public static void Delete_Save()
	{
		playerPrefsLoadSave.DeleteKey(saveKey);
		boards = new Dictionary<uint, LeaderboardScores>();
	}
}
