/*
 * Drives the in-game HUD and the end-of-run flow: score and timer display, the one-time revive
 * offer, the game-over tally with coin reward and video-ad multiplier, and a live challenger panel
 * that swaps in the next higher-ranked player as each is beaten. The game calls UpdateScore,
 * UpdateTimer, ShowPerfectCount and CountCombo during play, then CheckToShowGameOver when the run
 * ends. That call either opens the revive screen or goes straight to ShowGameOver, which grants
 * the reward and starts the counting coroutines. The counting coroutines schedule the button
 * layouts, which lead to restart, home or the ad bonus. Score, combo counts, reward and the
 * defeated-player list are shared fields that these steps read in turn.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainGameUI : MonoBehaviour
{
    [Header("Touch trigger")]
    public GameObject m_TouchTrigger;

    [Header("UI Main Game")]
    public GameObject m_UIMainGame;
    public Color m_SliderColorStart;
    public Color m_SliderColorEnd;
    public Text m_LbScore;
    public Text m_LbGuide;
    public ScoreBonus m_LbScoreBonus;
    public Text m_LbPerfectCount;
    public Slider m_SliderTimer;
    public Image m_SliderProgress;
    public Animator m_AnimGuide;

    [Header("UI Game Over")]
    public GameObject m_UIGameOver;
    public GameObject m_UISecondChance;
    public Text m_LbScoreGameOverBest;
    public Text m_LbScoreGameOver;
    public Text m_LbGameOverGuide;
    public RemoteImage m_Top1Ava;
    /// <summary>
    /// Set when this run's score is posted as a record, either directly at game over or after a
    /// Facebook login.
    /// </summary>
    bool m_IsNewRecord = false;
    public Animator m_AnimGameOver;
    public bool m_IsShowLogin = false;

    [Header("More life")]
    public Image m_ImgSaveLifeBg;
    public Image m_ImgSaveLife;
    public Button m_BtnSaveByAd;
    public Button m_BtnSaveByCoin;
    public Button m_BtnSaveCancel;
    public Text m_LbSaveByCoinPrice;

    /// <summary>
    /// Revives used in this scene; ResetInfo does not clear it, so CanSaveLife allows one revive
    /// until the scene is reloaded.
    /// </summary>
    private int m_CountSaveLife = 0;

    private int m_Score = 0;
    /// <summary>
    /// Best score read at scene start, kept so the game-over screen can show the previous best and
    /// detect a new record while counting up.
    /// </summary>
    private int m_OldBestScore = 0;
    /// <summary>
    /// Displayed score during the game-over count-up animation; climbs from 0 to m_Score.
    /// </summary>
    private float m_ScoreCountEffect = 0;

    /// <summary>
    /// True once the player picks a revive option; it tells video-ad callbacks to revive rather
    /// than multiply the reward, and it makes the revive countdown coroutine exit.
    /// </summary>
    bool m_WaitForSaveLife = false;

    public GameObject m_LayoutBtns;
    public GameObject m_LayoutCountText;

    public Text m_LbGameOver_Perfect;
    public Text m_LbGameOver_TotalCombo;
    public Text m_LbGameOver_BestCombo;
    public Text m_LbGameOver_Reward;

    /// <summary>
    /// Fractional counters animated toward the integer totals below; floats let small totals
    /// advance by less than one per frame.
    /// </summary>
    float m_CountPerfect = 0;
    float m_CountTotalCombo = 0;
    float m_CountBestCombo = 0;
    float m_CountReward = 0;

    int m_Perfect = 0;
    int m_TotalCombo = 0;
    int m_BestCombo = 0;
    int m_Reward = 0;

    /// <summary>
    /// Coin balance captured before the reward is added, so the coin display can show this base
    /// plus the amount counted so far.
    /// </summary>
    int m_CurrentCoin = 0;
    /// <summary>
    /// Set after a successful ad bonus, so later button layouts no longer offer the multiplier.
    /// </summary>
    bool m_ReceiveX2Reward = false;
    public UIUserInfoController m_UIUserInfo;

    [Header("Video Ads reward")]
    public Button m_BtnAdsX2;
    public Button m_BtnBack;
    public Button m_BtnRetry;
    public Button m_BtnCancelX4;
    public Image m_PrgAdsX2;
    /// <summary>
    /// Reward multiplier offered by the ad button: 4 during the timed offer, 2 after it lapses.
    /// </summary>
    private int m_RewardX = 4;
    /// <summary>
    /// Extra coins the ad grants, computed as (m_RewardX - 1) times the base reward when the ad
    /// button is clicked.
    /// </summary>
    private int m_RewardMore = 0;
    public Text m_LbRewardX;

    [Header("Thách Đấu")]
    public GameObject m_UICompetitor;
    public GameObject m_PrefCompetitor;
    public Text m_LbVS;
    public CompetitorController m_You;
    public CompetitorController m_CurrentCompetitor;

    /// <summary>
    /// Facebook IDs of challengers passed this run; sent along with posted scores.
    /// </summary>
    List<string> m_ListDefeatedCompetitor = null;

    public Action<int> OnContinueGame;
    public Action m_OnTouchScreen;

    // Start is called before the first frame update
    void Start()
    {
        // These subscriptions are removed in OnDestroy so the singletons do not call back into a
        // destroyed UI after a scene change.
        MyFacebookUtil.getInstance().OnLoginSuccess += OnLoginFBSuccess;
        MyFacebookUtil.getInstance().OnLoginFail += OnLoginFBFail;
        RankManager.getInstance().m_OnLoadCompetitorSuccess += OnLoadCompetitorSuccess;

        LoadSkin();

        ResetUI();
        ResetInfo();

        // The challenger panel stays hidden until ShowCompetitor, then LoadCompetitor after a
        // further 0.5 s, fills it.
        m_UICompetitor.gameObject.SetActive(false);
        Invoke("ShowCompetitor", 0.1f);
    }

    private void OnDestroy()
    {
        MyFacebookUtil.getInstance().OnLoginSuccess -= OnLoginFBSuccess;
        MyFacebookUtil.getInstance().OnLoginFail -= OnLoginFBFail;
        MyPopup.getInstance().m_OnClickBtnLeft -= OnClickLoginFBLater;
        MyPopup.getInstance().m_OnClickBtnRight -= OnClickLoginFB;
        RankManager.getInstance().m_OnLoadCompetitorSuccess -= OnLoadCompetitorSuccess;
    }

    private void ResetInfo()
    {
        m_Score = 0;
        m_Perfect = 0;
        m_CountPerfect = 0;
        m_CountTotalCombo = 0;
        m_TotalCombo = 0;
        m_BestCombo = 0;
        m_CountBestCombo = 0;
        m_Reward = 0;
        m_CountReward = 0;
        m_ListDefeatedCompetitor = new List<string>();
        // Captured before play so later best-score saves during the run do not change the value
        // shown as the previous best.
        m_OldBestScore = GameConfig.GetBestScoreCurrentMode();
    }

    private void OnLoginFBSuccess(FBUserInfo fbUserInfo)
    {
        MyPopup.getInstance().ShowPopupLoading("Thanks for your logging !", true, 2);

        // After login, store this run's score if it beats the saved best, then post whichever
        // value is now the best.
        var bestScore = GameConfig.GetBestScoreCurrentMode();
        if (GameConfig.SaveBestScoreCurrentMode(m_Score))
        {
            bestScore = m_Score;
            m_IsNewRecord = true;
        }
        m_UIUserInfo.UpdateAvatar();

        RankManager.getInstance().PostScore(ApplicationConfig.getInstance().m_GameMode, bestScore, m_ListDefeatedCompetitor);
    }

    private void OnLoginFBFail(string error)
    {
        MyPopup.getInstance().ShowPopupLoading("Login fail", true, 2);
    }

    public void OnTouchScreenDown()
    {
        // Once the game-over guide label is visible, any tap restarts the game after 0.1 s instead
        // of being forwarded to gameplay.
        if (m_UIGameOver.activeSelf && m_LbGameOverGuide.gameObject.activeSelf)
        {
            Invoke("DoRestartGame", 0.1f);
            return;
        }

        if (m_OnTouchScreen != null)
        {
            m_OnTouchScreen();
        }
    }

    /// <summary>
    /// Tints the timer bar with the current ball skin's colour but keeps the alpha configured in
    /// the inspector.
    /// </summary>
    private void LoadSkin()
    {
        var skinCurrent = BallSkinManager.GetCurrentSkinBall();
        if (skinCurrent != null)
        {
            var  ballSkin = skinCurrent.GetComponentInChildren<BallSkin>();
            if (ballSkin != null)
            {
                var alpha = m_SliderColorStart.a;
                m_SliderColorStart = ballSkin.m_Color;
                m_SliderColorStart.a = alpha;
            }
        }
    }

    public void ShowGuide(string guide, float timeShow, bool anim = true)
    {
        m_LbGuide.gameObject.SetActive(true);
        m_LbGuide.text = guide;
        if (anim)
        {
            m_AnimGuide.Play("Guide_Show");
        }

        // A timeShow of zero or less leaves the guide up until HideGuide is called.
        if (timeShow > 0)
        {
            Invoke("DoHideGuide", timeShow);
        }
    }

    public void DoHideGuide()
    {
        HideGuide(true);
    }

    /// <summary>
    /// The animated path only plays the hide animation and leaves the object active; the
    /// non-animated path deactivates the label at once.
    /// </summary>
    public void HideGuide(bool anim = true)
    {
        if (anim)
        {
            m_AnimGuide.Play("Guide_Hide");
        }
        else
        {
            m_LbGuide.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The same ad call serves both the revive and the reward multiplier; m_WaitForSaveLife decides
    /// which handler the result leads to.
    /// </summary>
    public void ShowRewardVideo()
    {
        if (MyAdsManager.getInstance().CanShowRewardVideo())
        {
            MyPopup.getInstance().ShowPopupLoading("Waiting", false, 2);
            MyAdsManager.getInstance().ShowRewardVideo((rewarded) =>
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

    public void OnWatchVideoSuccess()
    {
        // A reward reported while the gameplay UI is showing is ignored.
        if (m_UIMainGame.gameObject.activeSelf)
        {
            return;
        }
        MyPopup.getInstance().HidePopup();
        if (m_WaitForSaveLife)
        {
            MyTracker.getInstance().TrackEvent("InGame_SaveMe", "SaveMe_Success_Video", 1);
            OnSaveLifeSuccess();
        }
        else
        {
            MyTracker.getInstance().TrackEvent("InGame_VideoAds", "X2_Reward_Success", 1);
            m_ReceiveX2Reward = true;

            // Stops the timed X4 countdown so it cannot switch the buttons to the X2 layout while
            // the bonus is being counted.
            StopCoroutine("StartCountTimeWaitVideoAds");
            StartCoroutine(StartCountRewardEffect());
        }
    }

    public void OnWatchVideoFail()
    {
        MyPopup.getInstance().HidePopup();
        if (m_WaitForSaveLife)
        {
            MyTracker.getInstance().TrackEvent("InGame_VideoAds", "SaveMe_Fail_Video", 1);
            OnSaveLifeFail();
        }
        else
        {
            MyTracker.getInstance().TrackEvent("InGame_VideoAds", "X2_Reward_Fail", 1);
        }
    }

    /// <summary>
    /// A revive is offered only once, only after at least 10 points, and only if either a rewarded
    /// video is ready or the player can pay the coin price.
    /// </summary>
    private bool CanSaveLife()
    {
        return m_CountSaveLife < 1 
            && m_Score >= 10 
            && (MyAdsManager.getInstance().CanShowRewardVideo() || GameConfig.GetCoin() >= GameConfig.PRICE_FOR_SAVE_LIFE);
    }

    public void UpdateTimer(float time, float maxTime)
    {
        // Converts the remaining time to a 0 to 100 slider value. With time 3 and maxTime 10 the
        // value is 30, which shows the start colour. With time 1.5 the value is 15, below 20,
        // which shows the end colour. The bar is hidden while full, at exactly 100.
        m_SliderTimer.value = time / maxTime * 100;
        m_SliderProgress.color = (m_SliderTimer.value >= 20) ? m_SliderColorStart : m_SliderColorEnd;
        m_SliderTimer.gameObject.SetActive(m_SliderTimer.value < 100);
    }

    public void ResetUI()
    {
        m_SliderTimer.gameObject.SetActive(false);
        m_LbScore.gameObject.SetActive(false);
        m_ImgSaveLifeBg.sprite = BallSkinManager.GetCurrentSkinSprite();
        m_ImgSaveLife.sprite = BallSkinManager.GetCurrentSkinSprite();
        m_UISecondChance.SetActive(false);
        m_UIGameOver.SetActive(false);
        m_UIMainGame.SetActive(true);
        
        // A count of 0 only clears the label and does not add to the perfect total.
        ShowPerfectCount(0);
        // The top-player avatar starts at zero scale and is tweened to full size when the
        // game-over buttons appear.
        m_Top1Ava.transform.localScale = new Vector3(0, 0, 1);
    }

    public void UpdateScore(int score, int scoreBonus)
    {
        // Calls with no bonus are ignored, so neither the labels nor the challenger state change.
        if (scoreBonus == 0)
        {
            return;
        }
        m_Score = score;
        m_LbScore.text = "" + score;
        m_LbScoreGameOver.text = "" + score;
        m_LbScore.gameObject.SetActive(score > 0);

        m_LbScoreBonus.ShowScoreBonus(scoreBonus);

        // Bigger bonuses pop the score label larger, capped at 3. A bonus of 2 gives 1.5 + 0.2 =
        // 1.7, and a bonus of 20 gives 3.5, clamped to 3. ScaleScoreDown restores scale 1 after
        // the 0.1 s tween.
        if (scoreBonus >= 2)
        {
            var scaleScore = 1.5f + scoreBonus * 0.1f;
            scaleScore = scaleScore > 3 ? 3f : scaleScore;
            iTween.ScaleTo(m_LbScore.gameObject, new Vector3(1, 1, 1) * scaleScore, 0.1f);
            Invoke("ScaleScoreDown", 0.1f);
        }

        UpdateCompetitorScore(score);
    }

    private void ScaleScoreDown()
    {
        iTween.ScaleTo(m_LbScore.gameObject, new Vector3(1, 1, 1), 0.1f);
    }

    /// <summary>
    /// Each non-zero call counts as one perfect for the reward and raises the best combo if this
    /// streak is the longest so far.
    /// </summary>
    public void ShowPerfectCount(int perfectCount)
    {
        if (perfectCount == 0)
        {
            m_LbPerfectCount.text = "";
        }
        else
        {
            m_LbPerfectCount.text = "Perfect x" + perfectCount;
            m_Perfect++;
            if (perfectCount > m_BestCombo)
            {
                m_BestCombo = perfectCount;
            }
        }
    }

    public void CountCombo()
    {
        m_TotalCombo++;
    }

    public void DoRestartGame()
    {
        // The game-over count is recorded before either branch, so it is counted even when the
        // skin offer delays the scene load.
        GameConfig.CountGameOver(ApplicationConfig.getInstance().m_GameMode);
        if (PopupSkinOffer.getInstance().CheckSkinToOffer())
        {
            // When a skin offer is shown, the next scene loads from its close callback and no
            // interstitial is requested.
            PopupSkinOffer.getInstance().Show(() => {
                if (ApplicationConfig.getInstance().m_GameMode == GameConfig.MODE_CLASSIC)
                {
                    SceneManager.LoadScene(SceneConfig.SCENE_MAIN_GAME);
                }
                else
                {
                    SceneManager.LoadScene(SceneConfig.SCENE_CHALLENGE);
                }
            });
        }
        else
        {
            if (ApplicationConfig.getInstance().m_GameMode == GameConfig.MODE_CLASSIC)
            {
                SceneManager.LoadScene(SceneConfig.SCENE_MAIN_GAME);
            }
            else
            {
                SceneManager.LoadScene(SceneConfig.SCENE_CHALLENGE);
            }
            // LoadScene finishes its switch later, so this interstitial request still runs from
            // the current scene.
            MyAdsManager.getInstance().ShowInterstitialGameOver();
        }
    }

    public void DoGoHome()
    {
        SceneManager.LoadScene(SceneConfig.SCENE_HOME);
    }

    public void CheckToShowGameOver()
    {
        // Only acts while gameplay is showing, so a second call after the revive or game-over
        // screen is already open does nothing.
        if (!m_UIMainGame.activeSelf)
        {
            return;
        }

        HideGuide();

        if (CanSaveLife())
        {
            ShowSaveLife();
        }
        else
        {
            ShowGameOver();
        }

        // Asks the ad manager to reload a rewarded video, whether the revive screen or the
        // game-over screen was opened.
        MyAdsManager.getInstance().CheckReloadRewardVideo();
    }

    private void ShowSaveLife()
    {
        m_UIMainGame.SetActive(false);
        m_UIGameOver.SetActive(false);
        m_UISecondChance.SetActive(true);

        // Cleared so the revive countdown started below runs until it times out or the player
        // chooses.
        m_WaitForSaveLife = false;
        m_BtnSaveByAd.gameObject.SetActive(true);
        m_BtnSaveByCoin.gameObject.SetActive(false);
        m_BtnSaveCancel.gameObject.SetActive(false);

        // The coin and cancel buttons appear after 1.3 s and 1.5 s, leaving the video option alone
        // on screen at first.
        Invoke("ShowBtnSaveByCoin", 1.3f);
        Invoke("ShowBtnSaveCancel", 1.5f);

        StartCountSafeLife();

        m_LbSaveByCoinPrice.text = "" + GameConfig.PRICE_FOR_SAVE_LIFE;
    }

    private void ShowBtnSaveByCoin()
    {
        m_BtnSaveByCoin.gameObject.SetActive(true);
    }

    private void ShowBtnSaveCancel()
    {
        m_BtnSaveCancel.gameObject.SetActive(true);
    }

    private void ShowGameOver()
    {
        // Guards against entering twice, for example from both the revive timeout and the cancel
        // button.
        if (m_UIGameOver.gameObject.activeSelf)
        {
            return;
        }

        // A combo still running at the end of the run is counted as one more combo.
        if (m_BestCombo > 0)
        {
            CountCombo();
        }

        // CalcReward adds the coins to the saved balance here, before any animation; the count-up
        // that follows is display only.
        CalcReward();
        BallSkinManager.SetSkinTrying("");
        GameConfig.SaveScoreAverage(ApplicationConfig.getInstance().m_GameMode, m_Score);
        m_UIMainGame.SetActive(false);
        m_UISecondChance.SetActive(false);
        m_UIGameOver.SetActive(true);
        m_BtnCancelX4.gameObject.SetActive(false);
        m_AnimGameOver.Play("GameOver_Show");
        m_LbGameOverGuide.gameObject.SetActive(false);
        m_LayoutBtns.gameObject.SetActive(false);
        m_LbScoreGameOverBest.text = "BEST " + m_OldBestScore;
        m_LbGameOver_Reward.gameObject.SetActive(m_Reward > 0);
        // The second test also catches a record that was already saved mid-run by the challenger
        // logic. In that case m_Score exceeds the best read at start even if this save reports no
        // change.
        if (GameConfig.SaveBestScore(m_Score, ApplicationConfig.getInstance().m_GameMode) || m_Score > m_OldBestScore)
        {
            // Random.Range(1, 3) returns 1 or 2, so a guest who beats an earlier non-zero best at
            // or above the login threshold is asked to log in about half the time. The score is
            // then posted from OnLoginFBSuccess.
            if (MyFacebookUtil.GetFBUserInfo().m_FBID.Equals(string.Empty)
                && m_OldBestScore > 0
                && m_Score >= ApplicationConfig.getInstance().ScoreShowLogin()
                && UnityEngine.Random.Range(1, 3) % 2 == 1)
            {
                ShowPopupLoginFB();
            }
            else
            {
                m_IsNewRecord = true;
                RankManager.getInstance().PostScore(ApplicationConfig.getInstance().m_GameMode, m_Score, m_ListDefeatedCompetitor);
            }
        }

        StartCoroutine(StartCountScoreEffect());
        ObjRank objRank = null;
        // The top entry of the current mode's rank list provides the avatar shown on the game-over
        // screen.
        if (ApplicationConfig.getInstance().m_GameMode == GameConfig.MODE_CLASSIC && RankManager.getInstance().m_ListRankClassic.Count > 0)
        {
            objRank = RankManager.getInstance().m_ListRankClassic[0];
        }
        if (ApplicationConfig.getInstance().m_GameMode == GameConfig.MODE_HANGING && RankManager.getInstance().m_ListRankHanging.Count > 0)
        {
            objRank = RankManager.getInstance().m_ListRankHanging[0];
        }

        if (objRank == null)
        {
            m_Top1Ava.gameObject.SetActive(false);
        }
        else
        {
            m_Top1Ava.gameObject.SetActive(true);
            m_Top1Ava.transform.localScale = new Vector3(0, 0, 1);
            // When a logged-in player matches or beats the top score, the entry's user info is
            // replaced with the player's own, so their avatar is displayed.
            if (m_Score >= objRank.m_Score && MyFacebookUtil.IsLoginFB())
            {
                objRank.m_UserInfo = MyFacebookUtil.GetFBUserInfo();
            }
            m_Top1Ava.LoadImageFromURL(objRank.m_UserInfo.getAvatarURL());
        }
    }

    public void CheckToShowPopupRate()
    {
        // The rate popup is considered only when no login popup was shown this run and the score
        // reaches both the rate threshold and the current saved best.
        if (GameConfig.CanShowPopupRate()
            && !m_IsShowLogin
            && m_Score >= ApplicationConfig.getInstance().ScoreShowRate()
            && m_Score >= GameConfig.GetBestScoreCurrentMode())
        {
            GameConfig.CountCheckShowPopupRate();
            if (GameConfig.GetCountCheckShowPopupRate() % 2 == 0)
            {// 50%
                return;
            }

            GameConfig.CountShowPopupRate();
            PopupRate.NewInstance();
        }
    }

    /// <summary>
    /// With score 57, 3 perfects, 4 combos and a best combo of 2, the reward is (5 + 3 + 4 + 2) *
    /// 10 = 140. Integer division drops the 7 leftover points.
    /// </summary>
    public void CalcReward()
    {
        m_Reward = ((m_Score / 10) + m_Perfect + m_TotalCombo + m_BestCombo) * 10;
        // Reads the balance before ReceiveCoin, so the coin display can animate from the old
        // balance up to the new one.
        m_CurrentCoin = GameConfig.GetCoin();
        m_UIUserInfo.UpdateCoin(m_CurrentCoin, false);
        GameConfig.ReceiveCoin(m_Reward);
    }

    public void OnClickLoginFBLater()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_LoginFB_BestScore", "Later", 1);
        MyPopup.getInstance().HidePopup();
    }

    public void OnClickLoginFB()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_LoginFB_BestScore", "Login", 1);
        MyPopup.getInstance().ShowPopupLoading("Waiting", false, 2f);
        MyFacebookUtil.getInstance().DoLoginFB();
    }

    public void ShowPopupLoginFB()
    {
        // Marks the run so CheckToShowPopupRate does not stack the rate popup on top of the login
        // prompt.
        m_IsShowLogin = true;
        MyPopup.getInstance().ShowPopupMsg("NEW RECORD", "Login your Facebook and challenge other players with your record ?", "Later", OnClickLoginFBLater, "OK", OnClickLoginFB);
    }

    public IEnumerator StartCountScoreEffect()
    {
        UpdateLabelCount();

        // Each counter steps by its total spread over about 1.5 s at the current frame time, with
        // minimum steps so small totals still finish. With a score of 150 and a 0.016 s frame the
        // step is 1.6, while a score of 30 would give 0.32 and is raised to 1. A reward of 500
        // gives about 5.3 and is raised to 15 coins per frame.
        var timeCount = 1.5f;
        var stepTime = Time.deltaTime;
        var stepCountScore = m_Score / timeCount * stepTime;
        var minStep = 0.2f;
        if (stepCountScore < 1)
        {
            stepCountScore = 1f;
        }
        var stepCountPerfect = m_Perfect / timeCount * stepTime;
        if (stepCountPerfect < minStep)
        {
            stepCountPerfect = minStep;
        }
        var stepCountTotalCombo = m_TotalCombo / timeCount * stepTime;
        if (stepCountTotalCombo < minStep)
        {
            stepCountTotalCombo = minStep;
        }
        var stepCountCombo = m_BestCombo / timeCount * stepTime;
        if (stepCountCombo < minStep)
        {
            stepCountCombo = minStep;
        }

        var stepCountReward = m_Reward / timeCount * stepTime;
        if (stepCountReward < 15f)
        {
            stepCountReward = 15;
        }

        bool finishCountScore = false;
        bool finishCountPerfect = false;
        bool finishCountTotalCombo = false;
        bool finishCountCombo = false;
        bool finishCountReward = false;

        // The loop runs until every counter has reached its target; each counter is clamped to its
        // total when it overshoots.
        while (!finishCountScore
            || !finishCountPerfect
            || !finishCountTotalCombo
            || !finishCountCombo
            || !finishCountReward)
        {
            float deltaTime = Time.deltaTime;
            yield return new WaitForSeconds(deltaTime);

            m_ScoreCountEffect += stepCountScore;
            if (m_ScoreCountEffect > m_Score)
            {
                m_ScoreCountEffect = m_Score;
                finishCountScore = true;
            }

            m_CountPerfect += stepCountPerfect;
            if (m_CountPerfect > m_Perfect)
            {
                m_CountPerfect = m_Perfect;
                finishCountPerfect = true;
            }

            m_CountTotalCombo += stepCountTotalCombo;
            if (m_CountTotalCombo > m_TotalCombo)
            {
                m_CountTotalCombo = m_TotalCombo;
                finishCountTotalCombo = true;
            }

            m_CountBestCombo += stepCountCombo;
            if (m_CountBestCombo > m_BestCombo)
            {
                m_CountBestCombo = m_BestCombo;
                finishCountCombo = true;
            }

            m_CountReward += stepCountReward;
            if (m_CountReward > m_Reward)
            {
                m_CountReward = m_Reward;
                finishCountReward = true;
            }

            UpdateLabelCount();

            // The best label switches to NEW RECORD as soon as the counted score reaches the
            // previous best; a previous best of 0 switches it on the first step.
            if (m_ScoreCountEffect >= m_OldBestScore && !m_LbScoreGameOverBest.text.Equals("NEW RECORD"))
            {
                m_LbScoreGameOverBest.text = "NEW RECORD";
            }
        }

        float delayShowBtns = 0.5f;
        Invoke("ShowGameOverBtns", delayShowBtns);
    }

    private void UpdateLabelCount()
    {
        m_LbScoreGameOver.text = "" + (int)m_ScoreCountEffect;
        m_LbGameOver_Perfect.text = "" + (int)m_CountPerfect;
        m_LbGameOver_TotalCombo.text = "" + (int)m_CountTotalCombo;
        m_LbGameOver_BestCombo.text = "" + (int)m_CountBestCombo;
        var rewardText = "" + (int)m_CountReward;
        // The coin display and coin sound are refreshed only when the whole-coin text changes, not
        // on every frame.
        if (!m_LbGameOver_Reward.text.Equals(rewardText))
        {
            m_LbGameOver_Reward.text = rewardText;
            m_UIUserInfo.UpdateCoin(m_CurrentCoin + (int)m_CountReward, true);

            if (m_CountReward > 0)
            {
                SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxCoin);
            }
        }
    }

    /// <summary>
    /// Animates only the ad bonus, m_RewardMore, on top of the base reward already granted. The
    /// label shows base plus counted bonus. The bonus coins are actually added only after the loop
    /// ends.
    /// </summary>
    public IEnumerator StartCountRewardEffect()
    {
        HideGameOverBtns();

        // Re-reads the balance, which already includes the base reward from CalcReward, so the
        // display counts upward from there.
        m_CurrentCoin = GameConfig.GetCoin();
        m_CountReward = 0;

        // The step is 1 s worth of bonus per frame, with at least 15 coins per frame. A bonus of
        // 420 at 0.016 s frames gives about 6.7, which is raised to 15.
        var timeCount = 1;
        var stepTime = Time.deltaTime;
        var stepCountReward = m_Reward / timeCount * stepTime;
        if (stepCountReward < 15f)
        {
            stepCountReward = 15;
        }

        bool finishCountReward = false;

        while (!finishCountReward)
        {
            float deltaTime = Time.deltaTime;
            yield return new WaitForSeconds(deltaTime);

            m_CountReward += stepCountReward;
            if (m_CountReward >= m_RewardMore)
            {
                m_CountReward = m_RewardMore;
                finishCountReward = true;
            }

            m_LbGameOver_Reward.text = "" + (int)(m_Reward + m_CountReward);
            m_UIUserInfo.UpdateCoin(m_CurrentCoin + (int)m_CountReward, true);

            if (m_CountReward > 0)
            {
                SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxCoin);
            }
        }

        float delayShowBtns = 0.5f;
        GameConfig.ReceiveCoin(m_RewardMore);
        m_UIUserInfo.UpdateCoin(GameConfig.GetCoin(), true);
        Invoke("ShowGameOverBtnNoReward", delayShowBtns);
    }

    public void ShowGameOverBtns()
    {
        m_LayoutBtns.gameObject.SetActive(true);
        m_BtnCancelX4.gameObject.SetActive(false);
        // Large rewards get the timed X4 offer. Smaller rewards go straight to the X2 layout with
        // the countdown bar emptied. With no reward at all, neither the ad buttons nor the rate
        // popup are offered.
        if (m_Reward > 0)
        {
            if (m_Reward >= ApplicationConfig.getInstance().CoinToShowX4())
            {
                ShowGameOverBtnRewardX2();
                // Started by name so that OnWatchVideoSuccess and ProgressX4Finish can stop it by
                // the same name.
                StartCoroutine("StartCountTimeWaitVideoAds");
            }
            else
            {
                m_PrgAdsX2.fillAmount = 0;
                ShowGameOverBtnAll();
            }

            CheckToShowPopupRate();
        }
        else
        {
            ShowGameOverBtnNoReward();
        }

        iTween.ScaleTo(m_Top1Ava.gameObject, new Vector3(1, 1, 1), 0.3f);
        MyAdsManager.getInstance().CheckReloadInterstitial();
    }

    private void ShowGameOverBtnAll()
    {
        m_BtnCancelX4.gameObject.SetActive(false);
        m_LayoutBtns.gameObject.SetActive(true);
        // Once the timed X4 offer lapses or is declined, the ad bonus drops to X2.
        m_RewardX = 2;
        m_LbRewardX.text = "X" + m_RewardX;
        // After the bonus has been received, or when there is nothing to multiply, only the plain
        // buttons are shown.
        if (m_ReceiveX2Reward || m_Reward <= 0)
        {
            ShowGameOverBtnNoReward();
        }
        else
        {
            m_AnimGameOver.Play("GameOver_ShowBtnAll");
        }
    }

    private void ShowGameOverBtnRewardX2()
    {
        m_BtnCancelX4.gameObject.SetActive(false);
        m_RewardX = 4;
        m_LbRewardX.text = "X" + m_RewardX;
        m_LayoutBtns.gameObject.SetActive(true);
        m_LbGameOver_Reward.gameObject.SetActive(m_Reward > 0);
        m_AnimGameOver.Play("GameOver_ShowBtnReward");
    }

    private void ShowGameOverBtnNoReward()
    {
        m_BtnCancelX4.gameObject.SetActive(false);
        m_LayoutBtns.gameObject.SetActive(true);
        m_AnimGameOver.Play("GameOver_ShowBtnNoReward");
    }

    private void HideGameOverBtns()
    {
        m_LayoutBtns.gameObject.SetActive(false);
    }

    /// <summary>
    /// Gives the X4 offer a countdown: the bar starts full, the decline button is withheld for the
    /// first second, then the fill drains over TIME_FOR_SHOW_ADS_X2_BUTTON seconds. When it
    /// empties, the X2 layout replaces the offer.
    /// </summary>
    public IEnumerator StartCountTimeWaitVideoAds()
    {
        m_PrgAdsX2.fillAmount = 100;
        m_BtnCancelX4.gameObject.SetActive(false);

        yield return new WaitForSeconds(1);

        m_BtnCancelX4.gameObject.SetActive(true);
        while (m_PrgAdsX2.fillAmount > 0)
        {
            float deltaTime = Time.deltaTime;
            yield return new WaitForSeconds(deltaTime);

            // The drain uses each frame's delta, so the countdown's length does not depend on
            // frame rate.
            m_PrgAdsX2.fillAmount -= deltaTime / GameConfig.TIME_FOR_SHOW_ADS_X2_BUTTON;
        }

        ProgressX4Finish();
    }

    private void ProgressX4Finish()
    {
        StopCoroutine("StartCountTimeWaitVideoAds");
        m_PrgAdsX2.fillAmount = 0;
        m_BtnCancelX4.gameObject.SetActive(false);
        ShowGameOverBtnAll();
    }

    /// <summary>
    /// Setting m_WaitForSaveLife makes the revive countdown coroutine exit on its next check and
    /// routes the ad result to the revive handlers.
    /// </summary>
    public void OnClickSaveByAds()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_SaveMe", "Watch Video", 1);

        StopCoroutine("StartCountTimerSaveLife");
        m_WaitForSaveLife = true;
        ShowRewardVideo();
    }

    public void OnClickSaveByCoin()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_SaveMe", "Save By Coin", 1);

        StopCoroutine("StartCountTimerSaveLife");
        m_WaitForSaveLife = true;
        int coin = GameConfig.GetCoin();
        if (coin >= GameConfig.PRICE_FOR_SAVE_LIFE)
        {
            // ReceiveCoin is given a negative amount to deduct the price, and its return value is
            // used as the new balance shown.
            coin = GameConfig.ReceiveCoin( - GameConfig.PRICE_FOR_SAVE_LIFE);
            m_UIUserInfo.UpdateCoin(coin, false);
            OnSaveLifeSuccess();
        }
        else
        {
            // When coins are short, closing the message goes to OnSaveLifeFail, which reopens the
            // revive screen with a fresh countdown.
            MyPopup.getInstance().ShowPopupMsg("REVIVE", "Not enough coin to revive. Play and earn more coin to use this function.", ()=> {
                OnSaveLifeFail();
            });
        }
    }

    public void OnClickSaveCancel()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_SaveMe", "No thanks", 1);

        StopCoroutine("StartCountTimerSaveLife");
        ShowGameOver();
    }

    /// <summary>
    /// Clears the choice flag before starting the coroutine, which would otherwise exit at once.
    /// </summary>
    public void StartCountSafeLife()
    {
        m_ImgSaveLife.fillAmount = 100;
        m_WaitForSaveLife = false;
        StartCoroutine(StartCountTimerSaveLife());
    }

    /// <summary>
    /// Drains the revive ring over TIME_FOR_SAVE_LIFE seconds. It ends early without showing game
    /// over when the player picks an option or the ring is no longer active. On timeout it shows
    /// game over only if the ring is still on screen.
    /// </summary>
    public IEnumerator StartCountTimerSaveLife()
    {
        while (m_ImgSaveLife.fillAmount > 0  && m_ImgSaveLife.gameObject.activeInHierarchy)
        {
            if (m_WaitForSaveLife)
            {
                yield break;
            }
            float deltaTime = Time.deltaTime;
            yield return new WaitForSeconds(deltaTime);

            m_ImgSaveLife.fillAmount -= deltaTime / GameConfig.TIME_FOR_SAVE_LIFE;
        }

        if (m_ImgSaveLife.gameObject.activeInHierarchy)
        {
            ShowGameOver();
        }
    }

    /// <summary>
    /// Restores the gameplay UI and hands the current score back through OnContinueGame so play
    /// resumes from it. The revive count is then raised, so CanSaveLife refuses any further revive.
    /// </summary>
    public void OnSaveLifeSuccess()
    {
        m_WaitForSaveLife = false;
        m_UIGameOver.gameObject.SetActive(false);
        m_UISecondChance.gameObject.SetActive(false);
        m_UIMainGame.gameObject.SetActive(true);
        if (OnContinueGame != null)
        {
            OnContinueGame(m_Score);
        }
        m_CountSaveLife++;
    }

    /// <summary>
    /// A failed ad or coin revive does not use up the revive: the screen and its countdown start
    /// over.
    /// </summary>
    public void OnSaveLifeFail()
    {
        m_WaitForSaveLife = false;
        ShowSaveLife();
    }

    public void OnClickRank()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_GameOver", "ShowRank", 1);
        PopupLeaderBoard.CreateInstance().ShowRankCurrentMode();
    }

    public void OnClickMenu()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_GameOver", "Menu", 1);
        DoGoHome();
    }

    public void OnClickBack()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_GameOver", "Back", 1);
        DoGoHome();
    }

    public void OnClickReplay()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_GameOver", "Replay", 1);
        DoRestartGame();
    }

    public void OnClickShowAdsX2()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_VideoAds", "Click X2 Reward", 1);
        MyPopup.getInstance().ShowPopupLoading("Waiting", false, 2f);
        // With a base reward of 140, the X4 offer sets the extra to 3 * 140 = 420, for 560 in
        // total. The X2 offer sets it to 140.
        m_RewardMore = (m_RewardX - 1) * m_Reward;
        ShowRewardVideo();
    }

    public void OnClickCancelAdsX4()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyTracker.getInstance().TrackEvent("InGame_VideoAds", "Click X2 Reward - No thanks !", 1);
        ProgressX4Finish();
    }

    public void ShowCompetitor()
    {
        m_UICompetitor.gameObject.SetActive(false);
        Invoke("LoadCompetitor", 0.5f);
    }

    private void HideCompetitor()
    {
        m_UICompetitor.gameObject.SetActive(false);
    }

    /// <summary>
    /// The panel stays hidden in the tutorial, but the player's own entry is still filled in with a
    /// score of 0 before the first challenger is looked up.
    /// </summary>
    void LoadCompetitor()
    {
        if (ApplicationConfig.getInstance().m_IsTutorial)
        {
            m_UICompetitor.gameObject.SetActive(false);
        }
        else
        {
            m_UICompetitor.gameObject.SetActive(true);
        }

        var gameMode = ApplicationConfig.getInstance().m_GameMode;
        var mine = RankManager.getInstance().GetMyRank(gameMode);

        m_You.AnimShow();
        m_You.UpdateUserInfo(mine);
        m_You.UpdateScore(0);

        CheckForNextCompetitor(0);
    }

    void NextCompetitor()
    {
        if (ApplicationConfig.getInstance().m_IsTutorial)
        {
            return;
        }

        if (m_CurrentCompetitor != null)
        {
            var gameMode = ApplicationConfig.getInstance().m_GameMode;
            var mine = RankManager.getInstance().GetMyRank(gameMode);
            // The rank score is raised to the current run score first, so the next challenger
            // chosen is one ranked above what the player has reached.
            if (mine.m_Score <= m_Score)
            {
                GameConfig.SaveBestScore(m_Score, gameMode);
                mine.m_Score = m_Score;
            }

            var next = RankManager.getInstance().getNextCompetitor(gameMode, mine.m_Score);
            if (next != null)
            {
                m_CurrentCompetitor.m_IsActive = true;
                m_CurrentCompetitor.UpdateUserInfo(next);
                m_CurrentCompetitor.AnimShow();
                m_LbVS.gameObject.SetActive(true);
            }
            else
            {
                m_CurrentCompetitor.m_IsActive = false;
                m_LbVS.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reached when RankManager finishes a challenger request started by CheckForNextCompetitor.
    /// </summary>
    private void OnLoadCompetitorSuccess(int game_mode)
    {
        NextCompetitor();
    }

    /// <summary>
    /// If a higher player is already known, the challenger is swapped in after the delay. Otherwise
    /// more players are requested from RankManager using the best and average scores, and the swap
    /// happens in OnLoadCompetitorSuccess.
    /// </summary>
    void CheckForNextCompetitor(float delay)
    {
        var gameMode = ApplicationConfig.getInstance().m_GameMode;
        var next = RankManager.getInstance().getNextCompetitor(gameMode, m_Score);
        if (next == null)
        {
            var averageScore = GameConfig.GetScoreAverage(gameMode);
            RankManager.getInstance().RequestCompetitor(GameConfig.GetBestScoreCurrentMode(), averageScore, gameMode);
        }
        else
        {
            Invoke("NextCompetitor", delay);
        }
    }

    private void UpdateCompetitorScore(int score)
    {
        if (ApplicationConfig.getInstance().m_IsTutorial)
        {
            return;
        }

        if (m_You == null)
        {
            return;
        }

        if (m_CurrentCompetitor == null)
        {
            return;
        }

        m_You.UpdateScore(score);

        // A challenger is defeated only by strictly exceeding its score, and only once; the defeat
        // flag keeps later score updates from counting it again.
        if (score > m_CurrentCompetitor.m_RankInfo.m_Score && !m_CurrentCompetitor.m_IsDefeated)
        {
            m_CurrentCompetitor.AnimDefeated();
            if (m_CurrentCompetitor.m_RankInfo != null
                && m_CurrentCompetitor.m_RankInfo.m_UserInfo != null)
            {
                m_ListDefeatedCompetitor.Add(m_CurrentCompetitor.m_RankInfo.m_UserInfo.m_FBID);
            }

            var gameMode = ApplicationConfig.getInstance().m_GameMode;
            // A passed challenger that also lifts the saved best updates the stored best and the
            // cached rank entry right away. Because of this, ShowGameOver also compares against
            // m_OldBestScore.
            if (score > GameConfig.GetBestScore(gameMode))
            {
                GameConfig.SaveBestScore(score, gameMode);

                if (gameMode == GameConfig.MODE_CLASSIC)
                {
                    RankManager.getInstance().m_MyRankClassic.m_Score = score;
                }
                else
                {
                    RankManager.getInstance().m_MyRankHanging.m_Score = score;
                }
            }

            // The next challenger appears 3 s later, giving the defeat animation time to play.
            CheckForNextCompetitor(3f);
        }
    }
}
