/// <summary>
/// The play modes; Normal, listed first, is the enum's default value.
/// </summary>
public enum GameMode
{
	Normal,
	Ninja
}
