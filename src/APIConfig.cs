/*
 * Wraps each game-server endpoint in a pair of methods: a public entry point that starts a
 * coroutine on the persistent singleton, and a coroutine that builds a WWWForm, posts it with
 * UnityWebRequest and reports the outcome through an Action<RequestResult>. Most forms carry the
 * user id from MyFacebookUtil, GameConfig.GAME_ID and the system language. Score posts and
 * user-data writes add a sign field, which is the MD5 of the posted values joined with passPhrase.
 * On success most callbacks receive the raw response text for the caller to parse. The coin and
 * skin readers instead parse the reply themselves and write the result into GameConfig and
 * BallSkinManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using SimpleJSON;


public class APIConfig : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake to run. Any later copy of this component destroys itself, so every
	/// caller shares this one object and its coroutines.
	/// </summary>
	public static APIConfig instance;

	private string API_POST_SCORE = "http://api.gameservice.example/api/submit_score";
	private string API_GET_RANK = "http://api.gameservice.example/api/get_rank";
	private string API_GET_COMPETITOR = "http://api.gameservice.example/api/get_my_competitor";
	private string API_SUBMIT_KEY_PUSH = "http://api.gameservice.example/api/submit_key_push";
	private string API_GET_AD_CONFIG = "http://api.gameservice.example/api/game_ads_config";
	private string API_GET_BASE_CONFIG = "http://api.gameservice.example/api/game_base_config";
	private string API_GET_USER_DATA = "http://api.gameservice.example/api/get_user_data";
	private string API_SET_USER_DATA = "http://api.gameservice.example/api/save_user_data";

	/// <summary>
	/// Appended last to each string hashed into a sign field, so changing it changes every
	/// signature this class sends.
	/// </summary>
	private string passPhrase = "YOUR_SIGN_PASSPHRASE";

	/// <summary>
	/// The first instance is kept and survives scene loads. A duplicate destroys its whole
	/// GameObject and returns before DontDestroyOnLoad, so the duplicate is never made persistent.
	/// </summary>
	private void Awake() {
		if (instance == null) {
			instance = this;
		}
		else {
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Creates the singleton on first use when no scene object exists. AddComponent runs Awake at
	/// once, which has already set instance, so the assignment that follows yields the same
	/// component.
	/// </summary>
	public static APIConfig getInstance() {
		if (instance == null) {
			GameObject go = new GameObject();
			go.name = "APIConfig";
			go.AddComponent<APIConfig>();
			instance = go.GetComponent<APIConfig>();
		}
		return instance;
	}

	public void DoSubmitKeyPush(string oldKey, string newKey, Action<RequestResult> callback) {
		FBUserInfo userInfo = MyFacebookUtil.GetFBUserInfo();
		// With no user id, no request is made and the callback is never invoked, so callers must
		// not wait on it.
		if (userInfo.m_FBID.Equals(string.Empty)) {
			return;
		}
		StartCoroutine(SubmitKeyPush(oldKey, newKey, callback));
	}

	/// <summary>
	/// A JSON status of "0" counts as stored. Any other status, or a reply that fails to parse,
	/// records the key as not saved, so GameConfig.IsSaveOneSignalID reads false afterwards.
	/// </summary>
	IEnumerator SubmitKeyPush(string oldKey, string newKey, Action<RequestResult> callback) {
		FBUserInfo userInfo = MyFacebookUtil.GetFBUserInfo();
		WWWForm form = new WWWForm();
		form.AddField("username", userInfo.m_FBID);
		form.AddField("game_id", GameConfig.GAME_ID);
		form.AddField("old_key", oldKey);
		form.AddField("new_key", newKey);
		form.AddField("os", GameConfig.GetOSType());
		form.AddField("language", Application.systemLanguage.ToString());
		// Decodes the encoded form body only so it can be logged. The request itself posts the
		// form object.
		string requestParams = System.Text.Encoding.UTF8.GetString(form.data);
		Debug.Log("OneSignal Submit Key Push Params: " + requestParams);
		UnityWebRequest uwr = UnityWebRequest.Post(API_SUBMIT_KEY_PUSH, form);
		yield return uwr.SendWebRequest();
		if (uwr.isNetworkError) {
			if (callback != null) {
				callback(new RequestResult(false, uwr.error));
			}
		}
		else {
			string responseData = uwr.downloadHandler.text;
			try {
				JSONNode responseJson = JSON.Parse(responseData);
				string status = responseJson["status"].Value;
				if (status.Equals("0")) {
					GameConfig.SetIsSaveOneSignalID(true);
					if (callback != null) {
						callback(new RequestResult(true, responseData));
					}
				}
				else {
					GameConfig.SetIsSaveOneSignalID(false);
					if (callback != null) {
						callback(new RequestResult(false, "Can't save key to database."));
					}
				}
			}
			catch (Exception e) {
				GameConfig.SetIsSaveOneSignalID(false);
				if (callback != null) {
					callback(new RequestResult(false, "Parse JSON error."));
				}
			}
		}
		// Reached on every path, because the parse is wrapped in try/catch, so the native request
		// is released once the callback has run.
		uwr.Dispose();
	}

	public void LoadRank(int game_mode, Action<RequestResult> callback) {
		StartCoroutine(DoLoadRank(game_mode, callback));
	}

	IEnumerator DoLoadRank(int game_mode, Action<RequestResult> callback) {
		FBUserInfo userInfo = MyFacebookUtil.GetFBUserInfo();
		WWWForm form = new WWWForm();
		form.AddField("username", userInfo.m_FBID);
		form.AddField("game_id", GameConfig.GAME_ID);
		form.AddField("game_mode", game_mode);
		// game_type is always sent as 0 by this class, in rank, score and competitor requests
		// alike.
		form.AddField("game_type", 0);
		form.AddField("language", Application.systemLanguage.ToString());
		string requestParams = System.Text.Encoding.UTF8.GetString(form.data);
		Debug.Log("Get score: " + requestParams);
		UnityWebRequest uwr = UnityWebRequest.Post(API_GET_RANK, form);
		yield return uwr.SendWebRequest();
		// Both network and HTTP failures report false with uwr.error. Otherwise the body is passed
		// on unparsed.
		if (uwr.isNetworkError || uwr.isHttpError) {
			if (callback != null) {
				callback(new RequestResult(false, uwr.error));
			}
		}
		else {
			string responseData = uwr.downloadHandler.text;
			if (callback != null) {
				callback(new RequestResult(true, responseData));
			}
		}
		uwr.Dispose();
	}

	public void PostScore(int game_mode, int score, List<string> listCompetitor, Action<RequestResult> callback) {
		StartCoroutine(DoPostScore(game_mode, score, listCompetitor, callback));
	}

	IEnumerator DoPostScore(int game_mode, int score, List<string> listCompetitor, Action<RequestResult> callback) {
		FBUserInfo userInfo = MyFacebookUtil.GetFBUserInfo();
		// The score is concatenated as decimal text. For example, id "123" and score 450 hash the
		// string "123450" followed by passPhrase.
		string sign = MyUtils.Md5Sum(userInfo.m_FBID + score + passPhrase);
		WWWForm form = new WWWForm();
		form.AddField("username", userInfo.m_FBID);
		form.AddField("avatar_url", userInfo.getAvatarURL());
		form.AddField("fullname", userInfo.m_FBName);
		form.AddField("best_score", score);
		form.AddField("game_id", GameConfig.GAME_ID);
		form.AddField("game_mode", game_mode);
		form.AddField("game_type", 0);
		form.AddField("sign", sign);
		form.AddField("language", Application.systemLanguage.ToString());
		// The competitor ids travel as one form field holding a JSON array string, for example
		// ["a","b"]. An empty list sends an empty array.
		JSONArray jArray = new JSONArray();
		foreach (string comp in listCompetitor) {
			jArray.Add(comp);
		}
		string competitors = jArray.ToString();
		Debug.Log("List competitors: " + competitors);
		form.AddField("competitors", competitors);
		string requestParams = System.Text.Encoding.UTF8.GetString(form.data);
		Debug.Log("Post score: " + requestParams);
		UnityWebRequest uwr = UnityWebRequest.Post(API_POST_SCORE, form);
		yield return uwr.SendWebRequest();
		if (uwr.isNetworkError || uwr.isHttpError) {
			if (callback != null) {
				callback(new RequestResult(false, uwr.error));
			}
		}
		else {
			string responseData = uwr.downloadHandler.text;
			if (callback != null) {
				callback(new RequestResult(true, responseData));
			}
		}
		uwr.Dispose();
	}

	public void RequestCompetitor(int score, float score_average, int game_mode, Action<RequestResult> callback) {
		StartCoroutine(DoRequestCompetitor(score, score_average, game_mode, callback));
	}

	IEnumerator DoRequestCompetitor(int score, float score_average, int game_mode, Action<RequestResult> callback) {
		FBUserInfo userInfo = MyFacebookUtil.GetFBUserInfo();
		WWWForm form = new WWWForm();
		form.AddField("username", userInfo.m_FBID);
		form.AddField("game_id", GameConfig.GAME_ID);
		form.AddField("game_mode", game_mode);
		form.AddField("game_type", 0);
		form.AddField("score", score);
		// Invariant culture keeps a dot as the decimal separator, for example 12.5 rather than
		// "12,5" on a comma locale.
		form.AddField("score_average", score_average.ToString(System.Globalization.CultureInfo.InvariantCulture));
		form.AddField("language", Application.systemLanguage.ToString());
		string requestParams = System.Text.Encoding.UTF8.GetString(form.data);
		Debug.Log("Request Next Competitor: " + requestParams);
		UnityWebRequest uwr = UnityWebRequest.Post(API_GET_COMPETITOR, form);
		yield return uwr.SendWebRequest();
		if (uwr.isNetworkError || uwr.isHttpError) {
			if (callback != null) {
				callback(new RequestResult(false, uwr.error));
			}
		}
		else {
			string responseData = uwr.downloadHandler.text;
			if (callback != null) {
				callback(new RequestResult(true, responseData));
			}
		}
		uwr.Dispose();
	}

	public void RequestGetUserCoin(Action<RequestResult> callback) {
		// When not logged in, the method returns at once and the callback is never invoked.
		if (!MyFacebookUtil.IsLoginFB()) {
			return;
		}
		StartCoroutine(DoRequestGetUserData("coin", delegate (RequestResult obj) {
			if (obj.request_state) {
				string responseData = obj.request_data;
				try {
					JSONNode gameData = JSON.Parse(responseData);
					int coin = int.Parse(gameData["data"]["value"].Value);
					// Keeps the larger coin count on both sides. For example, server 120 and local
					// 100 saves 120 locally, while server 80 and local 100 uploads 100 and leaves
					// local unchanged.
					if (coin >= GameConfig.GetCoin()) {
						GameConfig.SaveCoin(coin);
					}
					else {
						RequestSetUserCoin(GameConfig.GetCoin(), null);
					}
					if (callback != null) {
						// The callback gets the original result with the raw reply, not the merged
						// coin value.
						callback(obj);
					}
				}
				catch (Exception e) {
					// A non-numeric value makes int.Parse throw before any save, so local coins
					// are left untouched and the caller sees false.
					if (callback != null) {
						callback(new RequestResult(false, "Parse data error."));
					}
				}
			}
			else {
				if (callback != null) {
					callback(obj);
				}
			}
		}));
	}

	public void RequestSetUserCoin(int coin, Action<RequestResult> callback) {
		if (!MyFacebookUtil.IsLoginFB()) {
			return;
		}
		string valueSubmit = "" + coin;
		StartCoroutine(DoRequestSetUserData("coin", valueSubmit, callback));
	}

	public void RequestGetUserSkin(Action<RequestResult> callback) {
		if (!MyFacebookUtil.IsLoginFB()) {
			return;
		}
		StartCoroutine(DoRequestGetUserData("skin", delegate (RequestResult obj) {
			if (obj.request_state) {
				string responseData = obj.request_data;
				try {
					JSONNode gameData = JSON.Parse(responseData);
					// The stored value is itself a JSON string, so it is parsed a second time to
					// reach current_skin and unlock_skin.
					string skinData = gameData["data"]["value"].Value;
					JSONNode skinNode = JSON.Parse(skinData);
					string currentSkin = skinNode["current_skin"].Value;
					BallSkinManager.SetCurrentSkin(currentSkin);
					// Every skin is locked first so that the server list becomes the whole
					// unlocked set. Without this step, a skin unlocked only on this device would
					// stay unlocked.
					foreach (BallSkin skin in BallSkinManager.getInstance().m_ListSkin) {
						BallSkinManager.UnlockSkin(skin.m_SkinName, false);
					}
					for (int i = 0; i < skinNode["unlock_skin"].Count; i++) {
						string skinUnlock = skinNode["unlock_skin"][i].Value;
						BallSkinManager.UnlockSkin(skinUnlock, true);
					}
					if (callback != null) {
						callback(obj);
					}
				}
				catch (Exception e) {
					if (callback != null) {
						callback(new RequestResult(false, "Parse data error."));
					}
				}
			}
			else {
				if (callback != null) {
					callback(obj);
				}
			}
		}));
	}

	public void RequestSetUserSkin(Action<RequestResult> callback) {
		if (!MyFacebookUtil.IsLoginFB()) {
			return;
		}
		string valueSubmit = string.Empty;
		// Builds {"current_skin":...,"unlock_skin":[...]} in the same shape that
		// RequestGetUserSkin parses, so a save followed by a load round-trips.
		JSONObject jobj = new JSONObject();
		jobj.Add("current_skin", BallSkinManager.GetCurrentSkin());
		JSONArray jArr = new JSONArray();
		foreach (BallSkin skin in BallSkinManager.getInstance().m_ListSkin) {
			if (BallSkinManager.IsUnlockSkin(skin.m_SkinName)) {
				jArr.Add(skin.m_SkinName);
			}
		}
		jobj.Add("unlock_skin", jArr);
		valueSubmit = jobj.ToString();
		StartCoroutine(DoRequestSetUserData("skin", valueSubmit, callback));
	}

	/// <summary>
	/// Generic read of one per-user key, such as "coin" or "skin". The reply is passed on unparsed
	/// so each caller can extract data.value.
	/// </summary>
	IEnumerator DoRequestGetUserData(string key, Action<RequestResult> callback) {
		FBUserInfo userInfo = MyFacebookUtil.GetFBUserInfo();
		WWWForm form =  new WWWForm();
		form.AddField("game_id", GameConfig.GAME_ID);
		form.AddField("bundle_id", GameConfig.GetBundleID());
		form.AddField("os", GameConfig.GetOSType());
		form.AddField("key", key);
		form.AddField("username", userInfo.m_FBID);
		form.AddField("language", Application.systemLanguage.ToString());
		string requestParams = System.Text.Encoding.UTF8.GetString(form.data);
		Debug.Log("User data get coin: " + requestParams);
		Debug.Log("URL: " + API_GET_USER_DATA);
		UnityWebRequest uwr = UnityWebRequest.Post(API_GET_USER_DATA, form);
		yield return uwr.SendWebRequest();
		if (uwr.isNetworkError || uwr.isHttpError) {
			Debug.Log("User data Error While Sending: " + uwr.error);
			if (callback != null) {
				callback(new RequestResult(false, uwr.error));
			}
		}
		else {
			Debug.Log("User data Received: " + uwr.downloadHandler.text);
			string responseData = uwr.downloadHandler.text;
			if (callback != null) {
				callback(new RequestResult(true, responseData));
			}
		}
		uwr.Dispose();
	}

	IEnumerator DoRequestSetUserData(string key, string value, Action<RequestResult> callback) {
		FBUserInfo userInfo = MyFacebookUtil.GetFBUserInfo();
		// Signs the exact key and value posted. For a coin value of 250, the hashed string is the
		// user id + "coin" + "250" + passPhrase.
		string sign = MyUtils.Md5Sum(userInfo.m_FBID + key + value + passPhrase);
		WWWForm form =  new WWWForm();
		form.AddField("game_id", GameConfig.GAME_ID);
		form.AddField("bundle_id", GameConfig.GetBundleID());
		form.AddField("os", GameConfig.GetOSType());
		form.AddField("key", key);
		form.AddField("value", value);
		form.AddField("sign", sign);
		form.AddField("username", userInfo.m_FBID);
		form.AddField("language", Application.systemLanguage.ToString());
		string requestParams = System.Text.Encoding.UTF8.GetString(form.data);
		Debug.Log("User data set data: " + requestParams);
		Debug.Log("URL: " + API_SET_USER_DATA);
		UnityWebRequest uwr = UnityWebRequest.Post(API_SET_USER_DATA, form);
		yield return uwr.SendWebRequest();
		if (uwr.isNetworkError || uwr.isHttpError) {
			Debug.Log("User data Error While Sending: " + uwr.error);
			if (callback != null) {
				callback(new RequestResult(false, uwr.error));
			}
		}
		else {
			Debug.Log("User data Received: " + uwr.downloadHandler.text);
			string responseData = uwr.downloadHandler.text;
			if (callback != null) {
				callback(new RequestResult(true, responseData));
			}
		}
		uwr.Dispose();
	}

	public void RequestAdConfig(Action<RequestResult> callback) {
		StartCoroutine(DoRequestAdConfig(callback));
	}

	/// <summary>
	/// Sends no user id, so the reply depends only on game, bundle and OS.
	/// </summary>
	IEnumerator DoRequestAdConfig(Action<RequestResult> callback) {
		string bundle_id = GameConfig.GetBundleID();
		string os = GameConfig.GetOSType();
		WWWForm form =  new WWWForm();
		form.AddField("game_id", GameConfig.GAME_ID);
		form.AddField("bundle_id", bundle_id);
		form.AddField("os", os);
		string requestParams = System.Text.Encoding.UTF8.GetString(form.data);
		Debug.Log("Admob Get ad config: " + requestParams);
		UnityWebRequest uwr = UnityWebRequest.Post(API_GET_AD_CONFIG, form);
		yield return uwr.SendWebRequest();
		if (uwr.isNetworkError || uwr.isHttpError) {
			Debug.Log("Admob Error While Sending: " + uwr.error);
			if (callback != null) {
				callback(new RequestResult(false, uwr.error));
			}
		}
		else {
			Debug.Log("Admob Received: " + uwr.downloadHandler.text);
			string responseData = uwr.downloadHandler.text;
			if (callback != null) {
				callback(new RequestResult(true, responseData));
			}
		}
		uwr.Dispose();
	}

	public void RequestBaseConfig(Action<RequestResult> callback) {
		StartCoroutine(DoRequestBaseConfig(callback));
	}

	/// <summary>
	/// Same form as the ad config request. ApplicationConfig consumes the raw reply and caches it
	/// to a file.
	/// </summary>
	IEnumerator DoRequestBaseConfig(Action<RequestResult> callback) {
		string bundle_id = GameConfig.GetBundleID();
		string os = GameConfig.GetOSType();
		WWWForm form =  new WWWForm();
		form.AddField("game_id", GameConfig.GAME_ID);
		form.AddField("bundle_id", bundle_id);
		form.AddField("os", os);
		string requestParams = System.Text.Encoding.UTF8.GetString(form.data);
		Debug.Log("Get base config: " + requestParams);
		UnityWebRequest uwr = UnityWebRequest.Post(API_GET_BASE_CONFIG, form);
		yield return uwr.SendWebRequest();
		if (uwr.isNetworkError || uwr.isHttpError) {
			Debug.Log("Base config Error While Sending: " + uwr.error);
			if (callback != null) {
				callback(new RequestResult(false, uwr.error));
			}
		}
		else {
			Debug.Log("Base config Received: " + uwr.downloadHandler.text);
			string responseData = uwr.downloadHandler.text;
			if (callback != null) {
				callback(new RequestResult(true, responseData));
			}
		}
		uwr.Dispose();
	}

}
