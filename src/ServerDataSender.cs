using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

/// <summary>
/// The saved queue of what goes to the server: the progress and the minigame stats. Each item is
/// sent when it is added and again after ClearListRetryCounters (loading stage 8); it leaves the
/// queue only when the server takes it (2xx). Offline builds queue nothing. The scores go to
/// GeneralData's own queue (UpdateHandler_*).
/// </summary>
public static class ServerDataSender
{
	const string saveKey = "ServerDataSender";

	enum Kind
	{
		Progress,
		MinigameStats
	}

	[Serializable]
	class Item
	{
		public Kind kind;
		public string minigameStats;
		// Answers received since the counters were last cleared
		[NonSerialized]
		public int tries;
	}

	static List<Item> items = new List<Item>();

	/// <summary>
	/// The progress itself is read when it is sent (GeneralData.SendServerProgressData), so one
	/// queued progress item is enough.
	/// </summary>
	public static void AddPlayerProgress()
	{
		items.RemoveAll(i => i.kind == Kind.Progress);
		Add(new Item { kind = Kind.Progress });
	}

	/// <summary>
	/// The score of a topic, or with topic 0 the total, with the fields SendToServer_Leaderboard
	/// sends, into GeneralData's queue; it replaces one for the same topic that is still queued. The
	/// queue is saved at once, as this class saves its own items.
	/// </summary>
	public static void Add_Leaderboard(uint topicID, int score, float time)
	{
		GeneralData.sendData data;
		if (topicID == 0)
		{
			data = new GeneralData.sendData(0, score, (int)time, ComplianceGame.HasPlayerPassedAllTopics(), GeneralData.IsNinjaMode(), 0);
		}
		else
		{
			data = new GeneralData.sendData(topicID, score, (int)time, GeneralData.ScoreEntry_IsPassed_BytopicID(topicID), GeneralData.IsNinjaMode(),
				GeneralData.GetScoreEntryStars_BytopicID(topicID), GeneralData.GetExtraTopicDataJSON(topicID));
		}
		GeneralData.UpdateHandler_SendActualData(data);
		if (!GeneralData.DontAccessInternet())
		{
			GeneralData.UpdateHandler_Save();
		}
	}

	public static void AddMinigameStats(string json)
	{
		Add(new Item { kind = Kind.MinigameStats, minigameStats = json });
	}

	static void Add(Item item)
	{
		if (GeneralData.DontAccessInternet())
		{
			return;
		}
		items.Add(item);
		Save();
		Send(item);
	}

	public static void ClearListRetryCounters()
	{
		foreach (Item item in items.ToArray())
		{
			item.tries = 0;
			Send(item);
		}
	}

	public static bool HaveWeTriedToSendOnce()
	{
		return items.TrueForAll(i => i.tries > 0);
	}

	static void Send(Item item)
	{
		OnRequestFinishedDelegate callback = (request, response) => OnSent(item, request, response);
		if (item.kind == Kind.Progress)
		{
			GeneralData.SendServerProgressData(callback);
			return;
		}

		HTTPRequest sendRequest = new HTTPRequest(new Uri(GeneralData.minigame_stats_URL), HTTPMethods.Post, callback);
		sendRequest.AddField("public_id", GeneralData.public_id);
		sendRequest.AddField("minigame_stats", item.minigameStats);
		sendRequest.Send();
	}

	static void OnSent(Item item, HTTPRequest request, HTTPResponse response)
	{
		item.tries++;
		if (request.State == HTTPRequestStates.Finished && response.IsSuccess)
		{
			items.Remove(item);
			Save();
			return;
		}
		string answer = response != null ? response.StatusCode + " " + response.DataAsText : request.State.ToString();
		Debug.LogWarning("ServerDataSender: " + item.kind + " not taken by " + request.CurrentUri + " (" + answer + "), kept for the next try");
	}

	public static void Load()
	{
		items = playerPrefsLoadSave.Load<List<Item>>(saveKey);
		if (items == null)
		{
			items = new List<Item>();
		}
	}

	public static void Save()
	{
		playerPrefsLoadSave.Save<List<Item>>(saveKey, items);
	}

	/// <summary>
	/// Empties the queue in memory as well, so that the next Save does not write it back.
	/// </summary>
	public static void Delete_Save()
	{
		playerPrefsLoadSave.DeleteKey(saveKey);
		items = new List<Item>();
	}
}
