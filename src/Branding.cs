/*
 * Branding switches for a course, serializable, with the game-over screen off by default.
 */
using System;

[Serializable]
public class Branding
{
	public bool gameOverScreen = false;
}
