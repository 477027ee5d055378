internal class clGAConsts
{
    /// <summary>
    /// Screen names; the game screen's name has the level id appended.
    /// </summary>
    public static readonly string SCREEN_LEVELS = "Levels";
    public static readonly string SCREEN_GAME = "Game_";

    public static readonly string EVENT_CATEGORY_ACTIONS = "Actions";

    public static readonly string EVENT_LABEL_LEVELS = "Levels";
    public static readonly string EVENT_LEVELS_ACTION_MAIN_MENU = "MainMenu";
    public static readonly string EVENT_LEVELS_ACTION_LEVEL = "Level_";

    public static readonly string EVENT_LABEL_GAME = "Game";
    public static readonly string EVENT_GAME_ACTION_MAIN_MENU = "MainMenu";
    public static readonly string EVENT_GAME_ACTION_LEVELS = "Levels";
    public static readonly string EVENT_GAME_ACTION_REPEAT = "Repeat";
    public static readonly string EVENT_GAME_ACTION_NEXT = "Next";
    public static readonly string EVENT_GAME_ACTION_PAUSE = "Pause";

    /// <summary>
    /// Win and lose actions have the level id appended.
    /// </summary>
    public static readonly string EVENT_LABEL_WIN_RATE = "WinRate";
    public static readonly string EVENT_WIN_RATE_ACTION_WIN = "Win_";
    public static readonly string EVENT_WIN_RATE_ACTION_LOSE = "Lose_";
}
