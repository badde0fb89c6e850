using System;
using System.IO;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Holds the course being played. It comes from the locally saved file when there is one,
/// otherwise from the server, or from the bundled course when the server gives nothing usable.
/// </summary>
public static class GameDataJSON_Data
{
	public static GameDataJSON data = new GameDataJSON();

	static string SaveFilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "GameDataJSON.json"); }
	}

	public static int GetNumberOfTopics()
	{
		return QuizQuestionsData.GetTopicCount();
	}

	/// <summary>
	/// Loading stage 0. True when the saved course was loaded; otherwise the questions are being
	/// fetched and QuizQuestionsData.bIsLoading stays set until they are in place.
	/// </summary>
	public static bool Load()
	{
		if (LoadQuizFromFile())
		{
			return true;
		}

		QuizQuestionsData.bIsLoading = true;
		// Version 0 asks the server for the whole course.
		data = new GameDataJSON();
		if (GeneralData.DontAccessInternet() || !GeneralData.GetServerQuestionsData(OnServerQuestions_Finished))
		{
			LoadBundledCourse();
			QuizQuestionsData.bIsLoading = false;
		}
		return false;
	}

	static void OnServerQuestions_Finished(HTTPRequest request, HTTPResponse response)
	{
		bool decoded = false;
		try
		{
			if (request.State == HTTPRequestStates.Finished && (response.StatusCode == 200 || response.StatusCode == 304))
			{
				decoded = GeneralData.DecodeServerJsonToQuestions(response.DataAsText);
			}
			else
			{
				GeneralData.ReportFail(request, response);
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}

		if (!decoded)
		{
			Debug.LogWarning("No questions from the server, using the bundled course");
			LoadBundledCourse();
		}
		QuizQuestionsData.bIsLoading = false;
	}

	// Set up as a course from the server would be.
	static void LoadBundledCourse()
	{
		GeneralData.DecodeServerJsonToQuestions(GeneralData.Instance.courseDataLoader.courseData.json.text);
	}

	public static bool LoadQuizFromFile()
	{
		if (!File.Exists(SaveFilePath))
		{
			return false;
		}
		LoadQuizFromString(File.ReadAllText(SaveFilePath));
		return true;
	}

	public static void LoadQuizFromString(string json)
	{
		data = new GameDataJSON();
		JsonUtility.FromJsonOverwrite(json, data);
	}

	public static void LoadMinigameFromString(string json)
	{
		data.minigame.DecodeJSON(json);
	}

	public static void Save()
	{
		File.WriteAllText(SaveFilePath, JsonUtility.ToJson(data, true));
	}
}
