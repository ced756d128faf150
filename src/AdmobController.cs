using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdmobController : MonoBehaviour
{
    public static AdmobController instance;
    
    public BannerView bannerView;
    public InterstitialAd interstitial;
    public RewardBasedVideoAd rewardBasedVideo;

    public bool isLoadedBanner;

    public string banner_id;
    public string interstitial_id;
    public string video_id;

    [Header("Interstitial")]
    readonly string androidInterstitial_Default = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
    readonly string iosInterstitial_Default = "YOUR_ADMOB_IOS_INTERSTITIAL_ID";

    [Header("Banner")]
    readonly string androidBanner_Default = "YOUR_ADMOB_ANDROID_BANNER_ID";
    readonly string iosBanner_Default = "YOUR_ADMOB_IOS_BANNER_ID";

    [Header("Rewarded Video")]
    readonly string androidRewardedVideo_Default = "YOUR_ADMOB_ANDROID_REWARDED_VIDEO_ID";
    readonly string iosRewardedVideo_Default = "YOUR_ADMOB_IOS_REWARDED_VIDEO_ID";
    public Action<bool> m_OnVideoFinish;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    public static AdmobController getInstance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject();
            go.name = "Admob";
            go.AddComponent<AdmobController>();
            instance = go.GetComponent<AdmobController>();
        }

        return instance;
    }

    // Use this for initialization
    void Start()
    {
        isLoadedBanner = false;

#if UNITY_IOS
        banner_id = iosBanner_Default;
        interstitial_id = iosInterstitial_Default;
        video_id = iosRewardedVideo_Default;
#else
        banner_id = androidBanner_Default;
        interstitial_id = androidInterstitial_Default;
        video_id = androidRewardedVideo_Default;
#endif
    }

    public void InitAds() {
        Debug.Log("Admob Admob init");
        InitBanner();
        InitInterstitial();
        InitRewardedVideo();
    }

    void InitRewardedVideo() {
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
        this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
        this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
    }

    void InitBanner()
    {
        this.bannerView = new BannerView(banner_id, AdSize.Banner, AdPosition.Bottom);
        this.bannerView.OnAdLoaded += this.HandleAdLoaded;
        this.bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        this.bannerView.OnAdOpening += this.HandleAdOpened;
        this.bannerView.OnAdClosed += this.HandleAdClosed;
        this.bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;
    }

    void InitInterstitial()
    {
        this.interstitial = new InterstitialAd(interstitial_id);

        this.interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        this.interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        this.interstitial.OnAdOpening += this.HandleInterstitialOpened;
        this.interstitial.OnAdClosed += this.HandleInterstitialClosed;
        this.interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;
    }

    public void ReloadInterstitial() {
        this.interstitial.LoadAd(this.CreateAdRequest());
    }

    public void ReloadBanner() {
        this.bannerView.LoadAd(this.CreateAdRequest());
    }

    public void ReloadVideo() {
        this.rewardBasedVideo.LoadAd(this.CreateAdRequest(), video_id);
    }

    AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build();
    }

    public void ShowInterstitial(InterstitialAd ad)
    {
        if (ad != null && ad.IsLoaded()) ad.Show();
    }

    public void ShowBanner()
    {
        if (bannerView != null) this.bannerView.Show();
    }

    public void HideBanner()
    {
        if (bannerView != null) this.bannerView.Hide();
    }

    public bool CanShowInterstitial() {
        return (interstitial != null && this.interstitial.IsLoaded());
    }

    public bool ShowInterstitial()
    {
        if (interstitial != null && this.interstitial.IsLoaded())
        {
            interstitial.Show();
            return true;
        }
        else
        {
            ReloadInterstitial();
        }
        return false;
    }

    public bool CanShowRewardVideo() {
        if (rewardBasedVideo == null) return false;
        return this.rewardBasedVideo.IsLoaded();
    }

    public bool ShowRewardBasedVideo(Action<bool> callback)
    {
        if (rewardBasedVideo == null) return false;
        m_OnVideoFinish = callback;
        if (this.rewardBasedVideo.IsLoaded()) {
            this.rewardBasedVideo.Show();
            return true;
        } else {
            Debug.Log("Admob Reward based video ad is not ready yet");
            return false;
        }
    }

    #region Callback Banner
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        if (sender == bannerView) {
            isLoadedBanner = true;
            MyAdsManager.getInstance().ShowBanner();
        }
        print("HandleAdLoaded event received.");
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
        if (sender == bannerView) {
            isLoadedBanner = false;
        }
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }

    #endregion

    #region Callback Interstitial

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received.");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");
        if (sender == interstitial) {
            ReloadInterstitial();
        }
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }
    #endregion

    #region Callback Video reward
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Debug.Log("Admob HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);

        if (m_OnVideoFinish != null) {
            m_OnVideoFinish(false);
            m_OnVideoFinish = null;
        }
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("Admob HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.Log("Admob HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("Admob HandleRewardBasedVideoClosed event received");
        if (m_OnVideoFinish != null) {
            m_OnVideoFinish(false);
            m_OnVideoFinish = null;
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        Debug.Log("HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
        if (m_OnVideoFinish != null) {
            m_OnVideoFinish(true);
            m_OnVideoFinish = null;
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("Admob HandleRewardBasedVideoLeftApplication event received");
    }
    #endregion
}
