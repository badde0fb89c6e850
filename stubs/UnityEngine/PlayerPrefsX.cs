// Stands in for the community PlayerPrefsX helper (booleans kept as the int 1 or 0).
using UnityEngine;

public static class PlayerPrefsX
{
    public static string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key, 0) == 1;
    }
}
