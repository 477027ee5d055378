using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Requests one smart banner at adPosition when the object starts, and destroys it with the object.
/// </summary>
public class clAdmobController : MonoBehaviour
{
    public AdPosition adPosition;
    private BannerView bannerView;

	void Start ()
    {
        // iOS has its own unit id; every other platform, the editor included, uses the Android id.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            bannerView = new BannerView("ca-app-pub-0000000000000000/IOS_BANNER_AD_UNIT_ID", AdSize.SmartBanner, adPosition);
        }
        else
        {
            bannerView = new BannerView("ca-app-pub-0000000000000000/ANDROID_BANNER_AD_UNIT_ID", AdSize.SmartBanner, adPosition);
        }

        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
	}

	void Update ()
    {
	}

	void OnDestroy ()
    {
        bannerView.Destroy();
	}
}
