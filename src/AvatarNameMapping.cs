using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player avatars by name: the scene's mapping, or an empty one made when the scene has none.
/// </summary>
public class AvatarNameMapping : Singleton<AvatarNameMapping>
{
	public List<Sprite> sprites = new List<Sprite>();

	/// <summary>
	/// Null when no avatar has that name.
	/// </summary>
	public Sprite FindSpriteFromName(string name)
	{
		return sprites.Find(s => s.name == name);
	}
}
