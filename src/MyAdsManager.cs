/*
 * Persistent singleton that decides when to show interstitial, banner and rewarded ads from three
 * ad sources. On Start it fetches an ad config from the server and caches it to file with an MD5
 * checksum. It then reads the cached copy back, applies it only when the checksum matches, and
 * initialises every source. The frequencies start at the field defaults and control how often
 * interstitials appear, counted by home openings or game overs. Rewarded-video results reach the
 * caller through m_OnRewardResult, which each ShowRewardVideo call replaces.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using SimpleJSON;
using UnityEngine.Advertisements;

public class MyAdsManager : MonoBehaviour {
	public Action<bool> m_OnRewardResult;
	public int FREQ_ADFULL_HOME = 2;
	public int FREQ_ADFULL_GAME_OVER_CLASSIC = 2;
	public int FREQ_ADFULL_GAME_OVER_HANGING = 3;
	public int FREQ_VIDEO_HOME = 4;
	public int FREQ_VIDEO_GAME_OVER_CLASSIC = 4;
	public int FREQ_VIDEO_GAME_OVER_HANGING = 6;
	
	public int m_Counter;
	
	public string UNITY_INTERSTITIAL = "video";
	public string UNITY_VIDEO_REWARD = "rewardedVideo";
	public static MyAdsManager instance;
	
	/// <summary>
	/// The first instance becomes the singleton and survives scene loads. Any later copy destroys
	/// its own GameObject and returns before DontDestroyOnLoad.
	/// </summary>
	private void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// Creates a named GameObject carrying this component when no instance exists. AddComponent
	/// runs Awake at once, which already sets instance, so the later assignment stores the same
	/// component.
	/// </summary>
	public static MyAdsManager getInstance()
	{
		if(instance == null)
		{
			GameObject go = new GameObject();
			go.name = "MyAdsManager";
			go.AddComponent<MyAdsManager>();
			instance = go.GetComponent<MyAdsManager>();
		}
		return instance;
	}
	
	void Start () {
		RequestAdConfig();
	}
	
	/// <summary>
	/// Any mode other than MODE_CLASSIC is treated as the hanging mode.
	/// </summary>
	private int GetFreqAdFullGameOver(){
		int mode = ApplicationConfig.getInstance().m_GameMode;
		if(mode == GameConfig.MODE_CLASSIC){
			return FREQ_ADFULL_GAME_OVER_CLASSIC;
		}else{
			return FREQ_ADFULL_GAME_OVER_HANGING;
		}
	}
	
	public void RequestAdConfig(){
		// Both branches end in OnLoadConfigFinish, so a failed request still initialises ads,
		// using whatever config an earlier successful run cached.
		APIConfig.getInstance().RequestAdConfig(delegate(RequestResult result) {
			if(!result.request_state){
				Debug.Log("Admob Error While Sending: " + result.request_data);
				OnLoadConfigFinish();
			}else{
				Debug.Log("Admob Received: " + result.request_data);
				string data = result.request_data;
				// The checksum is saved beside the data so OnLoadConfigFinish can detect a cache
				// file that does not match it before parsing.
				string md5 = MyUtils.Md5Sum(data);
				MyUtils.SaveStringToFile(data, "ad_config");
				MyUtils.SaveStringToFile(md5, "ad_config_md5");
				OnLoadConfigFinish();
			}
		});
	}
	
	/// <summary>
	/// The response nests the real config as a JSON string under data.config, so it is parsed
	/// twice. An exception leaves any fields set before the failure in place. Missing keys yield
	/// empty ids or 0 frequencies, and a 0 frequency turns the matching interstitial schedule off.
	/// </summary>
	public void ParseAdConfig(string data)
	{
		Debug.Log("Admob Start parse ad config: " + data);
		try{
			JSONNode node = JSON.Parse(data);
			string configdata = node["data"]["config"].Value;
			Debug.Log("Admob Config data: " + configdata);
			JSONNode nodeConfig = JSON.Parse(configdata);
			AdmobController.getInstance().banner_id = nodeConfig["admob_id"]["banner"].Value;
			AdmobController.getInstance().interstitial_id = nodeConfig["admob_id"]["interstitial"].Value;
			
			AudienceNetworkController.getInstance().banner_id = nodeConfig["audience_id"]["banner"].Value;
			AudienceNetworkController.getInstance().interstitial_id = nodeConfig["audience_id"]["interstitial"].Value;
			
			FREQ_ADFULL_HOME = nodeConfig["freq_ad_full"]["home"].AsInt;
			FREQ_ADFULL_GAME_OVER_CLASSIC = nodeConfig["freq_ad_full"]["classic"].AsInt;
			FREQ_ADFULL_GAME_OVER_HANGING = nodeConfig["freq_ad_full"]["hanging"].AsInt;
			FREQ_VIDEO_HOME = nodeConfig["freq_ad_video"]["home"].AsInt;
			FREQ_VIDEO_GAME_OVER_CLASSIC = nodeConfig["freq_ad_video"]["classic"].AsInt;
			FREQ_VIDEO_GAME_OVER_HANGING = nodeConfig["freq_ad_video"]["hanging"].AsInt;
		}catch(System.Exception){
			Debug.Log("Parse ad config fail");
		}
	}
	
	public void OnLoadConfigFinish(){
		string data = MyUtils.ReadStringFromFile("ad_config");
		string md5 = MyUtils.ReadStringFromFile("ad_config_md5");
		string dataMd5 = MyUtils.Md5Sum(data);
		// On a mismatch, parsing is skipped and the default or previously parsed values stay in
		// use. Ads are initialised either way.
		if(md5.Equals(dataMd5)){
			ParseAdConfig(data);
		}
		InitAds();
	}
	
	private void InitAds(){
		AdmobController.getInstance().InitAds();
		AudienceNetworkController.getInstance().InitAds();
		InitUnityAds();
		CheckReloadBanner();
	}
	
	private void InitUnityAds(){
		Advertisement.Initialize(UNITY_INTERSTITIAL);
		Advertisement.Initialize(UNITY_VIDEO_REWARD);
	}
	
	/// <summary>
	/// Example with frequency 3: game-over counts 3, 6 and 9 try to show an ad, counts 4 and 7
	/// preload one, and other counts do nothing. A frequency of 0 or less disables the ad and also
	/// prevents a modulo by zero.
	/// </summary>
	public void ShowInterstitialGameOver(){
		int mode = ApplicationConfig.getInstance().m_GameMode;
		int countDie = GameConfig.GetCountGameOver(mode);
		int freqAdFull = GetFreqAdFullGameOver();
		if(freqAdFull <= 0) return;
		if(countDie % freqAdFull == 0){
			if(MyAdsManager.getInstance().ShowInterstitial()){
				return;
			}
		}else if(countDie % freqAdFull == 1){
			CheckReloadInterstitial();
		}
	}
	
	/// <summary>
	/// Follows the same schedule as the game-over version, counted by home scene openings instead.
	/// </summary>
	public void ShowInterstitialHome(){
		int countOpenHome = GameConfig.GetCountOpenScene(SceneConfig.SCENE_HOME);
		if(FREQ_ADFULL_HOME <= 0) return;
		if(countOpenHome % FREQ_ADFULL_HOME == 0){
			if(MyAdsManager.getInstance().ShowInterstitial()){
				return;
			}
		}else if(countOpenHome % FREQ_ADFULL_HOME == 1){
			CheckReloadInterstitial();
		}
	}
	
	/// <summary>
	/// Tries Audience Network first, then AdMob, then Unity Ads, and stops at the first one that is
	/// ready. Reloads are requested only when none is ready. With ads removed it returns false
	/// without touching any source.
	/// </summary>
	public bool ShowInterstitial(){
		if(GameConfig.GetIsRemoveAds()){
			return false;
		}
		if(AudienceNetworkController.getInstance().isLoadedInterstitial){
			AudienceNetworkController.getInstance().ShowInterstitial();
			return true;
		}else if(AdmobController.getInstance().CanShowInterstitial()){
			AdmobController.getInstance().ShowInterstitial();
			return true;
		}else {
			if(Advertisement.IsReady(UNITY_INTERSTITIAL)){
				Advertisement.Show(UNITY_INTERSTITIAL);
				return true;
			}
		}
		CheckReloadInterstitial();
		return false;
	}
	
	/// <summary>
	/// Only sources without a ready ad are asked to reload. For Unity Ads this means calling
	/// Initialize again with the placement string.
	/// </summary>
	public void CheckReloadInterstitial(){
		if(!AdmobController.getInstance().CanShowInterstitial()){
			AdmobController.getInstance().ReloadInterstitial();
		}
		if(!AudienceNetworkController.getInstance().isLoadedInterstitial){
			AudienceNetworkController.getInstance().ReloadInterstitial();
		}
		if(!Advertisement.IsReady(UNITY_INTERSTITIAL)){
			Advertisement.Initialize(UNITY_INTERSTITIAL);
		}
	}
	
	/// <summary>
	/// Shows exactly one banner, preferring Audience Network, and hides the other source's banner
	/// so the two never appear together. With ads removed, both banners are hidden instead.
	/// </summary>
	public bool ShowBanner(){
		if(GameConfig.GetIsRemoveAds()){
			HideAllAds();
			return false;
		}
		if(AudienceNetworkController.getInstance().isLoadedBanner){
			AudienceNetworkController.getInstance().ShowBanner();
			AdmobController.getInstance().HideBanner();
			return true;
		}else if(AdmobController.getInstance().isLoadedBanner){
			AudienceNetworkController.getInstance().HideBanner();
			AdmobController.getInstance().ShowBanner();
			return true;
		}
		CheckReloadBanner();
		return false;
	}
	
	public void HideBanner(){
		AdmobController.getInstance().HideBanner();
		AudienceNetworkController.getInstance().HideBanner();
	}
	
	public void CheckReloadBanner(){
		if(!AudienceNetworkController.getInstance().isLoadedBanner){
			AudienceNetworkController.getInstance().ReloadBanner();
		}
		if(!AdmobController.getInstance().isLoadedBanner){
			AdmobController.getInstance().ReloadBanner();
		}
	}
	
	/// <summary>
	/// Only Unity Ads and AdMob serve rewarded video here; Audience Network is not consulted.
	/// </summary>
	public bool CanShowRewardVideo(){
		return Advertisement.IsReady(UNITY_VIDEO_REWARD) ||
			AdmobController.getInstance().CanShowRewardVideo();
	}
	
	/// <summary>
	/// The callback is stored before readiness is checked. When no source is ready, nothing calls
	/// it for this attempt, and the method only starts reloads.
	/// </summary>
	public void ShowRewardVideo(Action<bool> onFinish){
		m_OnRewardResult = onFinish;
		if(Advertisement.IsReady(UNITY_VIDEO_REWARD)){
			ShowUnityRewardVideo();
		}else if(AdmobController.getInstance().CanShowRewardVideo()){
			ShowAdmobRewardVideo();
		}else{
			CheckReloadRewardVideo();
		}
	}
	
	public void OnRewardSuccess(){
		if(m_OnRewardResult != null){
			m_OnRewardResult(true);
		}
	}
	
	public void OnRewardFail(){
		if(m_OnRewardResult != null){
			m_OnRewardResult(false);
		}
	}
	
	private void ShowUnityRewardVideo(){
		ShowOptions opts = new ShowOptions();
		// Finished counts as rewarded, while Skipped and Failed both report false.
		opts.resultCallback = (ShowResult result) => {
			switch(result){
				case ShowResult.Finished:
					OnRewardSuccess();
					break;
				case ShowResult.Skipped:
					OnRewardFail();
					break;
				case ShowResult.Failed:
					OnRewardFail();
					break;
			}
		};
		Advertisement.Show(UNITY_VIDEO_REWARD, opts);
	}
	
	private void ShowAdmobRewardVideo(){
		AdmobController.getInstance().ShowRewardBasedVideo(delegate(bool rewarded) {
			if(rewarded){
				OnRewardSuccess();
			}else{
				OnRewardFail();
			}
		});
	}
	
	public void CheckReloadRewardVideo(){
		if(!Advertisement.IsReady(UNITY_VIDEO_REWARD)){
			Advertisement.Initialize(UNITY_VIDEO_REWARD);
		}
		if(!AdmobController.getInstance().CanShowRewardVideo()){
			AdmobController.getInstance().ReloadVideo();
		}
	}
	
	/// <summary>
	/// With ads removed this does nothing, and the ShowBanner call that would hide banners is not
	/// reached.
	/// </summary>
	public void ShowAllAds(){
		if(GameConfig.GetIsRemoveAds()){
			
		}else{
			ShowBanner();
		}
	}
	
	public void HideAllAds(){
		HideBanner();
	}
}
