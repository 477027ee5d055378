/// <summary>
/// Holds the interstitial ad unit identifier as a shared static constant.
/// </summary>
internal class ZENRILIAConstants
{
    public static readonly string ADMOB_INTERSTITIAL_AD_ID = "ca-app-pub-0000000000000000/INTERSTITIAL_AD_UNIT_ID";
}
