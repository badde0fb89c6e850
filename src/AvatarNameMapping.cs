using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player avatars by name: the scene's mapping, or an empty one made when the scene has none.
/// </summary>
public class AvatarNameMapping : MonoBehaviour
{
	static AvatarNameMapping instance;

	public List<Sprite> sprites = new List<Sprite>();

	public static AvatarNameMapping Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(AvatarNameMapping)) as AvatarNameMapping;
				if (instance == null)
				{
					instance = new GameObject("AvatarNameMapping").AddComponent<AvatarNameMapping>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Null when no avatar has that name.
	/// </summary>
	public Sprite FindSpriteFromName(string name)
	{
		return sprites.Find(s => s.name == name);
	}
}
