/*
 * Acts as a static store for settings, counters, scores and coins. Each is kept in PlayerPrefs
 * under a fixed key, or under a prefix joined with a mode or scene name, and saved right after
 * each write. Boolean flags are stored as 1 or 0 and read as true when greater than zero. The
 * platform getters return the Android values. ReceiveCoin and the current-mode best-score helpers
 * reach out to APIConfig and ApplicationConfig.
 */
using UnityEngine;

public class GameConfig {

	public static string URL_APP_ANDROID = "market://details?id=slamdunk.basketball.game";
	public static string URL_APP_IOS = "http://itunes.apple.com/app/id1414709587";
	public static string BUNDLE_ID_ANDROID = "slamdunk.basketball.game";
	public static string BUNDLE_ID_IOS = "slamdunk.basketball.game";

	/// <summary>
	/// Sent as game_id in every server form built by APIConfig.
	/// </summary>
	public static int GAME_ID = 8;
	/// <summary>
	/// Mode numbers also form PlayerPrefs keys, for example "best_0" or "average_1".
	/// </summary>
	public static int MODE_CLASSIC = 0;
	public static int MODE_HANGING = 1;

	public static float TIME_FOR_JUMP = 4f;
	public static float TIME_FOR_SAVE_LIFE = 8f;
	public static float TIME_FOR_SHOW_ADS_X2_BUTTON = 3f;
	public static int PRICE_FOR_SAVE_LIFE = 2000;

	public static bool GetSoundOn() {
		// The default of 1 means sound is on for a fresh install. Vibration defaults to on in the
		// same way, and remove_ads defaults to off.
		int soundCode = PlayerPrefs.GetInt("sound", 1);
		return soundCode > 0;
	}

	public static void SetSoundOn(bool isOn) {
		int soundCode = 0;
		if (isOn == true) {
			soundCode = 1;
		}
		PlayerPrefs.SetInt("sound", soundCode);
		PlayerPrefs.Save();
	}

	public static bool GetVibrateOn() {
		int vibrateCode = PlayerPrefs.GetInt("vibrate", 1);
		return vibrateCode > 0;
	}

	public static void SetVibrateOn(bool isOn) {
		int vibrateCode = 0;
		if (isOn == true) {
			vibrateCode = 1;
		}
		PlayerPrefs.SetInt("vibrate", vibrateCode);
		PlayerPrefs.Save();
	}

	public static bool GetIsRemoveAds() {
		int removeAds = PlayerPrefs.GetInt("remove_ads", 0);
		return removeAds > 0;
	}

	public static void SetIsRemoveAds(bool removeAds) {
		int code = 0;
		if (removeAds == true) {
			code = 1;
		}
		PlayerPrefs.SetInt("remove_ads", code);
		PlayerPrefs.Save();
	}

	public static int GetScoreFromSpeed(float ballSpeed) {
		// For example, a speed of 12.0 scores 2 and a speed of 11.9 scores 1.
		if (ballSpeed >= 12f) {
			return 2;
		}
		return 1;
	}

	public static int GetCountOpenScene(string sceneName) {
		// The key is the prefix plus the scene name, for example "count_open_scene_SceneHome".
		int count = PlayerPrefs.GetInt("count_open_scene_" + sceneName, 0);
		return count;
	}

	public static void CountOpenScene(string sceneName) {
		int count = GetCountOpenScene(sceneName);
		count++;
		PlayerPrefs.SetInt("count_open_scene_" + sceneName, count);
		PlayerPrefs.Save();
	}


	public static int GetCountGameOver(int game_mode) {
		int count = PlayerPrefs.GetInt("count_game_over_" + game_mode, 0);
		return count;
	}

	public static void CountShowAdFull() {
		int count = GetCountShowAdFull();
		count++;
		PlayerPrefs.SetInt("count_show_ad_full", count);
		PlayerPrefs.Save();
	}

	public static int GetCountShowAdFull() {
		int count = PlayerPrefs.GetInt("count_show_ad_full", 0);
		return count;
	}

	public static void CountGameOver(int game_mode) {
		int count = GetCountGameOver(game_mode);
		count++;
		PlayerPrefs.SetInt("count_game_over_" + game_mode, count);
		PlayerPrefs.Save();
	}

	public static int GetCountSession() {
		int count = PlayerPrefs.GetInt("count_session", 0);
		return count;
	}

	/// <summary>
	/// Increments and persists the counter, then returns the new count.
	/// </summary>
	public static int CountSession() {
		int count = GetCountSession();
		count ++;
		PlayerPrefs.SetInt("count_session", count);
		PlayerPrefs.Save();
		return count;
	}

	public static int GetBestScoreCurrentMode() {
		int game_mode = ApplicationConfig.getInstance().m_GameMode;
		return GetBestScore(game_mode);
	}

	public static int GetBestScore(int game_mode) {
		int bestScore = PlayerPrefs.GetInt("best_" + game_mode, 0);
		return bestScore;
	}

	public static float GetScoreAverage(int game_mode) {
		float average = PlayerPrefs.GetFloat("average_" + game_mode, 0);
		return average;
	}

	/// <summary>
	/// Keeps a running mean using the stored play count. For example, an average of 10 over 3 plays
	/// plus a score of 14 gives a total of 44 over 4 plays, so the new average is 11.
	/// </summary>
	public static float SaveScoreAverage(int game_mode, int score) {
		int count = PlayerPrefs.GetInt("count_play_" + game_mode, 0);
		float average = GetScoreAverage(game_mode);
		float total = average * count;
		total += score;
		count ++;
		average = total / count;
		PlayerPrefs.SetFloat("average_" + game_mode, average);
		PlayerPrefs.SetInt("count_play_" + game_mode, count);
		PlayerPrefs.Save();
		return average;
	}

	public static bool SaveBestScore(int score, int game_mode) {
		int bestScore = GetBestScore(game_mode);
		// Only a strictly higher score is written. A tie returns false.
		if (score > bestScore) {
			PlayerPrefs.SetInt("best_" + game_mode, score);
			PlayerPrefs.Save();
			return true;
		}
		return false;
	}

	public static bool SaveBestScoreCurrentMode(int score) {
		int game_mode = ApplicationConfig.getInstance().m_GameMode;
		int bestScore = GetBestScore(game_mode);
		if (score > bestScore) {
			PlayerPrefs.SetInt("best_" + game_mode, score);
			PlayerPrefs.Save();
			return true;
		}
		return false;
	}

	public static int GetCoin() {
		// Coins are stored under the key "c".
		int userCoin = PlayerPrefs.GetInt("c", 0);
		return userCoin;
	}

	public static void SaveCoin(int coin) {
		PlayerPrefs.SetInt("c", coin);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Saves locally first, then pushes the new total to the server. When not logged in, that push
	/// returns early and the coins stay local only.
	/// </summary>
	public static int ReceiveCoin(int coinReceive) {
		int userCoin = GetCoin();
		userCoin += coinReceive;
		SaveCoin(userCoin);
		APIConfig.getInstance().RequestSetUserCoin(userCoin, null);
		return userCoin;
	}

	public static void SaveOneSignalUserID(string user_id) {
		PlayerPrefs.SetString("onesignal_user_id", user_id);
		PlayerPrefs.Save();
	}

	public static string GetOneSignalUserID() {
		string user_id = PlayerPrefs.GetString("onesignal_user_id", string.Empty);
		return user_id;
	}

	public static bool IsSaveOneSignalID() {
		int isSave = PlayerPrefs.GetInt("is_save_onesignal_user_id", 0);
		return isSave > 0;
	}

	public static void SetIsSaveOneSignalID(bool isSave) {
		int code = 0;
		if (isSave == true) {
			code = 1;
		}
		PlayerPrefs.SetInt("is_save_onesignal_user_id", code);
		PlayerPrefs.Save();
	}

	public static bool CanShowPopupRate() {
		// Defaults to 1, so the rate popup is allowed until it is switched off.
		int canShow = PlayerPrefs.GetInt("can_show_rate", 1);
		return canShow > 0;
	}

	public static void SetCanShowPopupRate(bool canShow) {
		int code = 0;
		if (canShow == true) {
			code = 1;
		}
		PlayerPrefs.SetInt("can_show_rate", code);
		PlayerPrefs.Save();
	}

	public static int GetCountShowPopupRate() {
		int count = PlayerPrefs.GetInt("count_show_rate", 0);
		return count;
	}

	public static void CountShowPopupRate() {
		int count = GetCountShowPopupRate();
		count ++;
		PlayerPrefs.SetInt("count_show_rate", count);
		PlayerPrefs.Save();
	}

	public static int GetCountCheckShowPopupRate() {
		int count = PlayerPrefs.GetInt("count_check_show_rate", 0);
		return count;
	}

	public static void CountCheckShowPopupRate() {
		int count = GetCountCheckShowPopupRate();
		count ++;
		PlayerPrefs.SetInt("count_check_show_rate", count);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// These getters return the Android values unconditionally, and APIConfig reports them as os
	/// and bundle_id.
	/// </summary>
	public static string GetAppURL() {
		return URL_APP_ANDROID;
	}

	public static string GetOSType() {
		return "ANDROID";
	}

	public static string GetBundleID() {
		return BUNDLE_ID_ANDROID;
	}
}
