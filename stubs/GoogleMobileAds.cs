// Stand-in for the Google Mobile Ads plug-in: a banner "loads" by printing its unit, size and
// position, and prints again when destroyed. No ad service is called.
namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");
        private readonly string name;

        private AdSize(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;
        private readonly AdSize adSize;
        private readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.adSize = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            UnityEngine.Debug.Log("[ad] banner " + adUnitId + " " + adSize + " loaded at " + position);
        }

        public void Destroy()
        {
            UnityEngine.Debug.Log("[ad] banner " + adUnitId + " destroyed");
        }
    }
}
