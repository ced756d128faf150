using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class BallSkin : MonoBehaviour {
    public Color m_Color;

    public string m_SkinName;

    public int m_PriceCoin;
    public int m_PriceAds;

    public string m_Des;

    // Use this for initialization
    public BallSkin(string name, int coin, int ads, string des) {
        m_SkinName = name;
        m_PriceCoin = coin;
        m_PriceAds = ads;
        m_Des = des;
    }

    void OnValidate() {
        m_SkinName = gameObject.name;
    }
}
