/*
 * Shows one ball skin as a selectable list item. Because it runs in edit mode, OnValidate renames
 * the GameObject after the skin, loads its sprite, refreshes the lock and selection badges, and
 * hides the root Image whenever the skin asset changes. At runtime a click is passed to the
 * listener set through SetListener.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ItemSkinController : MonoBehaviour {
    public Image m_ImgBallSkin;
    public Image m_ImgSelect;
    public Image m_ImgLock;

    public IOnSkinChoose m_OnSkinChoose;

    public BallSkin m_BallSkin;

    public bool m_IsUnlocked;
    public bool m_IsSelected;

    void OnValidate() {
        if (m_BallSkin == null)
        {
            return;
        }

        this.gameObject.name = "item_skin_" + m_BallSkin.m_SkinName;
        LoadSkinImage();
        UpdateState();
        this.GetComponent<Image>().enabled = false;
    }

	public void LoadSkinImage()
    {
        m_ImgBallSkin.sprite = BallSkinManager.GetSkinSprite(m_BallSkin.m_SkinName);
    }

    public void SetListener(IOnSkinChoose onChoose)
    {
        m_OnSkinChoose = onChoose;
    }

    public void UpdateState()
    {
        // A skin counts as unlocked if BallSkinManager reports it, or if both its coin and ads
        // prices are zero, so free skins never show the lock.
        m_IsUnlocked = BallSkinManager.IsUnlockSkin(m_BallSkin.m_SkinName) || (m_BallSkin.m_PriceCoin == 0 && m_BallSkin.m_PriceAds == 0);

        m_IsSelected = BallSkinManager.GetCurrentSkin().Equals(m_BallSkin.m_SkinName);
        SetSelect(m_IsSelected);

        m_ImgLock.gameObject.SetActive(!m_IsUnlocked);
    }

    public void SetSelect(bool selected)
    {
        m_ImgSelect.gameObject.SetActive(selected);
    }

    public void SetChooseToView(bool choose)
    {
        if (choose)
        {
            // Enlarges the skin to 1.5, the same maximum used by ScaleSkinImage, over 0.05
            // seconds.
            iTween.ScaleTo(m_ImgBallSkin.gameObject, new Vector3(1, 1, 1) * 1.5f, 0.05f);
        }
        else
        {
            iTween.ScaleTo(m_ImgBallSkin.gameObject, new Vector3(1, 1, 1) * 1.0f, 0.05f);
        }
    }

    public void ScaleSkinImage(float percent)
    {
        float maxScale = 1.5f;
        float normalScale = 1.0f;

        // The scale is linear in percent: 0 gives 1.0, 50 gives 1.25 and 100 gives 1.5. Negative
        // values clamp to 1.0, while 200 gives 2.0.
        float scale = normalScale + (maxScale - normalScale) * percent / 100.0f;
        if (scale < normalScale)
        {
            scale = normalScale;
        }

        m_ImgBallSkin.transform.localScale = new Vector3(1, 1, 1) * scale;
    }

    public void OnClickSelect()
    {
        // Clicks before SetListener has been called do nothing.
        if (m_OnSkinChoose != null)
        {
            m_OnSkinChoose.OnSkinChoose(this);
        }
    }
}
