// Stand-in for the Audience Network ads SDK: no ads are fetched. LoadAd makes an ad ready and calls
// its loaded delegate; showing and hiding are printed as one line each. A disposed ad view is hidden
// for good: it can't load or show again.
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void AdEvent();
    public delegate void AdErrorEvent(string error);

    public enum AdSize { BANNER_HEIGHT_50 }
    public enum AdPosition { TOP, BOTTOM }

    public class AdView
    {
        readonly string id;
        bool disposed;
        public AdEvent AdViewDidLoad, AdViewWillLogImpression, AdViewDidClick;
        public AdErrorEvent AdViewDidFailWithError;

        public AdView(string placementId, AdSize size) { id = placementId; }
        public void Register(GameObject gameObject) { }
        public void LoadAd()
        {
            if (disposed) { if (AdViewDidFailWithError != null) AdViewDidFailWithError("disposed"); return; }
            Debug.Log("[audience] banner " + id + " loaded");
            if (AdViewDidLoad != null) AdViewDidLoad();
        }
        public bool Show(AdPosition position)
        {
            Debug.Log("[audience] banner " + id + (disposed ? " disposed: not shown" : " shown"));
            return !disposed;
        }
        public void Dispose() { disposed = true; Debug.Log("[audience] banner " + id + " hidden"); }
    }

    public class InterstitialAd
    {
        readonly string id;
        bool loaded;
        public AdEvent InterstitialAdDidLoad, InterstitialAdWillLogImpression, InterstitialAdDidClick;
        public AdErrorEvent InterstitialAdDidFailWithError;

        public InterstitialAd(string placementId) { id = placementId; }
        public void Register(GameObject gameObject) { }
        public void LoadAd()
        {
            loaded = true;
            Debug.Log("[audience] interstitial " + id + " loaded");
            if (InterstitialAdDidLoad != null) InterstitialAdDidLoad();
        }
        public bool Show()
        {
            if (!loaded) { Debug.Log("[audience] interstitial " + id + " not ready"); return false; }
            loaded = false;
            Debug.Log("[audience] interstitial " + id + " shown");
            return true;
        }
    }
}

namespace AudienceNetwork.Utility
{
    public static class AdUtility
    {
        public static double height() { return 50; }
    }
}
