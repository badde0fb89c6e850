using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

/// <summary>
/// The server may hold a reset for this device. The loading panel asks for it on enable, and
/// while checkingReset is set it calls CheckForReset each frame until the answer has been applied.
/// An applied reset is kept in PlayerPrefs by its id until the server has taken its confirmation,
/// so that the same reset is not applied twice.
/// </summary>
public static class ResetRequestHandler
{
	const string confirmationsKey = "ResetRequestConfirmations";

	[Serializable]
	class ResetAnswer
	{
		public bool reset;
		public int reset_id;
	}

	public static bool checkingReset = false;

	static ResetAnswer answer = null;

	public static void Reset_CheckForReset()
	{
		if (GeneralData.DontAccessInternet())
		{
			return;
		}
		checkingReset = true;
		answer = null;

		UV.Url url = GeneralData.resetSettingsURL;
		url.AddField("uid", GeneralData.UniqueID);
		HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Get, OnResetAnswer);
		request.DisableCache = true;
		request.Send();
	}

	static void OnResetAnswer(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && response.IsSuccess)
		{
			answer = JsonUtility.FromJson<ResetAnswer>(response.DataAsText);
		}
		else
		{
			// Without an answer the game goes on; the next enable of the loading panel asks again.
			GeneralData.ReportFail(request, response);
			answer = new ResetAnswer();
		}
	}

	public static void CheckForReset()
	{
		if (answer == null)
		{
			return;
		}
		checkingReset = false;

		List<int> applied = LoadConfirmations();
		if (answer.reset && !applied.Contains(answer.reset_id))
		{
			Debug.Log("The server reset this device (reset " + answer.reset_id + ")");
			GeneralData.Delete_SavePersistentGameData();
			GeneralData.ResetPlayerProgress();
			GeneralData.LoggedIn = false;
			GeneralData.SaveLocalOnlyData();
			applied.Add(answer.reset_id);
			playerPrefsLoadSave.Save<List<int>>(confirmationsKey, applied);
			PlayerPrefs.Save();
		}
	}

	public static void ResetRequest_SendAllConfirmations()
	{
		foreach (int resetID in LoadConfirmations())
		{
			HTTPRequest request = new HTTPRequest(new Uri(GeneralData.ackResetSettingsURL), HTTPMethods.Post, OnConfirmationSent);
			request.Tag = resetID;
			request.AddField("uid", GeneralData.UniqueID);
			request.AddField("reset_id", resetID.ToString());
			request.Send();
		}
	}

	static void OnConfirmationSent(HTTPRequest request, HTTPResponse response)
	{
		if (request.State == HTTPRequestStates.Finished && response.IsSuccess)
		{
			List<int> applied = LoadConfirmations();
			applied.Remove((int)request.Tag);
			playerPrefsLoadSave.Save<List<int>>(confirmationsKey, applied);
			return;
		}
		GeneralData.ReportFail(request, response);
	}

	static List<int> LoadConfirmations()
	{
		List<int> applied = playerPrefsLoadSave.Load<List<int>>(confirmationsKey);
		return applied != null ? applied : new List<int>();
	}
}
