/// <summary>
/// The minigame's intro panel; GeneralData finds it by type and its "panel" tag.
/// </summary>
public class MinigameIntro : IntroPanel
{
}
