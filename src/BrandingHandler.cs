/// <summary>
/// Tells whether the loaded course data asks for the game-over branding screen.
/// </summary>
public class BrandingHandler : Singleton<BrandingHandler>
{
	public bool ShowGameOverBrandingScreen()
	{
		return GameDataJSON_Data.data.quiz.branding.gameOverScreen;
	}
}
