using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds a sprite of its list by name.
/// </summary>
public class SpriteNameMapping : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();

    /// <summary>
    /// Null when no sprite has that name.
    /// </summary>
    public Sprite FindSpriteFromName(string name)
    {
        return sprites.Find(s => s.name == name);
    }
}
