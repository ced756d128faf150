/*
 * Persistent singleton wrapping the Facebook SDK for login, profile fetch and link sharing, with
 * the user's id and name kept in PlayerPrefs. Login runs as a chain: DoLoginFB leads to
 * OnLoginFBResult, which saves the id and calls DoGetUserInfo. Its Graph callback saves the name,
 * submits the push id, and requests the avatar, coins and skins. OnLoginSuccess fires once the
 * skin request returns, and OnLoginFail fires on a failed login or profile request.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using SimpleJSON;
using System;
public class MyFacebookUtil : MonoBehaviour {
	public Action<FBUserInfo> OnLoginSuccess;
	public Action<string> OnLoginFail;
	public static MyFacebookUtil instance;
	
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
	
	public static MyFacebookUtil getInstance()
	{
		if(instance == null)
		{
			GameObject go = new GameObject();
			go.name = "MyFacebookUtil";
			go.AddComponent<MyFacebookUtil>();
			instance = go.GetComponent<MyFacebookUtil>();
		}
		return instance;
	}
	
	// Use this for initialization
    void Start()
    {
        InitFacebook();
    }
	
	/// <summary>
	/// Login state comes from the stored id alone, not from the SDK session, so it stays true
	/// across restarts while the id is stored.
	/// </summary>
	public static bool IsLoginFB(){
		return !GetFBUserInfo().m_FBID.Equals(string.Empty);
	}
	
	/// <summary>
	/// Builds a fresh object from PlayerPrefs on each call, so edits to it persist only through
	/// SaveFBUserInfo.
	/// </summary>
	public static FBUserInfo GetFBUserInfo(){
		FBUserInfo info = new FBUserInfo();
		info.m_FBID = PlayerPrefs.GetString("fb_id", string.Empty);
		info.m_FBName = PlayerPrefs.GetString("fb_name", string.Empty);
		Debug.Log("Get user info: " + PlayerPrefs.GetString("fb_name", string.Empty));
		return info;
	}
	
	/// <summary>
	/// PlayerPrefs.Save writes the values right away instead of waiting for the application to
	/// quit.
	/// </summary>
	public static void SaveFBUserInfo(FBUserInfo user){
		PlayerPrefs.SetString("fb_id", user.m_FBID);
		PlayerPrefs.SetString("fb_name", user.m_FBName);
		PlayerPrefs.Save();
		Debug.Log("Save user info: " + user.m_FBName);
	}
	
	public void InitFacebook()
    {
        FB.Init(OnInitComplete, OnHideUnity, null);
        Debug.Log("FB.Init() called with " + FB.AppId);
    }
	
	public void DoLoginFB()
	{
		List<string> permissions = new List<string>();
		permissions.Add("public_profile");
		permissions.Add("email");
        FB.LogInWithReadPermissions(permissions, OnLoginFBResult);
    }
	
	public void DoShareFBLink(string url)
	{
		FB.ShareLink(new System.Uri(url), "", "", null, OnShareCallback);
	}
	
	/// <summary>
	/// A cancelled share is logged as an error. A success may arrive with or without a post id.
	/// </summary>
	private void OnShareCallback(IShareResult result){
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
            Debug.Log("ShareLink Error: "+result.Error);
        } else if (!string.IsNullOrEmpty(result.PostId)) {
            Debug.Log(result.PostId);
        } else {
            Debug.Log("ShareLink success!");
        }
	}
	
	protected void OnLoginFBResult(ILoginResult result)
    {
        if (FB.IsLoggedIn) {
			AccessToken token = AccessToken.CurrentAccessToken;
			Debug.Log(token.UserId);
			// Only the id is overwritten here; the stored name stays until the profile request
			// replaces it.
			FBUserInfo info = MyFacebookUtil.GetFBUserInfo();
			info.m_FBID = token.UserId;
			SaveFBUserInfo(info);
			foreach(string perm in token.Permissions){
				Debug.Log("Permission: " + perm);
			}
			DoGetUserInfo();
        }else{
			Debug.Log(result.Error);
			if(OnLoginFail != null){
				OnLoginFail(result.Error);
			}
		}
    }
	
	/// <summary>
	/// Without a session it starts a new login, whose success handler calls this method again.
	/// </summary>
	public void DoGetUserInfo(){
		if(FB.IsLoggedIn){
			FB.API("/me", HttpMethod.GET, OnGetUserInfoCallback);
		}else{
			DoLoginFB();
		}
	}
	
	/// <summary>
	/// The square avatar texture is written to a file named Avatar, and errors are only logged.
	/// </summary>
	private void OnGetAvatarCallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.Log(result.Error);
            return;
        }
		Debug.Log("Get avatar success");
		MyUtils.SaveTextureToFile(result.Texture, "Avatar");
	}
	
	private void OnGetUserInfoCallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.Log(result.Error);
			if(OnLoginFail != null){
				OnLoginFail(result.Error);
			}
            return;
        }
		Debug.Log("Get user info success: " + result.RawResult);
		// Assumes the Graph response contains name. A missing key throws from the dictionary
		// lookup, and none of the later requests run.
		string name = result.ResultDictionary["name"].ToString();
		FBUserInfo userInfo = MyFacebookUtil.GetFBUserInfo();
		userInfo.m_FBName = name;
		SaveFBUserInfo(userInfo);
		// Submits the current OneSignal id with an empty old id, and the result is ignored.
		APIConfig.getInstance().DoSubmitKeyPush("", GameConfig.GetOneSignalUserID(), (RequestResult requestResult)=>{});
		FB.API("/me/picture?type=square&height=128&width=128", HttpMethod.GET, OnGetAvatarCallback);
		APIConfig.getInstance().RequestGetUserCoin(delegate(RequestResult obj) {
			if(obj.request_state){
				UIUserInfoController.UpdateCoinAllInstance();
			}
		});
		// OnLoginSuccess is raised whether or not the skin request succeeds. The avatar and coin
		// requests run independently and may finish later.
		APIConfig.getInstance().RequestGetUserSkin(delegate(RequestResult obj) {
			if(OnLoginSuccess != null){
				OnLoginSuccess(userInfo);
			}
		});
	}
	
	private void OnInitComplete()
    {
		Debug.Log("FB init Success");
		string logMessage = string.Format(
			"OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
			FB.IsLoggedIn,
			FB.IsInitialized);
		Debug.Log(logMessage);
        if (AccessToken.CurrentAccessToken != null)
        {
            Debug.Log("AccessToken: "+AccessToken.CurrentAccessToken.ToString());
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Success - Check log for details");
    }
}
