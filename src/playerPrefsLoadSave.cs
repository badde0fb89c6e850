using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Saves objects as JSON: in PlayerPrefs under the key, or with binary set in a file named after the
/// key under persistentDataPath. Load gives the type's default when nothing readable is stored.
/// </summary>
public class playerPrefsLoadSave
{
	static string FilePath(string key)
	{
		return Path.Combine(Application.persistentDataPath, key);
	}

	public static void Save<T>(string key, T value, bool binary = false)
	{
		string json = JsonConvert.SerializeObject(value);
		if (binary)
		{
			File.WriteAllText(FilePath(key), json);
		}
		else
		{
			PlayerPrefs.SetString(key, json);
		}
	}

	public static T Load<T>(string key, bool binary = false)
	{
		try
		{
			string json;
			if (binary)
			{
				if (!File.Exists(FilePath(key))) return default(T);
				json = File.ReadAllText(FilePath(key));
			}
			else
			{
				if (!PlayerPrefs.HasKey(key)) return default(T);
				json = PlayerPrefs.GetString(key);
			}
			return JsonConvert.DeserializeObject<T>(json);
		}
		catch (Exception e)
		{
			Debug.LogWarning("playerPrefsLoadSave.Load " + key + ": " + e.Message);
			return default(T);
		}
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
}
