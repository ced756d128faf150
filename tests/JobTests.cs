// One short test a job of the game, driven as the host runs it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game;

public class JobTests
{
    [Fact]
    public void Start_FirstSessionGoesToTutorial_LaterOnesHome()
    {
        using (var g = new Game(sessions: 0))
        {
            Assert.Equal("SceneTutorial", g.Scene);
            g.Start();
            Assert.Equal("SceneHome", g.Scene);
        }
    }

    [Fact]
    public void Tutorial_PausesEachBall_PraisesDunks_EndsAfterThree()
    {
        using (var g = new Game(sessions: 0))
        {
            g.Do("wait 1");
            Assert.Contains("LbGuide \"TAP TO DUNK\"", g.Screen);
            g.Do("tap", "wait 0.2", "dunk 8", "wait 0.5");
            Assert.Contains("LbGuide \"NICE\"", g.Screen);
            g.Do("wait 2.5");
            Assert.Contains("LbGuide \"TAP TO DUNK\"", g.Screen);
            g.Do("tap", "wait 0.2", "dunk 8", "wait 0.5");
            Assert.Contains("LbGuide \"COOL\"", g.Screen);
            g.Do("wait 2.5", "tap", "wait 0.2", "dunk 8", "wait 1");
            string screen = g.Screen;
            Assert.Contains("LbGuide \"SO EASY. PLAY NOW !\"", screen);
            Assert.Contains("UICompetitor/LbVS", screen);
            Assert.False(ApplicationConfig.getInstance().m_IsTutorial);
        }
    }

    [Fact]
    public void Home_ShowsCoinsSkinTopAvatars_ButtonsLead_InterstitialByFrequency()
    {
        using (var g = new Game(prefs: Prefs("c", 120)))
        {
            string screen = g.Screen;
            Assert.Contains("UIUserInfo/LbCoin \"120\"", screen);
            Assert.Contains("Canvas/ImgBallSkin <ball_default>", screen);
            Assert.Contains("AvaTop1Classic <http://graph.facebook.com/1001/picture", screen);
            Assert.Contains("AvaTop1Drop <http://graph.facebook.com/1001/picture", screen);
            Assert.Contains("RemoveAds/BtnRemoveAds [button]", screen);
            Assert.DoesNotContain("[unityads] video shown", g.Log);
            g.Do("click BtnSetting");
            Assert.Contains("ToggleSound [toggle on]", g.Screen);
            g.Do("click BtnRank");
            Assert.Contains("PopupLeaderBoard/UILeaderBoard", g.Screen);
            g.Do("click BtnSkin");
            Assert.Equal("SceneSkin", g.Scene);
            g.Start();
            Assert.Contains("[unityads] video shown", g.Log);
            g.Do("click BtnChallenge");
            Assert.Equal("SceneChallenge", g.Scene);
            g.Start();
            g.Do("click BtnPlay");
            Assert.Equal("SceneMainGame", g.Scene);
        }
    }

    [Fact]
    public void Classic_ScoresByDunk_NextHoopOtherSide_TimesOutToGameOver()
    {
        using (var g = new Game())
        {
            g.Classic(8);
            Assert.Contains("UIMainGame/LbScore \"1\"", g.Screen);
            g.Do("dunk 13", "wait 0.1", "dunk 13", "wait 0.1");
            string screen = g.Screen;
            Assert.Contains("UIMainGame/LbScore \"7\"", screen);
            Assert.Contains("LbScoreBonus \"+4\"", screen);
            Assert.Contains("LbPerfectCount \"Perfect x2\"", screen);
            Assert.Contains("SliderTimer [slider", screen);
            Assert.Equal(-1f, Object.FindObjectsOfType<DunkManager>().Last().transform.localScale.x);
            g.Do("wait 4.1");
            Assert.Contains("LbGuide \"TIME OUT\"", g.Screen);
            g.Do("wait 5");
            Assert.Contains("MainGameUI/UIGameOver", g.Screen);
        }
    }

    [Fact]
    public void Hanging_DropScoresAndBringsNextBall_MissEndsGame()
    {
        using (var g = new Game())
        {
            g.Do("click BtnChallenge", "wait 1.5");
            Assert.Equal("the ball is still hanging: tap to drop it", g.Do("dunk 8"));
            g.Do("tap", "wait 0.1", "dunk 8", "wait 1.5");
            Assert.Contains("UIMainGame/LbScore \"1\"", g.Screen);
            Assert.Equal("the ball is still hanging: tap to drop it", g.Do("dunk 8"));
            g.Do("tap", "wait 8.1");
            Assert.Contains("MainGameUI/UIGameOver", g.Screen);
        }
    }

    [Fact]
    public void GameOver_CountsUp_AddsCoins_SavesAndPostsBest_ButtonsWork()
    {
        using (var g = new Game(prefs: Prefs("best_0", 5)))
        {
            g.GameOver(8, 13, 13);
            string screen = g.Screen;
            Assert.Contains("LbBest \"NEW RECORD\"", screen);
            Assert.Contains("LbScoreGameOver \"7\"", screen);
            Assert.Contains("LbPerfect \"2\"", screen);
            Assert.Contains("LbTotalCombo \"1\"", screen);
            Assert.Contains("LbBestCombo \"2\"", screen);
            Assert.Contains("LbReward \"50\"", screen);
            Assert.Equal(50, PlayerPrefs.GetInt("c"));
            Assert.Equal(7, PlayerPrefs.GetInt("best_0"));
            Assert.Contains("Post score: username=&avatar_url=&fullname=&best_score=7&", g.Log);
            g.Do("click BtnRank");
            Assert.Contains("PopupLeaderBoard/UILeaderBoard", g.Screen);
            g.Do("click BtnRankClose", "click BtnReplay");
            Assert.Equal("SceneMainGame", g.Scene);
            g.GameOver(13, 13);
            Assert.Contains("LbBest \"BEST 7\"", g.Screen);
            g.Do("click BtnMenu");
            Assert.Equal("SceneHome", g.Scene);
            g.GameOver(8);
            g.Do("click BtnBack");
            Assert.Equal("SceneHome", g.Scene);
        }
    }

    [Fact]
    public void SecondChance_AtTenWithVideo_RevivesByVideo()
    {
        using (var g = new Game())
        {
            g.Classic(13, 13, 13);
            g.TimeOut();
            string screen = g.Screen;
            Assert.Contains("UISecondChance/BtnSaveByAd [button]", screen);
            Assert.DoesNotContain("UIGameOver", screen);
            g.Do("wait 1.5");
            Assert.Contains("BtnSaveCancel [button]", g.Screen);
            g.Do("click BtnSaveByAd", "wait 0.1");
            screen = g.Screen;
            Assert.DoesNotContain("UISecondChance", screen);
            Assert.Contains("UIMainGame/LbScore \"11\"", screen);
        }
    }

    [Fact]
    public void RewardVideo_X4WithCountdownAtThreshold_AddsThreeTimesReward()
    {
        using (var g = new Game(settings: new Dictionary<string, string> { { "GAME_SERVER_CONFIG", Game.ConfigFile(
            "{\"score_show_rate\":{\"drop\":100,\"jump\":150},\"score_show_login\":{\"drop\":30,\"jump\":100},\"coin_show_x4\":{\"drop\":50,\"jump\":40},\"gameover_show_skin_offer\":5}") } }))
        {
            g.GameOver(8, 13, 13);
            string screen = g.Screen;
            Assert.Contains("LbRewardX \"X4\"", screen);
            Assert.Contains("BtnCancelX4 [button]", screen);
            Assert.Matches("PrgAdsX2 <progress> fill 0\\.[0-9]+", screen);
            g.Do("click BtnAdsX2", "wait 2");
            Assert.Equal(50 + 3 * 50, PlayerPrefs.GetInt("c"));
            Assert.Contains("LbReward \"200\"", g.Screen);
        }
    }

    [Fact]
    public void SkinOffer_OnePastTheInterval_OffersALockedSkin_CloseGoesOn()
    {
        using (var g = new Game(prefs: Prefs("count_game_over_0", 5)))
        {
            g.GameOver(8);
            g.Do("click BtnReplay");
            string screen = g.Screen;
            Assert.Matches("OfferPopupBG/ImgOfferSkin <ball_(fire|ice|gold)>", screen);
            Assert.Contains("BtnOfferUnlockCoin [button]", screen);
            Assert.Contains("BtnOfferTryAds [button]", screen);
            Assert.DoesNotContain("BtnOfferTryFree", screen);
            g.Do("click BtnOfferClose");
            Assert.DoesNotContain("OfferPopupBG", g.Screen);
            Assert.Equal("SceneMainGame", g.Scene);
        }
    }

    [Fact]
    public void SkinScene_ChooseByTapOrDrag_UnlockByCoinsAfterServerWrite()
    {
        var prefs = LoggedIn("c", 600);
        using (var g = new Game(prefs: prefs))
        {
            g.Do("click BtnSkin", "wait 0.5");
            string screen = g.Screen;
            Assert.Contains("item_skin_default/ImgSelect <selected>", screen);
            Assert.Contains("item_skin_fire/ImgLock <lock>", screen);
            g.Do("drag -360", "wait 0.5");
            Assert.Contains("BtnUnlockCoin/LbPriceUnlock \"1000\"", g.Screen);
            g.Do("click item_skin_fire", "wait 0.5");
            Assert.Contains("BtnUnlockCoin/LbPriceUnlock \"500\"", g.Screen);
            g.Do("click BtnUnlockCoin", "wait 0.5");
            screen = g.Screen;
            Assert.Equal(100, PlayerPrefs.GetInt("c"));
            Assert.Equal("100", g.Host.Server.UserData("1000001", "coin"));
            Assert.True(BallSkinManager.IsUnlockSkin("fire"));
            Assert.Equal("fire", BallSkinManager.GetCurrentSkin());
            Assert.Contains("item_skin_fire/ImgSelect <selected>", screen);
            Assert.DoesNotContain("item_skin_fire/ImgLock", screen);
        }
    }

    [Fact]
    public void LeaderBoard_TopThreeAndList_PostedScoreInItsPlace_MyRankOutsideList_SwitchBoards()
    {
        using (var g = new Game(prefs: LoggedIn("best_0", 100)))
        {
            g.Do("click BtnRank", "wait 0.5");
            string screen = g.Screen;
            Assert.Contains("RankClassic/Top1/LbName \"Anna Berg\"", screen);
            Assert.Contains("RankClassic/Top3/LbScore \"180\"", screen);
            Assert.Matches("LVRank/ItemRank\\(Clone\\)/LbName \"Test Player\"\n.*LbScore \"100\"\n.*\n.*LbRank \"7\"", screen);
            Assert.Contains("LVRank/ItemRank(Clone)/LbName \"Sara Cohen\"", screen);
            Assert.DoesNotContain("MyRank", screen);
            Assert.DoesNotContain("BtnRankLoginFB", screen);
            g.Do("click BtnHanging");
            screen = g.Screen;
            Assert.Contains("RankHanging/Top2/LbName \"Maria Lopez\"", screen);
            Assert.DoesNotContain("RankClassic/", screen);
        }
        using (var g = new Game(prefs: LoggedIn("best_0", 4)))
        {
            g.Do("click BtnRank", "wait 0.5");
            Assert.Contains("RankClassic/MyRank/RankTag/LbRank \"13\"", g.Screen);
        }
    }

    [Fact]
    public void Settings_TogglesPersist_SoundOffSilences_VibrateOffStopsBurnVibration()
    {
        using (var g = new Game())
        {
            g.Do("click BtnSetting", "click ToggleSound", "click ToggleVibrate", "click BtnSettingClose");
            Assert.Equal(0, PlayerPrefs.GetInt("vibrate"));
            g.Start();
            g.Do("click BtnSetting");
            Assert.Contains("ToggleSound [toggle off]", g.Screen);
            int before = Regex.Matches(g.Log, "\\[audio\\]").Count;
            g.Do("click BtnSettingClose");
            g.Classic(13, 13, 13);
            Assert.Equal(before, Regex.Matches(g.Log, "\\[audio\\]").Count);
            Assert.Contains("net net_burn", g.Screen);
            Assert.DoesNotContain("Handheld.Vibrate", g.Log);
        }
    }

    [Fact]
    public void RatePrompt_OnItsConditions_RateOpensStoreAndStopsOffers()
    {
        using (var g = new Game(settings: new Dictionary<string, string> { { "GAME_SERVER_CONFIG", Game.ConfigFile(
            "{\"score_show_rate\":{\"drop\":5,\"jump\":5},\"score_show_login\":{\"drop\":30,\"jump\":100},\"coin_show_x4\":{\"drop\":50,\"jump\":100},\"gameover_show_skin_offer\":5}") } }))
        {
            g.GameOver(8, 13, 13);
            Assert.Contains("RatePopupBG/BtnRate [button]", g.Screen);
            g.Do("click BtnRate", "wait 0.1");
            Assert.Contains("OpenURL market://details?id=slamdunk.basketball.game", g.Log);
            Assert.DoesNotContain("RatePopupBG", g.Screen);
            Assert.False(GameConfig.CanShowPopupRate());
        }
    }

    [Fact]
    public void Popups_TwoButtonMessage_LoadingAutoHides_FakeProgressEndsInAction()
    {
        using (var g = new Game(prefs: Prefs("best_0", 6), settings: new Dictionary<string, string> { { "GAME_SERVER_CONFIG", Game.ConfigFile(
            "{\"score_show_rate\":{\"drop\":100,\"jump\":150},\"score_show_login\":{\"drop\":5,\"jump\":5},\"coin_show_x4\":{\"drop\":50,\"jump\":100},\"gameover_show_skin_offer\":5}") } }))
        {
            Random.InitState(3); // a seed under which the even chance of the login offer comes up
            g.GameOver(8, 13, 13);
            string screen = g.Screen;
            Assert.Contains("LbTitle \"NEW RECORD\"", screen);
            Assert.Contains("BtnPopupLeft/LbBtnLeft \"Later\"", screen);
            g.Do("click BtnPopupRight", "wait 0.5");
            Assert.Contains("LbMsgLoading \"Thanks for your logging !\"", g.Screen);
            g.Do("wait 2");
            Assert.DoesNotContain("MyPopup/PopupBG", g.Screen);
            bool ended = false;
            MyPopup.getInstance().ShowFakeProgress("Loading", 1f, () => ended = true);
            Assert.Contains("LbMsgLoading \"Loading\"", g.Screen);
            g.Do("wait 1.1");
            Assert.True(ended);
            Assert.DoesNotContain("MyPopup/PopupBG", g.Screen);
            MyPopup.getInstance().ShowPopupMsg("A", "B", () => MyPopup.getInstance().ShowPopupLoading("Next"));
            g.Do("click BtnPopupCenter", "wait 0.1");
            Assert.Contains("LbMsgLoading \"Next\"", g.Screen);
        }
    }

    [Fact]
    public void Login_SavesUser_SendsPushKey_SavesAvatar_FetchesCloudData_UpdatesScreens()
    {
        using (var g = new Game())
        {
            // A visit to the skin scene first: its login handler goes with it.
            g.Do("click BtnSkin", "wait 1", "click BtnClose", "wait 1.5", "click BtnLogin", "wait 0.5");
            Assert.Equal("1000001", PlayerPrefs.GetString("fb_id"));
            Assert.Equal("Test Player", PlayerPrefs.GetString("fb_name"));
            Assert.Equal(PlayerPrefs.GetString("onesignal_user_id"), g.Host.Server.PushKey("1000001"));
            Assert.True(File.Exists(Path.Combine(g.Dir, "Avatar")));
            Assert.Contains("User data get coin: game_id=8&bundle_id=slamdunk.basketball.game&os=ANDROID&key=skin", g.Log);
            string screen = g.Screen;
            Assert.Contains("FBUserUI/LbUserName \"Test Player\"", screen);
            Assert.Contains("FBUserUI/FBAvatar <http://graph.facebook.com/1000001/picture", screen);
            Assert.DoesNotContain("BtnUserLoginFB", screen);
        }
    }

    [Fact]
    public void CloudData_CoinsAndSkinsWrittenAfterLogin_ReadBackAtHome()
    {
        var prefs = LoggedIn("unlock_ice", 1);
        using (var g = new Game(prefs: prefs))
        {
            g.GameOver(8, 13, 13);
            Assert.Equal("50", g.Host.Server.UserData("1000001", "coin"));
            g.Do("click BtnMenu", "click BtnSkin", "wait 0.5", "click item_skin_ice", "wait 0.5", "click BtnSelect", "wait 0.5");
            Assert.Equal("{\"current_skin\":\"ice\",\"unlock_skin\":[\"default\",\"ice\"]}", g.Host.Server.UserData("1000001", "skin"));
            PlayerPrefs.SetInt("c", 0);
            PlayerPrefs.SetString("current_skin", "default");
            PlayerPrefs.SetInt("unlock_ice", 0);
            g.Do("click BtnClose", "wait 0.5");
            string screen = g.Screen;
            Assert.Contains("UIUserInfo/LbCoin \"50\"", screen);
            Assert.Contains("Canvas/ImgBallSkin <ball_ice>", screen);
        }
    }

    [Fact]
    public void RemoteConfig_FetchedCachedWithMd5_Parsed()
    {
        string config = Game.ConfigFile(
            "{\"score_show_rate\":{\"drop\":11,\"jump\":12},\"score_show_login\":{\"drop\":13,\"jump\":14},\"coin_show_x4\":{\"drop\":15,\"jump\":16},\"gameover_show_skin_offer\":7}",
            "{\"admob_id\":{\"banner\":\"ab\",\"interstitial\":\"ai\"},\"audience_id\":{\"banner\":\"fb\",\"interstitial\":\"fi\"},\"freq_ad_full\":{\"home\":5,\"classic\":6,\"hanging\":7},\"freq_ad_video\":{\"home\":1,\"classic\":2,\"hanging\":3},\"admob_enable\":1}");
        using (var g = new Game(settings: new Dictionary<string, string> { { "GAME_SERVER_CONFIG", config } }))
        {
            ApplicationConfig app = ApplicationConfig.getInstance();
            Assert.Equal(new[] { 11, 12, 13, 14, 15, 16, 7 }, new[] { app.CF_SCORE_SHOW_POPUP_RATE_DROP, app.CF_SCORE_SHOW_POPUP_RATE_JUMP,
                app.CF_SCORE_SHOW_POPUP_LOGIN_DROP, app.CF_SCORE_SHOW_POPUP_LOGIN_JUMP, app.CF_COIN_TO_SHOW_X4_DROP, app.CF_COIN_TO_SHOW_X4_JUMP, app.CF_GAMEOVER_SHOW_SKIN_OFFER });
            Assert.Equal(MyUtils.Md5Sum(File.ReadAllText(Path.Combine(g.Dir, "base_config"))), File.ReadAllText(Path.Combine(g.Dir, "base_config_md5")));
            MyAdsManager ads = MyAdsManager.getInstance();
            Assert.Equal(new[] { 5, 6, 7, 1, 2, 3 }, new[] { ads.FREQ_ADFULL_HOME, ads.FREQ_ADFULL_GAME_OVER_CLASSIC, ads.FREQ_ADFULL_GAME_OVER_HANGING,
                ads.FREQ_VIDEO_HOME, ads.FREQ_VIDEO_GAME_OVER_CLASSIC, ads.FREQ_VIDEO_GAME_OVER_HANGING });
            Assert.Equal("ab", AdmobController.getInstance().banner_id);
            Assert.Equal("fi", AudienceNetworkController.getInstance().interstitial_id);
        }
    }

    [Fact]
    public void Ads_BannerAfterSceneStart_InterstitialAtGameOverByFrequency_VideoRewards()
    {
        using (var g = new Game(prefs: Prefs("count_game_over_0", 1)))
        {
            Assert.Contains("[audience] banner standin-fan-banner shown", g.Log);
            g.GameOver(8, 13, 13);
            g.Do("click BtnAdsX2");
            Assert.Contains("[unityads] rewardedVideo shown: Finished", g.Log);
            Assert.DoesNotContain("interstitial standin-fan-interstitial shown", g.Log);
            g.Do("wait 2", "click BtnReplay");
            Assert.Contains("[audience] interstitial standin-fan-interstitial shown", g.Log);
            // A hidden banner comes back at the next scene start; an AdMob video answers once.
            MyAdsManager.getInstance().HideBanner();
            int seen = g.Log.Length;
            g.Do("wait 1.5");
            Assert.Matches("banner \\S+ shown", g.Log.Substring(seen));
            var answers = new List<bool>();
            AdmobController.getInstance().ReloadVideo();
            AdmobController.getInstance().ShowRewardBasedVideo(answers.Add);
            Assert.Equal(new[] { true }, answers);
        }
        using (var g = new Game(prefs: Prefs("remove_ads", 1)))
        {
            Assert.DoesNotContain("banner standin-fan-banner shown", g.Log);
        }
    }

    [Fact]
    public void RemoveAds_StoreAnswersUnpaid_PurchaseAndRestoreFail()
    {
        using (var g = new Game())
        {
            g.Do("click BtnRemoveAds", "click BtnBuyRemoveAds");
            Assert.Contains("LbMsgLoading \"Purchasing...\"", g.Screen);
            g.Do("wait 1");
            string screen = g.Screen;
            Assert.Contains("LbMsgLoading \"Purchase fail\"", screen);
            Assert.Contains("RemoveAds/BtnRemoveAds [button]", screen);
            g.Do("click BtnRemoveAds", "click BtnRestore", "wait 1");
            Assert.Contains("LbMsgLoading \"Restore fail\"", g.Screen);
            Assert.False(GameConfig.GetIsRemoveAds());
        }
    }

    [Fact]
    public void Competitor_PassingMarksDefeated_BringsNext_DefeatedGoWithPostedScoreAfterLogin()
    {
        using (var g = new Game())
        {
            g.Do("click BtnPlay", "wait 1");
            Assert.Contains("Competitor/LbUserName \"Omar Haddad\"", g.Screen);
            g.Do("tap", "dunk 13", "wait 0.1", "dunk 13", "wait 0.1");
            Assert.Contains("Competitor/ImgDefeated <defeated>", g.Screen);
            g.Do("wait 3.1");
            string screen = g.Screen;
            Assert.Contains("Competitor/LbUserName \"Nina Rossi\"", screen);
            Assert.DoesNotContain("ImgDefeated", screen);
            g.Do("wait 9.2");
            Assert.Contains("Post score: username=&avatar_url=&fullname=&best_score=6&", g.Log);
            g.Do("click BtnUserLoginFB", "wait 0.5");
            Assert.Contains("username=1000001&avatar_url=http://graph.facebook.com/1000001/picture?type=square&height=128&width=128&fullname=Test Player&best_score=6", g.Log.Replace("%3A", ":").Replace("%2F", "/").Replace("%3F", "?").Replace("%3D", "=").Replace("%26", "&").Replace("%20", " "));
            Assert.Contains("competitors=%5B%221012%22%5D", g.Log);
            Assert.Equal(6, g.Host.Server.BestScore("1000001", 0));
        }
    }

    [Fact]
    public void Push_DeviceIdSaved_AndSubmittedWithLoggedInUser()
    {
        using (var g = new Game(prefs: LoggedIn()))
        {
            string id = PlayerPrefs.GetString("onesignal_user_id");
            Assert.Contains("[push] device subscribed as " + id, g.Log);
            Assert.Equal(id, g.Host.Server.PushKey("1000001"));
            Assert.True(GameConfig.IsSaveOneSignalID());
        }
    }

    [Fact]
    public void Analytics_ScreensAndEventsReachTheStandIn()
    {
        using (var g = new Game())
        {
            g.Do("click BtnPlay", "wait 0.1");
            Assert.Contains("[analytics] screen SceneHome", g.Log);
            Assert.Contains("[analytics] event Home_ClickButton Play_ModeClassic=1", g.Log);
            Assert.Contains("[analytics] screen SceneMainGame", g.Log);
        }
    }

    [Fact]
    public void Share_AnswersPostIdWhenSignedIn_ErrorOtherwise()
    {
        using (var g = new Game())
        {
            g.Do("click BtnShare");
            Assert.Contains("ShareLink Error: Not logged in", g.Log);
            g.Do("click BtnLogin", "wait 0.2", "click BtnShare");
            Assert.Contains("[facebook] share market://details/?id=slamdunk.basketball.game: post-1", g.Log);
            // A second start on the same data folder keeps the sign-in.
            int seen = g.Log.Length;
            g.Start();
            g.Do("click BtnShare");
            Assert.Contains("OnInitCompleteCalled IsLoggedIn='True'", g.Log.Substring(seen));
            Assert.Matches("share [^\n]*: post-\\d", g.Log.Substring(seen));
        }
    }

    [Fact]
    public void Screenshot_PngAndFrameCountPosted()
    {
        using (var g = new Game())
        {
            Assert.Matches("POST /cgi-bin/env.cgi -> 200", g.Log);
            Assert.Contains("Finished Uploading Screenshot", g.Log);
            // An upload endpoint set in the inspector is the one posted to.
            new GameObject("ImageUploader2").AddComponent<ImageUploader>().API_URL = "http://localhost/upload";
            g.Do("wait 0.5");
            Assert.Contains("404 Not Found", g.Log);
        }
    }

    [Fact]
    public void Effects_CameraFitWallsWrap_ComboEffectsBoltsShakeBurn_ShadowSafeArea()
    {
        using (var g = new Game(settings: new Dictionary<string, string> { { "GAME_SAFE_AREA", "0,96,1080,1728" } }))
        {
            g.Classic();
            string screen = g.Screen;
            Assert.Contains("world: camera size 8.89", screen);
            Assert.Contains("world: Bound_Left at (-6.00, 0.00, 0.00)", screen);
            Assert.Contains("world: safe area anchors (0.00, 0.05) - (1.00, 0.95)", screen);
            Assert.Equal("the ball crossed Bound_Left: x 0.00 -> 5.50", g.Do("bound left"));
            g.Do("dunk 13", "wait 0.1");
            Assert.Contains("Combo1 playing", g.Screen);
            g.Do("dunk 13", "wait 0.1", "dunk 13");
            screen = g.Screen;
            Assert.Contains("Combo3 playing", screen);
            Assert.Contains("Bolt(Clone) striking", screen);
            Assert.Contains("camera shaking", screen);
            Assert.Contains("net net_burn", screen);
            Assert.Contains("[engine] Handheld.Vibrate", g.Log);
            Assert.Contains("world: BallShadow(Clone) at (5.50, 0.00, 0.00)", screen);
        }
    }

    [Fact]
    public void HomeSkinPopup_ShowHide_HidingRefreshesBall()
    {
        using (var g = new Game(prefs: Prefs("unlock_gold", 1)))
        {
            g.Do("click BtnShowPopupSkin");
            Assert.Contains("PopupSkin/ImgPopupSkin <popup_skin>", g.Screen);
            PlayerPrefs.SetString("current_skin", "gold");
            g.Do("click BtnHidePopupSkin");
            string screen = g.Screen;
            Assert.DoesNotContain("PopupSkin/", screen);
            Assert.Contains("Canvas/ImgBallSkin <ball_gold>", screen);
        }
    }
}
