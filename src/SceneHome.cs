/*
 * Home menu. Start refreshes the ball skin images, the remove-ads button and the top-player
 * avatars, then asks the server for the user's coins and skin. Each of those views is refreshed
 * only when its request succeeds, and an interstitial ad is shown. Button handlers play a click
 * sound and log a tracking event. They then open a popup, or set ApplicationConfig's game mode and
 * load the matching scene. Purchase and restore callbacks end in OnRemoveAdsSuccess or
 * OnRemoveAdsFail, which set the stored remove-ads flag and ad visibility.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.UI;




public class SceneHome : MyScene
{

    public GameObject m_PopupIAP;
    public GameObject m_BtnRemoveAds;
    public GameObject m_BtnRemoveAdsAndroid;
    public GameObject m_BtnRemoveAdsiOS;

    public Image[] m_ImageBallSkin;
    public Text m_LbCoin;
    public RemoteImage m_AvaTop1Drop;
    public RemoteImage m_AvaTop1Jump;
    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        UpdateUI();
        // Both requests answer asynchronously; a failed request leaves what UpdateUI showed
        // unchanged.
        APIConfig.getInstance().RequestGetUserCoin((RequestResult obj) =>
        {
            if (obj.request_state) {
                UIUserInfoController.UpdateCoinAllInstance();
                
            }
        });

        APIConfig.getInstance().RequestGetUserSkin((RequestResult obj) =>
        {
            if (obj.request_state)
            {
                UpdateBallSkin();
            }
        });

        MyAdsManager.getInstance().ShowInterstitialHome();
    }



    public void UpdateUI()
    {
        UpdateBallSkin();
        // The remove-ads button shows only while ads have not been removed.
        m_BtnRemoveAds.gameObject.SetActive(!GameConfig.GetIsRemoveAds());


        m_BtnRemoveAdsAndroid.gameObject.SetActive(false);
        m_BtnRemoveAdsiOS.gameObject.SetActive(false);
        m_BtnRemoveAdsAndroid.gameObject.SetActive(true);

        
        // Each avatar shows the first entry of its rank list and is hidden when the list is empty.
        // Classic ranks feed the Jump avatar, and hanging ranks feed the Drop avatar.
        if(RankManager.getInstance().m_ListRankClassic.Count > 0)
        {
            m_AvaTop1Jump.gameObject.SetActive(true);
            m_AvaTop1Jump.LoadImageFromURL(RankManager.getInstance().m_ListRankClassic[0].m_UserInfo.getAvatarURL());
        }
        else
        {
            m_AvaTop1Jump.gameObject.SetActive(false);
        }


        if (RankManager.getInstance().m_ListRankHanging.Count > 0)
        {
            m_AvaTop1Drop.gameObject.SetActive(true);
            m_AvaTop1Drop.LoadImageFromURL(RankManager.getInstance().m_ListRankHanging[0].m_UserInfo.getAvatarURL());
        }
        else
        {
            m_AvaTop1Drop.gameObject.SetActive(false);
        }



    }




    public void OnClickPlay()
    {

        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("Home_ClickButton", "Play_ModeClassic");

        ApplicationConfig.getInstance().m_GameMode = GameConfig.MODE_CLASSIC;
        SceneManager.LoadScene(SceneConfig.SCENE_MAIN_GAME);
    }

    public void OnClickSetting()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("Home_ClickButton", "Setting");
        PopupSetting.getInstance().Show();
    }




    public void OnClickRemoveAds()
    {

        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("Home_ClickButton", "Remove_Ads");
        HidePopupIAP();
        // The loading popup stays until a purchase callback reaches OnRemoveAdsSuccess or
        // OnRemoveAdsFail, which show their own popup.
        MyPopup.getInstance().ShowPopupLoading("Purchasing...");

    }

    public void OnClickRemoveAdsByRestore()
    {

        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("Home_ClickButton", "Remove_Ads_Restore");
        HidePopupIAP();
        MyPopup.getInstance().ShowPopupLoading("Restoring...");

    }

    public void OnRemoveAdsSuccess()
    {

        MyPopup.getInstance().HidePopup();
        m_BtnRemoveAds.gameObject.SetActive(false);
        // The flag is stored through GameConfig, so later UpdateUI calls keep the button hidden.
        GameConfig.SetIsRemoveAds(true);
        MyAdsManager.getInstance().HideAllAds();
        MyPopup.getInstance().ShowPopupLoading("Complete ! Thanks for your purchase. Play now !", true);
       

    }

    /// <summary>
    /// Failure shows msg, puts the button back, stores the flag as false and turns ads on again.
    /// </summary>
    public void OnRemoveAdsFail(string msg)
    {
        MyPopup.getInstance().ShowPopupLoading(msg, true);

        HidePopupIAP();
        m_BtnRemoveAds.gameObject.SetActive(true);
        GameConfig.SetIsRemoveAds(false);
        MyAdsManager.getInstance().ShowAllAds();
       
    }



    /// <summary>
    /// Any successful product is handled as the remove-ads purchase; the Product argument is not
    /// read.
    /// </summary>
    public void OnPurchaseSuccess(Product i)
    {

        OnRemoveAdsSuccess();
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        OnRemoveAdsFail("Purchase fail");


    }
    /// <summary>
    /// A successful restore is treated like a purchase; otherwise the failure text is "Restore
    /// fail".
    /// </summary>
    public void OnRestoreComplete(bool success)
    {

        if (success)
        {
            OnRemoveAdsSuccess();

        }
        else
        {
            OnRemoveAdsFail("Restore fail");
        }
    }

    public void ShowPopupIAP()
    {
        m_PopupIAP.gameObject.SetActive(true);
    }


    public void HidePopupIAP()
    {
        m_PopupIAP.gameObject.SetActive(false);
    }



    public void OnClickLoginFB()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("Home_ClickButton", "Login_FB");

        MyFacebookUtil.getInstance().DoLoginFB();
    }
    public void OnClickChallenge()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("Home_ClickButton", "Play_ModeDrop");

        ApplicationConfig.getInstance().m_GameMode = GameConfig.MODE_HANGING;
        SceneManager.LoadScene(SceneConfig.SCENE_CHALLENGE);
        
    }

    public void OnClickBallSkin()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("Home_ClickButton", "Skin");

        SceneManager.LoadScene(SceneConfig.SCENE_SKIN);
    }

    /// <summary>
    /// Every image in m_ImageBallSkin gets the same current skin through overrideSprite, leaving
    /// each image's own sprite field untouched.
    /// </summary>
    public void UpdateBallSkin()
    {
        Sprite ballSkin = BallSkinManager.GetCurrentSkinSprite();

        foreach (Image imgBall in m_ImageBallSkin)
        {
            imgBall.overrideSprite = ballSkin;
        }
    }


    public void OnClickRank()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("Home_ClickButton", "Rank");

        PopupLeaderBoard.CreateInstance().ShowRankCurrentMode();
    }





}
