using UnityEngine;

/// <summary>
/// The course asset: its bundled questions, its minigame and how it looks.
/// </summary>
public class CourseData : ScriptableObject
{
	public TextAsset json;
	// Its name is also the Resources name the minigame data loads from.
	public TextAsset minigameJson;
	public Color headerColor;
	public string minigameName;
	public string CourseMnemonic;
	public int internalVersionNumber;
}
