internal class clTags
{
    /// <summary>
    /// Tag of the object that carries clGameController in the game scene.
    /// </summary>
    public static readonly string GAME_CONTROLLER = "GameController";

    /// <summary>
    /// Tag of the object that carries CGoogleAnalytics in every scene.
    /// </summary>
    public static readonly string GOOGLE_ANALYTICS = "GoogleAnalytics";
}
