// Stand-in for the AdMob SDK (GoogleMobileAds.Api): no ads are fetched. LoadAd makes an ad ready and
// raises its loaded event; Show raises the events a real ad raises, in their order; an ad that isn't
// ready can't be shown. Each event is printed as one line.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class BannerView
    {
        readonly string id;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { id = adUnitId; }
        public void LoadAd(AdRequest request)
        {
            Debug.Log("[admob] banner " + id + " loaded");
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }
        public void Show() { Debug.Log("[admob] banner " + id + " shown"); }
        public void Hide() { Debug.Log("[admob] banner " + id + " hidden"); }
    }

    public class InterstitialAd
    {
        readonly string id;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { id = adUnitId; }
        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("[admob] interstitial " + id + " loaded");
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }
        public bool IsLoaded() { return loaded; }
        public void Show()
        {
            if (!loaded) { Debug.Log("[admob] interstitial " + id + " not ready"); return; }
            loaded = false;
            Debug.Log("[admob] interstitial " + id + " shown");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        bool loaded;
        string id = "";
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        static RewardBasedVideoAd() { Engine.Resetting += () => instance = null; }
        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            id = adUnitId;
            loaded = true;
            Debug.Log("[admob] reward video " + id + " loaded");
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }
        public bool IsLoaded() { return loaded; }
        public void Show()
        {
            if (!loaded) { Debug.Log("[admob] reward video not ready"); return; }
            loaded = false;
            Debug.Log("[admob] reward video " + id + " watched");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 });
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
