/*
 * Runs the skin selection screen: a horizontal scroll list of skin items, a preview ball that
 * wears the chosen skin, and buttons that depend on whether that skin is owned. Every path that
 * changes the choice ends in OnSkinChoose: tapping an item, ending a drag, selecting or unlocking.
 * OnSkinChoose centres the item, sets the buttons and reloads the preview. The click handlers and
 * video callbacks all act on m_CurrentSkinChoose. Buying with coins waits for a confirmed server
 * write before saving the new balance. A watched video starts a trial and leaves for a game scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneSkin : MyScene, IOnSkinChoose
{
    public UIUserInfoController m_UserInfo;
    public BallController m_CurrentBall;
    public GridLayoutGroup m_LVSkins;
    public ScrollRect m_ScrollRect;
    bool m_IsDragging = false;

    /// <summary>
    /// Defaults for a 640-wide layout; Start overwrites them with the grid cell size and a value
    /// scaled from the screen width.
    /// </summary>
    private float m_ItemSize = 180;
    private float m_ScreenCenter = 320;
    private float m_CanvasScale = 1.0f;

    Camera cam;

    public GameObject m_LeftWall;
    public GameObject m_RightWall;
    public GameObject m_Ground;
    public GameObject m_Top;
    public FitCamera m_FitCamera;
    public CameraControl m_CameraShake;

    public List<ItemSkinController> listSkins = new List<ItemSkinController>();

    public ItemSkinController m_CurrentSkinChoose;
    public Button m_BtnUnlockCoin;    
    public Button m_BtnUnlockAd;
    public Button m_BtnSelect;
    public Button m_BtnTryAds;
    public Text m_LbCountAdsView;
    public Text m_LbPriceUnlock;

    void Start()
    {
        base.Start();
        SetupScreenAndCamera();
        cam = Camera.main;
        m_ItemSize = m_LVSkins.cellSize.x;
        m_CanvasScale = (Screen.width / 640);
        // Scales 320 by the screen width in integer arithmetic: a 1080-pixel-wide screen gives 320
        // * 1080 / 640 = 540, its horizontal midpoint in pixels.
        m_ScreenCenter = 320 * (Screen.width) / 640;
        LoadListSkins();
        // Runs after LoadListSkins, so m_CurrentSkinChoose is set here whenever the grid has at
        // least one item.
        OnSkinChoose(m_CurrentSkinChoose);
        // A login reruns the same rebuild, so the item states and buttons reflect the signed-in
        // account.
        MyFacebookUtil.getInstance().OnLoginSuccess += OnLoginFBSuccess;
    }

    private void OnDestroy()
    {
        MyFacebookUtil.getInstance().OnLoginSuccess -= OnLoginFBSuccess;
    }

    void OnLoginFBSuccess(FBUserInfo obj)
    {
        LoadListSkins();
        OnSkinChoose(m_CurrentSkinChoose);
    }

    private void SetupScreenAndCamera()
    {
        m_FitCamera.SetupScreenAndCamera();
        float H = m_FitCamera.heightToBeSeen;
        // The walls sit one unit beyond each edge of the visible area, e.g. a 6-unit-wide view
        // puts them at x = -4 and x = 4.
        m_LeftWall.transform.position = new Vector3(-m_FitCamera.widthToBeSeen / 2 - 1, 0f, 0f);
        m_RightWall.transform.position = new Vector3(m_FitCamera.widthToBeSeen / 2 + 1, 0f, 0f);
        m_Top.transform.position = new Vector3(0, H, 0f);
    }

    public void UpdateBallSkin()
    {
        m_CurrentBall.LoadBallSkin(m_CurrentSkinChoose.m_BallSkin.m_SkinName);
        m_CurrentBall.StartEffectCombo(0, 3);
    }

    /// <summary>
    /// Collects every item under the grid, hooks this scene up as its listener and refreshes its
    /// state. The item that matches the current skin becomes the choice, and if several match, the
    /// last one wins.
    /// </summary>
    void LoadListSkins()
    {
        listSkins.Clear();
        ItemSkinController[] skins = m_LVSkins.GetComponentsInChildren<ItemSkinController>();
        foreach (ItemSkinController skin in skins)
        {
            listSkins.Add(skin);
            skin.SetListener(this);
            skin.UpdateState();
            if (BallSkinManager.IsCurrentSkin(skin.m_BallSkin.m_SkinName))
            {
                m_CurrentSkinChoose = skin;
            }
        }
        // Falls back to the first item when no item is current; this needs at least one item under
        // the grid.
        if (m_CurrentSkinChoose == null)
        {
            m_CurrentSkinChoose = listSkins[0];
        }
    }

    public void OnTouchScreenDown()
    {
        m_CurrentBall.DoJump();
    }

    /// <summary>
    /// Moves the grid so the item's x lands on m_ScreenCenter: an item at 700 with a centre of 540
    /// shifts the grid 160 to the left over 0.1 seconds.
    /// </summary>
    public void ScrollToItem(Transform item)
    {
        m_ScrollRect.StopMovement();
        float deltaOffset = item.position.x - m_ScreenCenter;
        Vector3 currentPosList = m_LVSkins.gameObject.transform.position;
        Vector3 newPos = new Vector3(currentPosList.x - deltaOffset, currentPosList.y, 0);
        iTween.MoveTo(m_LVSkins.gameObject, newPos, 0.1f);
    }

    void UpdateListSkin()
    {
        foreach (ItemSkinController skin in listSkins)
        {
            skin.UpdateState();
        }
    }

    public void OnClickClose()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        SceneManager.LoadScene(SceneConfig.SCENE_HOME);
    }

    public void OnSkinChoose(ItemSkinController item)
    {
        m_CurrentSkinChoose = item;
        foreach (ItemSkinController skin in listSkins)
        {
            skin.SetChooseToView(false);
        }
        m_CurrentSkinChoose.SetChooseToView(true);
        ScrollToItem(m_CurrentSkinChoose.transform);
        // An owned skin shows Select only when it is not already the selected one. A locked skin
        // always allows an ad trial and shows each unlock button only when that price is above
        // zero.
        if (m_CurrentSkinChoose.m_IsUnlocked)
        {
            m_BtnSelect.gameObject.SetActive(!m_CurrentSkinChoose.m_IsSelected);
            m_BtnUnlockAd.gameObject.SetActive(false);
            m_BtnTryAds.gameObject.SetActive(false);
            m_BtnUnlockCoin.gameObject.SetActive(false);
        }
        else
        {
            m_BtnSelect.gameObject.SetActive(false);
            m_BtnTryAds.gameObject.SetActive(true);
            m_BtnUnlockAd.gameObject.SetActive(m_CurrentSkinChoose.m_BallSkin.m_PriceAds > 0);
            m_BtnUnlockCoin.gameObject.SetActive(m_CurrentSkinChoose.m_BallSkin.m_PriceCoin > 0);
            m_LbPriceUnlock.text = string.Empty + m_CurrentSkinChoose.m_BallSkin.m_PriceCoin;
            // Shows the ad views made against the ad price, e.g. 2/5.
            m_LbCountAdsView.text = string.Empty + BallSkinManager.GetCountAdsUnlockSkin(m_CurrentSkinChoose.m_BallSkin.m_SkinName) + "/" + m_CurrentSkinChoose.m_BallSkin.m_PriceAds;
        }
        UpdateBallSkin();
    }

    public void OnClickTryAds()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        MyTracker.getInstance().TrackEvent("Skin_Try_By_Ads", m_CurrentSkinChoose.m_BallSkin.m_SkinName, 1);
        if (MyAdsManager.getInstance().CanShowRewardVideo())
        {
            MyPopup.getInstance().ShowPopupLoading("Waiting", false, 2.0f);
            MyAdsManager.getInstance().ShowRewardVideo(delegate (bool rewarded)
            {
                if (rewarded)
                {
                    this.OnWatchVideoSuccess();
                }
                else
                {
                    OnWatchVideoFail();
                }
            });
        }
        else
        {
            MyPopup.getInstance().ShowPopupLoading("Can not load video", true, 2f);
        }
    }

    public void OnClickUnlockCoin()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        MyTracker.getInstance().TrackEvent("Skin_Unlock_By_Coin", m_CurrentSkinChoose.m_BallSkin.m_SkinName, 1);

        int priceSkin = m_CurrentSkinChoose.m_BallSkin.m_PriceCoin;
        if (GameConfig.GetCoin() < priceSkin)
        {
            MyPopup.getInstance().ShowPopupMsg("UNLOCK SKIN", "Not enough coin to unlock this skin. Play and earn more !", () =>
            {
                MyPopup.getInstance().HidePopup();
            });
        }
        else
        {
            if (!MyFacebookUtil.IsLoginFB())
            {
                // Unlike the offer popup, this only tells the player to log in; no login is
                // started.
                MyPopup.getInstance().ShowPopupMsg("UNLOCK SKIN", "You need log in Facebook to unlock this skin !", () =>
                {
                    MyPopup.getInstance().HidePopup();
                });
            }
            else
            {
                MyPopup.getInstance().ShowPopupLoading("Unlock skin...", false, 2.0f);
                // Sent to the server first and saved locally only after the server accepts it,
                // e.g. 500 coins and a 300-coin price send 200.
                int newCoin = GameConfig.GetCoin() - priceSkin;
                APIConfig.getInstance().RequestSetUserCoin(newCoin, delegate(RequestResult obj) 
                {
                    MyPopup.getInstance().HidePopup();
                    if (obj.request_state)
                    {
                        GameConfig.SaveCoin(newCoin);
                        UIUserInfoController.UpdateCoinAllInstance();
                        OnUnlockSuccess();
                    }
                    else
                    {
                        MyPopup.getInstance().ShowPopupMsg("Unlock skin", "Can not unlock this skin.Please check your internet connection !", () =>
                        {                   
                        });
                    }
                });
            }
        }        
    }

    public void OnClickSelect()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        MyTracker.getInstance().TrackEvent("Skin_Select", m_CurrentSkinChoose.m_BallSkin.m_SkinName, 1);
        BallSkinManager.SetCurrentSkin(m_CurrentSkinChoose.m_BallSkin.m_SkinName);
        // The flag is set before UpdateListSkin and OnSkinChoose, so the buttons are rebuilt for
        // an owned, selected skin.
        m_CurrentSkinChoose.m_IsSelected = true;
        UpdateListSkin();
        OnSkinChoose(m_CurrentSkinChoose);
        APIConfig.getInstance().RequestSetUserSkin(null);
    }

    /// <summary>
    /// Uses the same video callbacks as OnClickTryAds, so a rewarded view here also starts a trial
    /// of the skin and opens a game scene.
    /// </summary>
    public void OnClickUnlockAds()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        MyTracker.getInstance().TrackEvent("Skin_Unlock_By_Ads", m_CurrentSkinChoose.m_BallSkin.m_SkinName, 1);
        if (MyAdsManager.getInstance().CanShowRewardVideo())
        {
            MyPopup.getInstance().ShowPopupLoading("Waiting", false, 2.0f);
            MyAdsManager.getInstance().ShowRewardVideo(delegate (bool rewarded)
            {
                if (rewarded)
                {
                    this.OnWatchVideoSuccess();
                }
                else
                {
                    OnWatchVideoFail();
                }
            });
        }
        else
        {
            MyPopup.getInstance().ShowPopupLoading("Can not load video", true, 2f);
        }
    }

    private void OnUnlockSuccess()
    {
        // Updates the stored ownership and current skin first, then the item's own flags, so the
        // refresh and OnSkinChoose show the skin as owned and selected.
        BallSkinManager.UnlockSkin(m_CurrentSkinChoose.m_BallSkin.m_SkinName, true);
        BallSkinManager.SetCurrentSkin(m_CurrentSkinChoose.m_BallSkin.m_SkinName);
        m_CurrentSkinChoose.m_IsUnlocked = true;
        m_CurrentSkinChoose.m_IsSelected = true;
        UpdateListSkin();
        OnSkinChoose(m_CurrentSkinChoose);
        // A second loading popup covers the skin upload and closes when the server replies.
        MyPopup.getInstance().ShowPopupLoading("Unlock skin...", false, 2.0f);
        APIConfig.getInstance().RequestSetUserSkin(delegate (RequestResult obj)
        {
            MyPopup.getInstance().HidePopup();
        });
    }

    public void OnScrollValueChanged(Vector2 value)
    {
        Debug.Log("Scroll value change: " + value);
        // Items are rescaled only while a drag is in progress.
        if (m_IsDragging)
        {
            foreach (ItemSkinController skin in listSkins)
            {
                // The scale percent falls linearly with distance from the centre. With an item
                // size of 180, an item 45 pixels away gives (180 - 45) * 100 / 180 = 75. An item
                // at the centre gives 100, and beyond one item width the value goes negative.
                float percent = ((m_ItemSize - Mathf.Abs(skin.transform.position.x - m_ScreenCenter))) * 100 / m_ItemSize;
                skin.ScaleSkinImage(percent);
            }
        }
    }

    public void OnStartDrag()
    {
        m_IsDragging = true;
    }

    public void OnScrollEndDrag()
    {
        m_IsDragging = false;
        ItemSkinController closestItem = listSkins[0];
        foreach (ItemSkinController skin in listSkins)
        {
            // Picks the item nearest the screen centre; because of <=, a tie goes to the later
            // item in the list.
            if (Mathf.Abs(skin.transform.position.x - m_ScreenCenter) <= Mathf.Abs(closestItem.transform.position.x - m_ScreenCenter))
            {
                closestItem = skin;
            }
        }
        OnSkinChoose(closestItem);
    }

	public void OnWatchVideoSuccess()
	{
		MyPopup.getInstance().HidePopup();
		BallSkinManager.SetSkinTrying(m_CurrentSkinChoose.m_BallSkin.m_SkinName);
        // The trial opens the game scene that matches the stored mode: classic goes to the main
        // game, and any other mode goes to the challenge scene.
        if(ApplicationConfig.getInstance().m_GameMode == GameConfig.MODE_CLASSIC)
        {
		    SceneManager.LoadScene(SceneConfig.SCENE_MAIN_GAME);
        }
        else
        {
            SceneManager.LoadScene(SceneConfig.SCENE_CHALLENGE);
        }
	}

	public void OnWatchVideoFail()
	{
		// A skipped or failed video only closes the loading popup; the choice and the buttons stay
		// as they were.
		MyPopup.getInstance().HidePopup();
	}
}
