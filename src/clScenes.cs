/// <summary>
/// Names of the scenes that Application.LoadLevel and the host's table of scene builders both use.
/// </summary>
internal class clScenes
{
    public static readonly string MAIN_MENU_SCENE = "MainMenu";
    public static readonly string SELECT_LEVEL_SCENE = "SelectLevel";
    public static readonly string GAME_SCENE = "Game";
}
