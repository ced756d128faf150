using UnityEngine;
using AudienceNetwork;

public class AudienceNetworkController : MonoBehaviour {
    public static AudienceNetworkController instance;

    private AdView adView;
    private InterstitialAd interstitialAd;
    public bool isLoadedBanner;
    public bool isLoadedInterstitial;
    public string banner_id;
    public string interstitial_id;

    [Header("Interstitial")]
    readonly string androidInterstitial_Default = "YOUR_FAN_ANDROID_INTERSTITIAL_PLACEMENT_ID";
    readonly string iosInterstitial_Default = "YOUR_FAN_IOS_INTERSTITIAL_PLACEMENT_ID";

    [Header("Banner")]
    readonly string androidBanner_Default = "YOUR_FAN_ANDROID_BANNER_PLACEMENT_ID";
    readonly string iosBanner_Default = "YOUR_FAN_IOS_BANNER_PLACEMENT_ID";

    private void Awake()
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

    public static AudienceNetworkController getInstance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject();
            go.name = "AudienceNetwork";
            go.AddComponent<AudienceNetworkController>();
            instance = go.GetComponent<AudienceNetworkController>();
        }

        return instance;
    }

    // Use this for initialization
    void Start()
    {
        isLoadedBanner = false;
        isLoadedInterstitial = false;

#if UNITY_IOS
        banner_id = iosBanner_Default;
        interstitial_id = iosInterstitial_Default;
#else
        banner_id = androidBanner_Default;
        interstitial_id = androidInterstitial_Default;
#endif
    }

    public void InitAds() {
        InitBanner();
        InitInterstitial();
    }

    void InitBanner()
    {
        adView = new AdView(banner_id, AdSize.BANNER_HEIGHT_50);

        // Register the ad view for game object:
        // (it will stay in sync with the RectTransform)
        adView.Register(gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        
        adView.AdViewDidLoad = (delegate()
        {
            Debug.Log("Ad view loaded.");
            isLoadedBanner = true;
            MyAdsManager.getInstance().ShowBanner();
        });
        adView.AdViewDidFailWithError = (delegate(string error)
        {
            Debug.Log("Ad view failed to load with error: " + error);
            isLoadedBanner = false;
        });
        adView.AdViewWillLogImpression = (delegate()
        {
            Debug.Log("Ad view logged impression.");
        });
        adView.AdViewDidClick = (delegate()
        {
            Debug.Log("Ad view clicked.");
        });
    }

    void InitInterstitial()
    {
        interstitialAd = new InterstitialAd(interstitial_id);

        // Register the ad for game object.
        interstitialAd.Register(gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        
        interstitialAd.InterstitialAdDidLoad = (delegate()
        {
            Debug.Log("Interstitial ad loaded.");
            isLoadedInterstitial = true;

            // Now you can call Show() later on.
        });
        interstitialAd.InterstitialAdDidFailWithError = (delegate(string error)
        {
            Debug.Log("Interstitial ad failed to load with error: " + error);
        });
        interstitialAd.InterstitialAdWillLogImpression = (delegate()
        {
            Debug.Log("Interstitial ad logged impression.");
        });
        interstitialAd.InterstitialAdDidClick = (delegate()
        {
            Debug.Log("Interstitial ad clicked.");
        });
    }

    public bool ShowBanner()
    {
        Debug.Log("Banner FAN: FAN " + AudienceNetwork.Utility.AdUtility.height() + " Unity " + Screen.height);
        return adView.Show(AdPosition.BOTTOM);
    }

    public void HideBanner()
    {
        adView.Dispose();
        isLoadedBanner = false;
        InitBanner();
    }

    public bool ShowInterstitial() {
        if (isLoadedInterstitial) {
            interstitialAd.Show();
            isLoadedInterstitial = false;
            return true;
        }
        else {
            ReloadInterstitial();
        }

        return false;
    }

    public void ReloadInterstitial() {
        interstitialAd.LoadAd();
    }

    public void ReloadBanner() {
        adView.LoadAd();
    }
}
