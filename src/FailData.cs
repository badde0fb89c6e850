using System;

/// <summary>
/// The JSON error body of a failed server answer.
/// </summary>
[Serializable]
public class FailData
{
	public string error = string.Empty;
	public string status;
}
