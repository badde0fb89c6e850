using UnityEngine;

/// <summary>
/// The player avatars by name: the scene's mapping, or an empty one made when the scene has none.
/// </summary>
public class AvatarNameMapping : SpriteNameMapping
{
	static AvatarNameMapping instance;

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
}
