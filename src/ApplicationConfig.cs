/*
 * Holds per-mode thresholds that the game reads, starting from built-in defaults and replacing
 * them with values from a server-sent base config. On Start it requests that config through
 * APIConfig and caches the reply and its MD5 to files. It then always loads from the cache, so a
 * failed request falls back to the last reply that was saved. The getters pick the "jump" value in
 * classic mode and the "drop" value in any other mode.
 */
using System;
using UnityEngine.Networking;
using UnityEngine;
using SimpleJSON;

public class ApplicationConfig : MonoBehaviour {

	public bool m_IsTutorial;
	public static ApplicationConfig instance;
	public int m_GameMode = GameConfig.MODE_CLASSIC;

	/// <summary>
	/// These defaults apply until a valid cached config overwrites them. A cache that fails its
	/// check leaves them as they are.
	/// </summary>
	public int CF_SCORE_SHOW_POPUP_RATE_DROP = 100;
	public int CF_SCORE_SHOW_POPUP_RATE_JUMP = 150;
	public int CF_SCORE_SHOW_POPUP_LOGIN_DROP = 30;
	public int CF_SCORE_SHOW_POPUP_LOGIN_JUMP = 100;
	public int CF_COIN_TO_SHOW_X4_DROP = 50;
	public int CF_COIN_TO_SHOW_X4_JUMP = 100;
	public int CF_GAMEOVER_SHOW_SKIN_OFFER = 5;
	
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

	public static ApplicationConfig getInstance() {
		if (instance == null)
        {
			// Lazily creates the singleton when none exists yet, in the same way as
			// APIConfig.getInstance.
			GameObject go = Instantiate(new GameObject());
			go.name = "ApplicationConfig";
			go.AddComponent<ApplicationConfig>();
			instance = go.GetComponent<ApplicationConfig>();
        }
		return instance;
    }

	private void Start() {
		RequestConfig();
    }

	void RequestConfig() {
		APIConfig.getInstance().RequestBaseConfig(delegate (RequestResult result) {
			if (!result.request_state) {
				Debug.Log("Base config Error While Sending: " + result.request_data);
			}
			else {
				Debug.Log("Base config Received: " + result.request_data);
				string responseData = result.request_data;
				// The MD5 is stored next to the reply so that LoadConfigFromCache can tell whether
				// the file content matches what was written.
				string md5 = MyUtils.Md5Sum(responseData);
				MyUtils.SaveStringToFile(responseData, "base_config");
				MyUtils.SaveStringToFile(md5, "base_config_md5");
			}
			// Runs after both success and failure, so the previously cached config still applies
			// when the network is down.
			LoadConfigFromCache();
		});
	}

	public int ScoreShowRate() {
		// Classic mode uses the "jump" thresholds and every other mode uses the "drop" ones. The
		// same mapping applies to the two getters below.
		if (m_GameMode == GameConfig.MODE_CLASSIC) {
			return CF_SCORE_SHOW_POPUP_RATE_JUMP;
		}
		return CF_SCORE_SHOW_POPUP_RATE_DROP;
	}

	public int ScoreShowLogin() {
		if (m_GameMode == GameConfig.MODE_CLASSIC) {
			return CF_SCORE_SHOW_POPUP_LOGIN_JUMP;
		}
		return CF_SCORE_SHOW_POPUP_LOGIN_DROP;
	}

	public int CoinToShowX4() {
		if (m_GameMode == GameConfig.MODE_CLASSIC) {
			return CF_COIN_TO_SHOW_X4_JUMP;
		}
		return CF_COIN_TO_SHOW_X4_DROP;
	}

	void LoadConfigFromCache() {
		string json = MyUtils.ReadStringFromFile("base_config");
		string md5Cache = MyUtils.ReadStringFromFile("base_config_md5");
		string md5Temp = MyUtils.Md5Sum(json);
		// If the hashes differ, parsing is skipped entirely and the current values stay in place.
		if (md5Cache.Equals(md5Temp)) {
			Debug.Log("Base Config Start parse config: " + json);
			//Parse config
			try {
				JSONNode gameData = JSON.Parse(json);
				// data.config holds the config as a JSON string, so it is parsed a second time.
				string configStr = gameData["data"]["config"].Value;
				Debug.Log("Base Config data: " + configStr);
				JSONNode jobj = JSON.Parse(configStr);
				CF_SCORE_SHOW_POPUP_RATE_DROP = jobj["score_show_rate"]["drop"].AsInt;
				CF_SCORE_SHOW_POPUP_RATE_JUMP = jobj["score_show_rate"]["jump"].AsInt;
				CF_SCORE_SHOW_POPUP_LOGIN_DROP = jobj["score_show_login"]["drop"].AsInt;
				CF_SCORE_SHOW_POPUP_LOGIN_JUMP = jobj["score_show_login"]["jump"].AsInt;
				CF_COIN_TO_SHOW_X4_DROP = jobj["coin_show_x4"]["drop"].AsInt;
				CF_COIN_TO_SHOW_X4_JUMP = jobj["coin_show_x4"]["jump"].AsInt;
				// The skin-offer count is only overwritten when the field is numeric. It is then
				// raised to at least 5, so for example 3 becomes 5.
				if (jobj["gameover_show_skin_offer"].IsNumber) {
					CF_GAMEOVER_SHOW_SKIN_OFFER = jobj["gameover_show_skin_offer"].AsInt;
				}
				if (CF_GAMEOVER_SHOW_SKIN_OFFER < 5) {
					CF_GAMEOVER_SHOW_SKIN_OFFER = 5;
				}

			}
			catch (Exception e) {
				// Fields assigned before the failing line keep their new values, while the rest
				// keep their previous ones.
				Debug.Log("Base config Parse fail");
			}
		}
	}
}
