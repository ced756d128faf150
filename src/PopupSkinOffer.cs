/*
 * Offers one locked ball skin in a popup after some game-overs, and lets the player try it through
 * a reward video or buy it with coins. CheckSkinToOffer must run first, because it picks
 * m_SkinOffer, which Show, the click handlers and the video callbacks all read. Show stores
 * m_OnRedirect as the caller's next step. It runs after closing, trying or buying the skin, but
 * not after opening the skin scene. A coin purchase needs a Facebook login and a confirmed server
 * write before the local balance changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupSkinOffer : MonoBehaviour
{
    public GameObject m_LayoutBG;
    public GameObject m_PopupBG;
    public Image m_ImgSkin;

    public Button m_BtnTryFree;
    public Button m_BtnTryAds;
    public Button m_BtnUnlockCoin;
    public Text m_LbPriceCoin;

    public BallSkin m_SkinOffer;

    private static PopupSkinOffer instance;

    public Action m_OnRedirect;
    private Action<FBUserInfo> m_OnLoginFB;

    /// <summary>
    /// Keeps the first copy, marked to survive scene loads, and destroys any later ones.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public static PopupSkinOffer getInstance()
    {
        if (instance == null)
        {
            GameObject popup_ref = Instantiate(Resources.Load("Prefabs/UI/PopupSkinOffer") as GameObject);
            instance = popup_ref.GetComponent<PopupSkinOffer>();
        }
        return instance;
    }

    /// <summary>
    /// Returns true and sets m_SkinOffer when an offer should show now; when the game-over count
    /// rules it out, m_SkinOffer is left as it was.
    /// </summary>
    public bool CheckSkinToOffer()
    {
        // Check count game over
        int interval = ApplicationConfig.getInstance().CF_GAMEOVER_SHOW_SKIN_OFFER;
        int count = GameConfig.GetCountGameOver(ApplicationConfig.getInstance().m_GameMode);
        // Passes only on counts one past a multiple of the interval, and never on the first: with
        // an interval of 5, counts 6, 11 and 16 pass while 1 and 5 fail.
        if (count % interval != 1 || count <= interval)
            return false;

        // Check skin to offer			
        m_SkinOffer = null;
        // On half of the calls it first looks for a locked skin the player can already afford. If
        // there is none, or on the other half of the calls, it falls through to any locked skin.
        if (UnityEngine.Random.Range(0, 2) % 2 == 0)
        {
            // List skin can unlock UNDER current coin
            int userCoin = GameConfig.GetCoin();
            List < BallSkin > affordableSkins = new List<BallSkin>();
            foreach (var skin in BallSkinManager.getInstance().m_ListSkin)
            {
                // A price equal to the balance counts as affordable, e.g. a balance of 200 coins
                // can buy a 200-coin skin.
                if (skin.m_PriceCoin <= userCoin && !BallSkinManager.IsUnlockSkin(skin.m_SkinName))
                {
                    affordableSkins.Add(skin);
                }
            }
            if (affordableSkins.Count > 0)
            {
                int affordableIndex = UnityEngine.Random.Range(0, affordableSkins.Count);
                m_SkinOffer = affordableSkins[affordableIndex];
                return true;
            }
        }

        // List all locked skins
        List < BallSkin > lockedSkins = new List<BallSkin>();
        foreach (var skin in BallSkinManager.getInstance().m_ListSkin)
        {
            if (!BallSkinManager.IsUnlockSkin(skin.m_SkinName))
            {
                lockedSkins.Add(skin);
            }
        }
        if (lockedSkins.Count > 0)
        {
            int lockedIndex = UnityEngine.Random.Range(0, lockedSkins.Count);
            m_SkinOffer = lockedSkins[lockedIndex];
            return true;
        }
        // Every skin is already unlocked, so there is nothing to offer.
        return false;
    }

    public void Show(Action redirect)
    {
        // With no chosen skin nothing is shown and the previous redirect is kept.
        if (!m_SkinOffer)
        {
            return;
        }
		MyTracker.getInstance().TrackEvent("Skin_Offer_Show", m_SkinOffer.m_SkinName, 1);
        m_LayoutBG.gameObject.SetActive(true);
        m_PopupBG.gameObject.SetActive(true);
        m_OnRedirect = redirect;

        m_ImgSkin.sprite = BallSkinManager.GetSkinSprite(m_SkinOffer.m_SkinName);
        m_LbPriceCoin.text = string.Empty + m_SkinOffer.m_PriceCoin;
        // The offer always opens with the coin unlock and the ad trial visible and the free trial
        // hidden.
        m_BtnUnlockCoin.gameObject.SetActive(true);
        m_BtnTryAds.gameObject.SetActive(true);
        m_BtnTryFree.gameObject.SetActive(false);
    }

    public void Hide()
    {
        m_LayoutBG.gameObject.SetActive(false);
        m_PopupBG.gameObject.SetActive(false);
        MyFacebookUtil.getInstance().OnLoginSuccess -= m_OnLoginFB;
    }

    public void OnClickClose()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
		MyTracker.getInstance().TrackEvent("Skin_Offer_Close", m_SkinOffer.m_SkinName, 1);
        this.Hide();
        if (this.m_OnRedirect != null)
        {
            this.m_OnRedirect.Invoke();
        }
    }

    public void OnClickMore()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
		MyTracker.getInstance().TrackEvent("Skin_Offer_More", m_SkinOffer.m_SkinName, 1);
        this.Hide();
        // m_OnRedirect is not called here; loading the skin scene replaces the caller's flow.
        SceneManager.LoadScene(SceneConfig.SCENE_SKIN);
    }

    public void OnClickTryFree()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
		MyTracker.getInstance().TrackEvent("Skin_Offer_Try_Free", m_SkinOffer.m_SkinName, 1);
        Hide();
        // Records one free trial for this skin before marking it as the skin being tried.
        BallSkinManager.CountTryFree(m_SkinOffer.m_SkinName);
        BallSkinManager.SetSkinTrying(m_SkinOffer.m_SkinName);
        if (m_OnRedirect != null)
        {
            m_OnRedirect.Invoke();
        }
    }

    public void OnClickTryByAds()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
		MyTracker.getInstance().TrackEvent("Skin_Offer_Try_By_Ads", m_SkinOffer.m_SkinName, 1);
        // The Waiting loading popup stays up until OnWatchVideoSuccess or OnWatchVideoFail hides
        // it.
        if (MyAdsManager.getInstance().CanShowRewardVideo())
        {
            MyPopup.getInstance().ShowPopupLoading("Waiting", false, 2.0f);
            MyAdsManager.getInstance().ShowRewardVideo(delegate (bool rewarded)
            {
                if (rewarded)
                {
                    OnWatchVideoSuccess();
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
		MyTracker.getInstance().TrackEvent("Skin_Offer_Unlock_By_Coin", m_SkinOffer.m_SkinName, 1);

        int priceSkin = m_SkinOffer.m_PriceCoin;
        // The local balance is checked first, so a balance below the price never reaches the
        // server.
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
                MyPopup.getInstance().ShowPopupMsg("UNLOCK SKIN", "You need log in Facebook to unlock this skin !", "LATER", () =>
                {
					MyTracker.getInstance().TrackEvent("Skin_Offer_Login_Cancel", m_SkinOffer.m_SkinName, 1);
                    MyPopup.getInstance().HidePopup();
                }, "LOGIN", () =>
                {
					MyTracker.getInstance().TrackEvent("Skin_Offer_Login", m_SkinOffer.m_SkinName, 1);
                    // This handler is subscribed before DoLoginFB, so it is in place when login
                    // completes. It never buys the skin. If the account already owns the skin it
                    // makes it current, and otherwise it only closes the loading popup and leaves
                    // the offer open. It is subscribed once and removed when the offer hides.
                    MyFacebookUtil.getInstance().OnLoginSuccess -= m_OnLoginFB;
                    m_OnLoginFB = delegate (FBUserInfo user)
                    {
                        MyPopup.getInstance().ShowPopupLoading("Waiting...", false, 2.0f);
                        if (BallSkinManager.IsUnlockSkin(m_SkinOffer.m_SkinName))
                        {
                            Hide();
                            BallSkinManager.SetCurrentSkin(m_SkinOffer.m_SkinName);
                            // No callback is passed, so nothing here waits on the server reply.
                            APIConfig.getInstance().RequestSetUserSkin(null);
                            MyPopup.getInstance().ShowPopupMsg("UNLOCK SKIN", "You have already unlocked this skin before. Play now !", () =>
                            {
                                if (m_OnRedirect != null)
                                {
                                    m_OnRedirect.Invoke();
                                }
                            });

                        }
                        else
                        {
                            MyPopup.getInstance().HidePopup();
                        }
                    };
                    MyFacebookUtil.getInstance().OnLoginSuccess += m_OnLoginFB;
                    MyPopup.getInstance().ShowPopupLoading("Waiting...", false, 2.0f);
                    MyFacebookUtil.getInstance().DoLoginFB();
                });
            }
            else
            {
                MyPopup.getInstance().ShowPopupLoading("Unlock skin...", false, 2.0f);
                // Computed from the current balance before the request, e.g. 500 coins and a
                // 200-coin skin send 300. The new balance is saved locally only after the server
                // accepts it, so a failed request leaves the balance unchanged.
                int newCoin = GameConfig.GetCoin() - priceSkin;
                APIConfig.getInstance().RequestSetUserCoin(newCoin, delegate (RequestResult obj)
                {
                    MyPopup.getInstance().HidePopup();
                    if (obj.request_state)
                    {
                        GameConfig.SaveCoin(newCoin);
                        UIUserInfoController.UpdateCoinAllInstance();
                        this.Hide();
                        // Marks the skin as owned, makes it current and sends the new skin choice,
                        // then hands control back to the caller.
                        BallSkinManager.UnlockSkin(m_SkinOffer.m_SkinName, true);
                        BallSkinManager.SetCurrentSkin(m_SkinOffer.m_SkinName);
                        APIConfig.getInstance().RequestSetUserSkin(null);
                        if (m_OnRedirect != null)
                        {
                            m_OnRedirect.Invoke();
                        }
                    }
                    else
                    {
                        // On failure the offer popup stays open and the coins are not changed.
                        MyPopup.getInstance().ShowPopupMsg("Unlock skin", "Can not unlock this skin.Please check your internet connection !", () =>
                        {
                        });
                    }
                });
            }
        }
    }

    /// <summary>
    /// Unlike the free trial, the ad trial does not call CountTryFree.
    /// </summary>
    public void OnWatchVideoSuccess()
    {
		MyTracker.getInstance().TrackEvent("Skin_Offer_Try_By_Ads_Success", m_SkinOffer.m_SkinName, 1);
        MyPopup.getInstance().HidePopup();
        Hide();
        BallSkinManager.SetSkinTrying(m_SkinOffer.m_SkinName);
        if (m_OnRedirect != null)
        {
            m_OnRedirect.Invoke();
        }
    }

    /// <summary>
    /// Only the loading popup closes; the offer stays open.
    /// </summary>
    public void OnWatchVideoFail()
    {
        MyPopup.getInstance().HidePopup();
    }
}
