// The rules, branches and error paths that the jobs rest on.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Game;

public class RuleTests
{
    static readonly Dictionary<string, string> ServerDown = new Dictionary<string, string> { { "GAME_SERVER", "http://127.0.0.1:9" } };

    static string Bonus(Game g, string speed)
    {
        g.Do("dunk " + speed, "wait 1.1");
        Match m = Regex.Match(g.Screen, "LbScoreBonus \"\\+(\\d+)\"");
        g.Do("wait 0.5");
        return m.Groups[1].Value;
    }

    [Fact]
    public void Score_TwoFromSpeedTwelve_PerfectsInARowAddTheirCount_InBothModes()
    {
        using (var g = new Game())
        {
            g.Classic();
            Assert.Equal(new[] { "1", "2", "4", "5", "1", "2" }, new[] { Bonus(g, "11.9"), Bonus(g, "12"), Bonus(g, "12"), Bonus(g, "12"), Bonus(g, "8"), Bonus(g, "12") });
            Assert.Contains("UIMainGame/LbScore \"15\"", g.Screen);
            g.Start();
            g.Do("click BtnChallenge", "wait 1.5");
            var bonuses = new List<string>();
            foreach (string speed in new[] { "13", "13", "13", "9" })
            {
                g.Do("tap");
                bonuses.Add(Bonus(g, speed));
            }
            Assert.Equal(new[] { "2", "4", "5", "1" }, bonuses);
            // A miss ends the streak: after a revive a perfect scores 2 again.
            g.Do("tap");
            Bonus(g, "13");
            g.Do("tap", "wait 8.1", "click BtnSaveByAd", "wait 2", "tap");
            Assert.Equal("2", Bonus(g, "13"));
        }
    }

    [Fact]
    public void Reward_ScoreTenthsPlusPerfectsCombosAndBestCombo_TimesTen()
    {
        using (var g = new Game())
        {
            g.Classic(13, 13, 8, 13, 13);
            g.TimeOut();
            g.Do("wait 1.5", "click BtnSaveCancel", "wait 2.5");
            Assert.Contains("LbReward \"90\"", g.Screen);
            Assert.Equal(90, PlayerPrefs.GetInt("c"));
        }
    }

    [Fact]
    public void SecondChance_ByCoinsOnlyOnce_NotEnoughCoinsShowsRevive()
    {
        using (var g = new Game(prefs: Prefs("c", 2000)))
        {
            g.Classic(13, 13, 13);
            g.TimeOut();
            g.Do("wait 1.5", "click BtnSaveByCoin");
            Assert.Equal(0, PlayerPrefs.GetInt("c"));
            Assert.Contains("UIMainGame/LbScore \"11\"", g.Screen);
            g.Do("dunk 8", "wait 9.2");
            Assert.Contains("MainGameUI/UIGameOver", g.Screen);
        }
        using (var g = new Game())
        {
            g.Classic(13, 13, 13);
            g.TimeOut();
            g.Do("wait 1.5", "click BtnSaveByCoin");
            Assert.Contains("LbTitle \"REVIVE\"", g.Screen);
            g.Do("click BtnPopupCenter");
            Assert.Contains("UISecondChance/BtnSaveByAd [button]", g.Screen);
        }
    }

    [Fact]
    public void SecondChance_NoThanksOrEightSeconds_EndInGameOver_BelowTenNone()
    {
        using (var g = new Game())
        {
            g.Classic(13, 13, 13);
            g.TimeOut();
            g.Do("wait 1.5", "click BtnSaveCancel");
            Assert.Contains("MainGameUI/UIGameOver", g.Screen);
            g.Do("wait 2.5", "click BtnReplay", "wait 1", "tap", "dunk 13", "wait 0.1", "dunk 13", "wait 0.1", "dunk 13", "wait 9.2", "wait 4");
            Assert.Matches("ImgSaveLife <ball_default> fill 0\\.4\\d", g.Screen);
            g.Do("wait 4.1");
            Assert.Contains("MainGameUI/UIGameOver", g.Screen);
            Assert.DoesNotContain("UISecondChance", g.Screen);
        }
    }

    [Fact]
    public void SkinOffer_OnlyOnePastEachMultipleOfTheInterval_AndOnlyLockedSkins()
    {
        using (var g = new Game(prefs: Prefs("c", 700)))
        {
            PopupSkinOffer offer = PopupSkinOffer.getInstance();
            var offered = new List<int>();
            foreach (int count in new[] { 1, 5, 6, 7, 10, 11, 16 })
            {
                PlayerPrefs.SetInt("count_game_over_0", count);
                if (offer.CheckSkinToOffer()) offered.Add(count);
            }
            Assert.Equal(new[] { 6, 11, 16 }, offered);
            ApplicationConfig.getInstance().CF_GAMEOVER_SHOW_SKIN_OFFER = 7;
            PlayerPrefs.SetInt("count_game_over_0", 8);
            Assert.True(offer.CheckSkinToOffer());
            BallSkinManager.UnlockSkin("fire");
            BallSkinManager.UnlockSkin("gold");
            for (int i = 0; i < 20; i++)
            {
                Assert.True(offer.CheckSkinToOffer());
                Assert.Equal("ice", offer.m_SkinOffer.m_SkinName);
            }
            BallSkinManager.UnlockSkin("ice");
            Assert.False(offer.CheckSkinToOffer());
        }
    }

    [Fact]
    public void SkinOffer_TryByVideoStartsTrial_UnlockByCoinsAfterServerWrite_MoreOpensSkins()
    {
        using (var g = new Game(prefs: LoggedIn("count_game_over_0", 5, "c", 5000)))
        {
            g.GameOver(8);
            g.Do("click BtnReplay", "click BtnOfferTryAds");
            Assert.Equal(PopupSkinOffer.getInstance().m_SkinOffer.m_SkinName, BallSkinManager.GetSkinTrying());
            Assert.Equal("SceneMainGame", g.Scene);
            PlayerPrefs.SetInt("count_game_over_0", 10);
            g.GameOver(8);
            Assert.Equal("", BallSkinManager.GetSkinTrying());
            g.Do("click BtnReplay", "click BtnOfferUnlockCoin", "wait 0.5");
            string skin = PopupSkinOffer.getInstance().m_SkinOffer.m_SkinName;
            int price = PopupSkinOffer.getInstance().m_SkinOffer.m_PriceCoin;
            Assert.True(BallSkinManager.IsUnlockSkin(skin));
            Assert.Equal(skin, BallSkinManager.GetCurrentSkin());
            Assert.Equal("" + (5000 - price), g.Host.Server.UserData("1000001", "coin"));
            Assert.Equal(5000 - price, PlayerPrefs.GetInt("c"));
            PlayerPrefs.SetInt("count_game_over_0", 15);
            g.GameOver(8);
            g.Do("click BtnReplay", "click BtnOfferMore");
            Assert.Equal("SceneSkin", g.Scene);
        }
    }

    [Fact]
    public void UnlockByCoins_TooFewCoins_LoggedOut_ServerDown_KeepCoinsAndLock()
    {
        using (var g = new Game(prefs: LoggedIn("c", 100)))
        {
            g.Do("click BtnSkin", "click item_skin_fire", "click BtnUnlockCoin");
            Assert.Contains("LbMsg \"Not enough coin to unlock this skin. Play and earn more !\"", g.Screen);
        }
        using (var g = new Game(prefs: Prefs("c", 600)))
        {
            g.Do("click BtnSkin", "click item_skin_fire", "click BtnUnlockCoin");
            Assert.Contains("LbMsg \"You need log in Facebook to unlock this skin !\"", g.Screen);
            Assert.Equal(600, PlayerPrefs.GetInt("c"));
        }
        using (var g = new Game(prefs: LoggedIn("c", 600), settings: ServerDown))
        {
            g.Do("click BtnSkin", "click item_skin_fire", "click BtnUnlockCoin", "wait 0.5");
            Assert.Contains("LbMsg \"Can not unlock this skin.Please check your internet connection !\"", g.Screen);
            Assert.Equal(600, PlayerPrefs.GetInt("c"));
            Assert.False(BallSkinManager.IsUnlockSkin("fire"));
        }
        using (var g = new Game(prefs: Prefs("count_game_over_0", 5, "c", 5000)))
        {
            g.GameOver(8);
            g.Do("click BtnReplay", "click BtnOfferUnlockCoin");
            Assert.Contains("BtnPopupRight/LbBtnRight \"LOGIN\"", g.Screen);
            Assert.Equal(5000, PlayerPrefs.GetInt("c"));
            g.Do("click BtnPopupLeft", "wait 1");
            Assert.DoesNotContain("LbMsg", g.Screen);
            Assert.Contains("ImgOfferSkin", g.Screen);
            // The offer's login handler goes with the offer: a later login elsewhere leaves the skin alone.
            System.Environment.SetEnvironmentVariable("GAME_FB_LOGIN", "fail");
            g.Do("click BtnOfferUnlockCoin", "click BtnPopupRight", "wait 2.5", "click BtnOfferClose", "wait 1");
            System.Environment.SetEnvironmentVariable("GAME_FB_LOGIN", null);
            BallSkinManager.UnlockSkin(PopupSkinOffer.getInstance().m_SkinOffer.m_SkinName);
            g.Do("tap", "dunk 8", "wait 9.2", "wait 2.5", "click BtnUserLoginFB", "wait 0.5");
            Assert.True(MyFacebookUtil.IsLoginFB());
            Assert.Equal("default", BallSkinManager.GetCurrentSkin());
        }
    }

    [Fact]
    public void SkinScene_VideoStartsTrialInTheModesScene_TrialEndsAtGameOver()
    {
        using (var g = new Game())
        {
            ApplicationConfig.getInstance().m_GameMode = GameConfig.MODE_HANGING;
            g.Do("click BtnSkin", "click item_skin_gold", "click BtnTryAds");
            Assert.Equal("SceneChallenge", g.Scene);
            Assert.Equal("gold", BallSkinManager.GetCurrentSkin());
            g.Do("wait 1.5", "tap", "wait 8.1");
            Assert.Equal("default", BallSkinManager.GetCurrentSkin());
        }
    }

    [Fact]
    public void RemoteConfig_MinimumOfFiveOffers_FailedFetchKeepsCache_BadCacheKeepsDefaults()
    {
        string config = Game.ConfigFile("{\"score_show_rate\":{\"drop\":11,\"jump\":12},\"score_show_login\":{\"drop\":13,\"jump\":14},\"coin_show_x4\":{\"drop\":15,\"jump\":16},\"gameover_show_skin_offer\":3}");
        using (var g = new Game(settings: new Dictionary<string, string> { { "GAME_SERVER_CONFIG", config } }))
        {
            Assert.Equal(5, ApplicationConfig.getInstance().CF_GAMEOVER_SHOW_SKIN_OFFER);
            System.Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9");
            g.Start();
            Assert.Contains("Base config Error While Sending", g.Log);
            Assert.Equal(12, ApplicationConfig.getInstance().CF_SCORE_SHOW_POPUP_RATE_JUMP);
            File.WriteAllText(Path.Combine(g.Dir, "base_config"), "{\"data\":{\"config\":\"{}\"}}");
            g.Start();
            Assert.Equal(150, ApplicationConfig.getInstance().CF_SCORE_SHOW_POPUP_RATE_JUMP);
        }
    }

    [Fact]
    public void AdFrequencies_InterstitialOnMultiplesOfTheModesFrequency_NeverWhenRemoved()
    {
        using (var g = new Game())
        {
            var shown = new List<string>();
            foreach (int mode in new[] { GameConfig.MODE_CLASSIC, GameConfig.MODE_HANGING })
                for (int count = 1; count <= 6; count++)
                {
                    ApplicationConfig.getInstance().m_GameMode = mode;
                    PlayerPrefs.SetInt("count_game_over_" + mode, count);
                    int before = Regex.Matches(g.Log, "interstitial \\S+ shown|\\] video shown").Count;
                    MyAdsManager.getInstance().ShowInterstitialGameOver();
                    if (Regex.Matches(g.Log, "interstitial \\S+ shown|\\] video shown").Count > before) shown.Add(mode + ":" + count);
                }
            Assert.Equal(new[] { "0:2", "0:4", "0:6", "1:3", "1:6" }, shown);
            MyAdsManager.getInstance().FREQ_ADFULL_HOME = MyAdsManager.getInstance().FREQ_ADFULL_GAME_OVER_HANGING = 0;
            MyAdsManager.getInstance().ShowInterstitialHome();
            MyAdsManager.getInstance().ShowInterstitialGameOver();
            GameConfig.SetIsRemoveAds(true);
            Assert.False(MyAdsManager.getInstance().ShowInterstitial());
        }
    }

    [Fact]
    public void RankManager_ParsesMyRankAndBoard_KeepsHigherLocalBest_NextCompetitorIsNearestAbove()
    {
        using (var g = new Game(prefs: LoggedIn()))
        {
            RankManager rank = RankManager.getInstance();
            rank.ParseRankData("{\"data\":{\"my\":{\"rank\":4,\"best_score\":30},\"all\":[{\"username\":\"a\",\"fullname\":\"A\",\"rank\":1,\"best_score\":90}]}}", 0);
            Assert.Equal(4, rank.m_MyRankClassic.m_Rank);
            Assert.Equal(30, GameConfig.GetBestScore(0));
            Assert.Equal("A", rank.m_ListRankClassic[0].m_UserInfo.m_FBName);
            GameConfig.SaveBestScore(50, 0);
            rank.ParseRankData("{\"data\":{\"my\":{\"rank\":4,\"best_score\":30},\"all\":[]}}", 0);
            Assert.Equal(50, rank.m_MyRankClassic.m_Score);
            g.Do("wait 0.1");
            Assert.Equal(50, g.Host.Server.BestScore("1000001", 0));
            rank.ParseRankData("not json", 0);
            Assert.Empty(rank.m_ListRankClassic);
            Assert.Equal(4, rank.m_MyRankClassic.m_Rank);
            rank.ParseCompetitorData("{\"data\":[{\"username\":\"x\",\"best_score\":80},{\"username\":\"y\",\"best_score\":55},{\"username\":\"z\",\"best_score\":20}]}", 0);
            Assert.Equal("y", rank.getNextCompetitor(0, 0).m_UserInfo.m_FBID);
            rank.ParseCompetitorData("not json", 0);
            Assert.Equal("y", rank.getNextCompetitor(0, 0).m_UserInfo.m_FBID);
            GameConfig.SaveBestScore(80, 0);
            Assert.Null(rank.getNextCompetitor(0, 0));
        }
    }

    [Fact]
    public void Billing_WhenPaid_HidesAds_SavesFlag_RemovesButton()
    {
        using (var g = new Game())
        {
            IAPButton.paid = true;
            g.Do("click BtnRemoveAds", "click BtnBuyRemoveAds", "wait 1");
            string screen = g.Screen;
            Assert.Contains("LbMsgLoading \"Complete ! Thanks for your purchase. Play now !\"", screen);
            Assert.DoesNotContain("BtnRemoveAds", screen);
            Assert.True(GameConfig.GetIsRemoveAds());
            Assert.Contains("[audience] banner standin-fan-banner hidden", g.Log);
        }
    }

    [Fact]
    public void Login_WhenRefused_ShowsLoginFail_SavesNoUser()
    {
        using (var g = new Game(settings: new Dictionary<string, string> { { "GAME_FB_LOGIN", "fail" } }))
        {
            g.GameOver(8);
            g.Do("click BtnUserLoginFB");
            Assert.Contains("LbMsgLoading \"Login fail\"", g.Screen);
            Assert.False(MyFacebookUtil.IsLoginFB());
            Assert.Contains("BtnUserLoginFB [button]", g.Screen);
        }
    }

    [Fact]
    public void ServerDown_RequestsTakeTheirErrorPaths_GameGoesOn()
    {
        using (var g = new Game(prefs: Prefs("c", 40), settings: ServerDown))
        {
            Assert.Contains("Cannot connect to destination host", g.Log);
            g.Do("click BtnRank", "wait 0.5");
            Assert.DoesNotContain("Top1", g.Screen);
            g.Do("click BtnRankClose", "click BtnLogin", "wait 0.5");
            string screen = g.Screen;
            Assert.Contains("FBUserUI/LbUserName \"Test Player\"", screen);
            Assert.Contains("FBAvatar <avatar_placeholder>", screen);
            Assert.Contains("UIUserInfo/LbCoin \"40\"", screen);
            RequestResult result = null;
            APIConfig.getInstance().RequestSetUserCoin(10, r => result = r);
            g.Do("wait 0.1");
            Assert.False(result.request_state);
            Assert.Equal(40, PlayerPrefs.GetInt("c"));
        }
    }

    [Fact]
    public void CloudCoins_LowerOnServer_LocalCoinsWrittenBack()
    {
        using (var g = new Game(prefs: LoggedIn("c", 80)))
        {
            APIConfig.getInstance().RequestSetUserCoin(50, null);
            g.Do("wait 0.1", "click BtnSkin", "click BtnClose", "wait 0.2");
            Assert.Equal("80", g.Host.Server.UserData("1000001", "coin"));
            Assert.Equal(80, PlayerPrefs.GetInt("c"));
        }
    }

    [Fact]
    public void HangingMiss_NewPlayerGetsOneRetry_ThenGameOver()
    {
        using (var g = new Game())
        {
            PlayerPrefs.SetInt("count_session", 1);
            g.Do("click BtnChallenge", "wait 1.5", "tap", "wait 8.1");
            Assert.Contains("LbGuide \"Oh no. Try again!\"", g.Screen);
            Assert.DoesNotContain("UIGameOver", g.Screen);
            g.Do("wait 2", "tap", "wait 8.1");
            Assert.Contains("MainGameUI/UIGameOver", g.Screen);
        }
    }
}
