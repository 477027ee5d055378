// Stand-in for the Google Analytics plug-in: each hit is printed, not sent.
using UnityEngine;

public class CGoogleAnalytics : MonoBehaviour
{
    public GoogleAnalyticsForApps analytics = new GoogleAnalyticsForApps();
}

public class GoogleAnalyticsForApps
{
    public void TrackAppview(string screen)
    {
        Debug.Log("[analytics] screen " + screen);
    }

    public void TrackEvent(string category, string label, string action, int value)
    {
        Debug.Log("[analytics] event " + category + " " + label + " " + action + " " + value);
    }
}
