using UnityEngine;
using System.Collections.Generic;

public class BallSkinManager : MonoBehaviour {

    private static BallSkinManager instance;

    public List<BallSkin> m_ListSkin = new List<BallSkin>();

    void Awake() {
        if (instance == null) {
            instance = this;
        }
        else {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public static BallSkinManager getInstance() {
        if (instance == null) {
            GameObject go = Resources.Load("Prefabs/BallSkinManager") as GameObject;
            instance = go.GetComponent<BallSkinManager>();
        }
        return instance;
    }

    public static Sprite GetCurrentSkinSprite() {
        return GetSkinSprite(GetCurrentSkin());
    }
    public static GameObject GetCurrentSkinBall() {
        return GetSkinBall(GetCurrentSkin());
    }

    public static string GetCurrentSkinPath() {
        return GetSkinPath(GetCurrentSkin());
    }
    public static Sprite GetSkinSprite(string name) {
        GameObject ball = GetSkinBall(name);
		SpriteRenderer[] spr = ball.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in spr) {
            if (sprite.gameObject.name.Equals("sprBall")) {
                return sprite.sprite;
            }
        }
        return null;
    }
    public static string GetSkinPath(string name) {
        return "Prefabs/GamePlay/balls/skin/" + name;
    }

    public static GameObject GetSkinBall(string name) {
        string path = GetSkinPath(name);
        return Resources.Load(path) as GameObject;
    }
    public static string GetCurrentSkin() {
        string tryingSkin = GetSkinTrying();
        if (tryingSkin.Equals(string.Empty)) {
            string skin = PlayerPrefs.GetString("current_skin", "default");
            if (IsUnlockSkin(skin)) {
                return skin;
            }
            return "default";
        } else {
            return tryingSkin;
        }
    }

    public static void SetCurrentSkin(string name) {
        PlayerPrefs.SetString("current_skin", name);
        PlayerPrefs.Save();
    }

    public static bool IsCurrentSkin(string name) {
        return GetCurrentSkin().Equals(name);
    }

    public static bool IsUnlockSkin(string name) {
        if (name.Equals("default")) {
            return true;
        }
        return PlayerPrefs.GetInt("unlock_" + name, 0) > 0 ? true : false;
    }

    public static void UnlockSkin(string name, bool unlock = true) {
        PlayerPrefs.SetInt("unlock_" + name, unlock ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static int CountAdsUnlockSkin(string name) {
        int count = GetCountAdsUnlockSkin(name);
        count++;
        PlayerPrefs.SetInt("ads_to_unlock_" + name, count);
        PlayerPrefs.Save();
        return count;
    }

    public static int GetCountAdsUnlockSkin(string name) {
        return PlayerPrefs.GetInt("ads_to_unlock_" + name, 0);
    }

    public static int CountTryFree(string name) {
        int count = GetCountTryFree(name);
        count++;
        PlayerPrefs.SetInt("skin_count_try_free_" + name, count);
        PlayerPrefs.Save();
        return count;
    }

    public static int GetCountTryFree(string name) {
        return PlayerPrefs.GetInt("skin_count_try_free_" + name, 0);
    }

    public static void SetSkinTrying(string name) {
        PlayerPrefs.SetString("skin_trying", name);
        PlayerPrefs.Save();
    }

    public static string GetSkinTrying() {
        return PlayerPrefs.GetString("skin_trying", string.Empty);
    }
}
