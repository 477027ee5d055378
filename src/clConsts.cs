internal class clConsts
{
    /// <summary>
    /// Achievement and leaderboard ids; placeholders like the ad unit ids.
    /// </summary>
    public static readonly string ACHIEVEMENT_DILIGENT = "ACHIEVEMENT_DILIGENT_ID";
    public static readonly string ACHIEVEMENT_SUPER = "ACHIEVEMENT_SUPER_ID";
    public static readonly string ACHIEVEMENT_UNFORTUNATE = "ACHIEVEMENT_UNFORTUNATE_ID";
    public static readonly string ACHIEVEMENT_SPECIALIST = "ACHIEVEMENT_SPECIALIST_ID";
    public static readonly string ACHIEVEMENT_EXPERT = "ACHIEVEMENT_EXPERT_ID";
    public static readonly string LEADERBOARD_ID = "LEADERBOARD_ID";
}
