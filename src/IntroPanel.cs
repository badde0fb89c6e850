/// <summary>
/// The panel shown before a part of the game; its button moves on as a PlaceholderPanel does.
/// </summary>
public class IntroPanel : PlaceholderPanel
{
}
