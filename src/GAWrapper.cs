using UnityEngine;

// No analytics service is here, so each event is written to the log.
public static class GAWrapper
{
	public static void Start(string category, string name)
	{
		Debug.Log("Analytics start: " + category + " / " + name);
	}

	public static void End(string category, string name)
	{
		Debug.Log("Analytics end: " + category + " / " + name);
	}

	public static void Marker(string category, string name)
	{
		Debug.Log("Analytics marker: " + category + " / " + name);
	}
}
