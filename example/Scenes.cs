// The game's scenes, built in code and registered under the names in SceneConfig.
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Build;

static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene(SceneConfig.SCENE_SPLASH, Splash);
        Engine.RegisterScene(SceneConfig.SCENE_HOME, Home);
        Engine.RegisterScene(SceneConfig.SCENE_MAIN_GAME, MainGame);
        Engine.RegisterScene(SceneConfig.SCENE_CHALLENGE, () => Challenge());
        Engine.RegisterScene(SceneConfig.SCENE_TUTORIAL, Tutorial);
        Engine.RegisterScene(SceneConfig.SCENE_SKIN, Skin);
    }

    // The managers that live across scenes, and the screenshot upload.
    static void Splash()
    {
        CameraRig();
        Add<ApplicationConfig>("ApplicationConfig");
        Add<APIConfig>("APIConfig");
        Add<MyTracker>("MyTracker");
        Add<AdmobController>("Admob");
        Add<AudienceNetworkController>("AudienceNetwork");
        Add<MyAdsManager>("MyAdsManager");
        Add<OneSignalManager>("OneSignalManager");
        Add<MyFacebookUtil>("MyFacebookUtil");
        Add<RankManager>("RankManager");
        SoundManager sound = Add<SoundManager>("SoundManager");
        sound.gameObject.AddComponent<AudioSource>();
        Fill(sound);
        Add<ImageUploader>("ImageUploader");
        // The message popup lives across scenes from the start, so its first message isn't reset by its Start.
        Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/MyPopup")).name = "MyPopup";
        Label("LbLoading", Canvas(), "LOADING...");
        Add<SceneSplash>("SceneSplash");
    }

    static (FitCamera, CameraControl) CameraRig()
    {
        CameraControl shake = Add<CameraControl>("CameraRig");
        GameObject cam = Go("Main Camera", shake.transform, "MainCamera");
        cam.AddComponent<Camera>();
        shake.MainAxis = shake.transform;
        shake.ShakeAxis = cam.transform;
        return (cam.AddComponent<FitCamera>(), shake);
    }

    static Transform Canvas()
    {
        GameObject canvas = Go("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<CanvasHelper>();
        return canvas.transform;
    }

    static GameObject Wall(string name)
    {
        GameObject go = Go(name);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        return go;
    }

    static UIUserInfoController UserInfo(Transform parent)
    {
        UIUserInfoController u = Add<UIUserInfoController>("UIUserInfo", parent);
        u.m_ImgAvatar = Avatar("UserAvatar", u.transform);
        u.m_ImgCoin = Img("ImgCoin", u.transform, "coin");
        u.m_LbCoin = Label("LbCoin", u.transform);
        u.m_BtnLoginFB = Btn("BtnUserLoginFB", u.transform, u, "OnClickLoginFB");
        return u;
    }

    static CompetitorController Competitor(string name, Transform parent)
    {
        CompetitorController c = Add<CompetitorController>(name, parent);
        c.gameObject.AddComponent<Animation>();
        c.m_LbUserName = Label("LbUserName", c.transform);
        c.m_LbScore = Label("LbScore", c.transform);
        c.m_ImgAvatar = Avatar("ImgAvatar", c.transform);
        c.m_ImgDelete = Img("ImgDefeated", c.transform, "defeated", false);
        return c;
    }

    // The game UI shared by the classic and hanging scenes: playing, second chance and game over.
    static MainGameUI GameUI(Transform canvas)
    {
        MainGameUI ui = Add<MainGameUI>("MainGameUI", canvas);
        Transform t = ui.transform;
        ui.m_TouchTrigger = Btn("TouchTrigger", t, ui, "OnTouchScreenDown").gameObject;
        ui.m_SliderColorStart = new Color(0.3f, 0.9f, 0.3f, 1f);
        ui.m_SliderColorEnd = new Color(0.9f, 0.2f, 0.2f, 1f);

        ui.m_UIMainGame = Go("UIMainGame", t);
        Transform main = ui.m_UIMainGame.transform;
        ui.m_LbScore = Label("LbScore", main);
        ui.m_LbGuide = Label("LbGuide", main);
        ui.m_AnimGuide = ui.m_LbGuide.gameObject.AddComponent<Animator>();
        ui.m_LbScoreBonus = Label("LbScoreBonus", main).gameObject.AddComponent<ScoreBonus>();
        ui.m_LbPerfectCount = Label("LbPerfectCount", main);
        ui.m_SliderTimer = Add<Slider>("SliderTimer", main);
        ui.m_SliderTimer.maxValue = 100;
        ui.m_SliderProgress = Img("SliderProgress", ui.m_SliderTimer.transform, "timer_bar");
        ui.m_UICompetitor = Go("UICompetitor", main);
        ui.m_LbVS = Label("LbVS", ui.m_UICompetitor.transform, "YOU VS");
        ui.m_You = Competitor("You", ui.m_UICompetitor.transform);
        ui.m_CurrentCompetitor = Competitor("Competitor", ui.m_UICompetitor.transform);

        ui.m_UISecondChance = Go("UISecondChance", t, null, false);
        Transform save = ui.m_UISecondChance.transform;
        Label("LbSecondChance", save, "SECOND CHANCE");
        ui.m_ImgSaveLifeBg = Img("ImgSaveLifeBg", save);
        ui.m_ImgSaveLife = Img("ImgSaveLife", save);
        ui.m_BtnSaveByAd = Btn("BtnSaveByAd", save, ui, "OnClickSaveByAds");
        ui.m_BtnSaveByCoin = Btn("BtnSaveByCoin", save, ui, "OnClickSaveByCoin");
        ui.m_LbSaveByCoinPrice = Label("LbSaveByCoinPrice", ui.m_BtnSaveByCoin.transform);
        ui.m_BtnSaveCancel = Btn("BtnSaveCancel", save, ui, "OnClickSaveCancel");
        Label("LbNoThanks", ui.m_BtnSaveCancel.transform, "No thanks");

        ui.m_UIGameOver = Go("UIGameOver", t, null, false);
        Transform over = ui.m_UIGameOver.transform;
        ui.m_AnimGameOver = ui.m_UIGameOver.AddComponent<Animator>();
        ui.m_LbScoreGameOverBest = Label("LbBest", over);
        ui.m_LbScoreGameOver = Label("LbScoreGameOver", over);
        ui.m_LbGameOverGuide = Label("LbGameOverGuide", over, "TAP TO PLAY AGAIN");
        ui.m_Top1Ava = Avatar("Top1Ava", over);
        ui.m_LayoutCountText = Go("LayoutCountText", over);
        Transform count = ui.m_LayoutCountText.transform;
        ui.m_LbGameOver_Perfect = Label("LbPerfect", count);
        ui.m_LbGameOver_TotalCombo = Label("LbTotalCombo", count);
        ui.m_LbGameOver_BestCombo = Label("LbBestCombo", count);
        ui.m_LbGameOver_Reward = Label("LbReward", count);
        ui.m_LayoutBtns = Go("LayoutBtns", over);
        Transform buttons = ui.m_LayoutBtns.transform;
        ui.m_BtnRetry = Btn("BtnReplay", buttons, ui, "OnClickReplay");
        Btn("BtnMenu", buttons, ui, "OnClickMenu");
        Btn("BtnRank", buttons, ui, "OnClickRank");
        ui.m_BtnAdsX2 = Btn("BtnAdsX2", buttons, ui, "OnClickShowAdsX2");
        ui.m_PrgAdsX2 = Img("PrgAdsX2", ui.m_BtnAdsX2.transform, "progress");
        ui.m_LbRewardX = Label("LbRewardX", ui.m_BtnAdsX2.transform);
        ui.m_BtnBack = Btn("BtnBack", over, ui, "OnClickBack");
        ui.m_BtnCancelX4 = Btn("BtnCancelX4", over, ui, "OnClickCancelAdsX4");
        ui.m_UIUserInfo = UserInfo(t);
        Fill(ui);
        return ui;
    }

    static SplashEffect SplashFx(Transform canvas)
    {
        SplashEffect s = Add<SplashEffect>("SplashEffect", canvas);
        s.m_ImgSplash = Img("ImgSplash", s.transform, "splash");
        return s;
    }

    // What both game scenes share; the hoop in the scene is a copy of the prefab.
    static (FitCamera, CameraControl, GameObject[], DunkHitListener, MainGameUI, SplashEffect) Court()
    {
        var rig = CameraRig();
        GameObject[] walls = { Wall("Bound_Left"), Wall("Bound_Right"), Go("Ground"), Go("Top") };
        walls[2].AddComponent<BoxCollider2D>();
        DunkHitListener listener = Add<DunkHitListener>("DunkHitListener");
        listener.tag = GameTags.DunkHitListener;
        Transform canvas = Canvas();
        MainGameUI ui = GameUI(canvas);
        SplashEffect splash = SplashFx(canvas);
        Add<RewardedVideoCallBack>("RewardedVideoCallBack");
        return (rig.Item1, rig.Item2, walls, listener, ui, splash);
    }

    static void MainGame()
    {
        var court = Court();
        Prefabs.BuildBall(null, new Vector3(0, 1, 0));
        DunkManager basket = Object.Instantiate(Resources.Load<DunkManager>(Prefabs.BasketBoard));
        SceneMainGame scene = Add<SceneMainGame>("SceneMainGame");
        scene.tag = GameTags.ScoreManager;
        scene.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        scene.m_CurrentBasket = basket;
        (scene.m_FitCamera, scene.m_CameraShake) = (court.Item1, court.Item2);
        (scene.m_LeftWall, scene.m_RightWall, scene.m_Ground, scene.m_Top) = (court.Item3[0], court.Item3[1], court.Item3[2], court.Item3[3]);
        scene.m_DunkHitListener = court.Item4;
        scene.m_MainGameUI = court.Item5;
        scene.m_SplashEffect = court.Item6;
    }

    static SceneChallengeHange Challenge()
    {
        var court = Court();
        DunkManager first = Object.Instantiate(Resources.Load<DunkManager>(Prefabs.BasketBoard));
        SceneChallengeHange scene = Add<SceneChallengeHange>("SceneChallenge");
        scene.tag = GameTags.ScoreManager;
        scene.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        scene.m_CurrentDunk = first;
        scene.m_DelayNextBall = 1f;
        (scene.m_FitCamera, scene.m_CameraShake) = (court.Item1, court.Item2);
        (scene.m_LeftWall, scene.m_RightWall, scene.m_Ground, scene.m_Top) = (court.Item3[0], court.Item3[1], court.Item3[2], court.Item3[3]);
        scene.m_DunkHitListener = court.Item4;
        scene.m_MainGameUI = court.Item5;
        scene.m_SplashEffect = court.Item6;
        return scene;
    }

    static void Tutorial()
    {
        SceneChallengeHange scene = Challenge();
        TutorialController tutorial = Add<TutorialController>("TutorialController");
        tutorial.m_MainGameUI = scene.m_MainGameUI;
        tutorial.m_SceneHanging = scene;
    }

    static void Home()
    {
        CameraRig();
        Transform t = Canvas();
        SceneHome home = Add<SceneHome>("SceneHome");
        home.m_ImageBallSkin = new[] { Img("ImgBallSkin", t) };
        home.m_LbCoin = Label("LbHomeCoin", t);
        home.m_AvaTop1Jump = Avatar("AvaTop1Classic", t);
        home.m_AvaTop1Drop = Avatar("AvaTop1Drop", t);
        Btn("BtnPlay", t, home, "OnClickPlay");
        Btn("BtnChallenge", t, home, "OnClickChallenge");
        Btn("BtnSkin", t, home, "OnClickBallSkin");
        Btn("BtnRank", t, home, "OnClickRank");
        Btn("BtnSetting", t, home, "OnClickSetting");
        Btn("BtnLogin", t, home, "OnClickLoginFB");
        Btn("BtnShare", t, MyFacebookUtil.getInstance(), "DoShareFBLink", GameConfig.GetAppURL());

        home.m_BtnRemoveAds = Go("RemoveAds", t);
        home.m_BtnRemoveAdsAndroid = Btn("BtnRemoveAds", home.m_BtnRemoveAds.transform, home, "ShowPopupIAP").gameObject;
        home.m_BtnRemoveAdsiOS = Btn("BtnRemoveAdsiOS", home.m_BtnRemoveAds.transform, home, "ShowPopupIAP").gameObject;
        home.m_PopupIAP = Go("PopupIAP", t, null, false);
        IAPButton buy = Btn("BtnBuyRemoveAds", home.m_PopupIAP.transform, home, "OnClickRemoveAds").gameObject.AddComponent<IAPButton>();
        buy.productId = "remove_ads";
        buy.onPurchaseComplete.AddPersistentListener(home, "OnPurchaseSuccess");
        buy.onPurchaseFailed.AddPersistentListener(home, "OnPurchaseFailed");
        IAPButton restore = Btn("BtnRestore", home.m_PopupIAP.transform, home, "OnClickRemoveAdsByRestore").gameObject.AddComponent<IAPButton>();
        restore.productId = "remove_ads";
        restore.buttonType = IAPButton.ButtonType.Restore;
        restore.onRestoreComplete.AddPersistentListener(home, "OnRestoreComplete");
        Btn("BtnCloseIAP", home.m_PopupIAP.transform, home, "HidePopupIAP");

        FBUserUI fb = Add<FBUserUI>("FBUserUI", t);
        fb.m_LbUserName = Label("LbUserName", fb.transform);
        fb.m_ImgAvatar = Avatar("FBAvatar", fb.transform);
        fb.m_BtnLogin = Btn("BtnFBLogin", fb.transform, null, null);
        UserInfo(t);

        PopupSkinController popup = Add<PopupSkinController>("PopupSkin", t, false);
        popup.m_SceneHome = home;
        Img("ImgPopupSkin", popup.transform, "popup_skin");
        Btn("BtnHidePopupSkin", popup.transform, popup, "HidePopupSkin");
        Btn("BtnShowPopupSkin", t, popup, "ShowPopupSkin");
    }

    static void Skin()
    {
        var rig = CameraRig();
        GameObject[] walls = { Wall("Bound_Left"), Wall("Bound_Right"), Go("Ground"), Go("Top") };
        Transform canvas = Canvas();
        BallController ball = Prefabs.BuildBall(null, new Vector3(0, 2, 0));
        SceneSkin scene = Add<SceneSkin>("SceneSkin");
        scene.m_CurrentBall = ball;
        (scene.m_FitCamera, scene.m_CameraShake) = rig;
        (scene.m_LeftWall, scene.m_RightWall, scene.m_Ground, scene.m_Top) = (walls[0], walls[1], walls[2], walls[3]);
        scene.m_UserInfo = UserInfo(canvas);

        ScrollRect scroll = Add<ScrollRect>("SkinScroll", canvas);
        DragEvents drag = scroll.gameObject.AddComponent<DragEvents>();
        scroll.onValueChanged.AddPersistentListener(scene, "OnScrollValueChanged");
        drag.onBeginDrag.AddPersistentListener(scene, "OnStartDrag");
        drag.onEndDrag.AddPersistentListener(scene, "OnScrollEndDrag");
        GameObject grid = Go("LVSkins", scroll.transform);
        scroll.content = grid.AddComponent<RectTransform>() as RectTransform;
        scene.m_LVSkins = grid.AddComponent<GridLayoutGroup>();
        scene.m_LVSkins.cellSize = new Vector2(180, 180);
        grid.transform.position = new Vector3(Screen.width / 2f, 900, 0);
        scene.m_ScrollRect = scroll;
        for (int i = 0; i < Prefabs.Skins.Length; i++)
        {
            string name = Prefabs.Skins[i].name;
            ItemSkinController item = Add<ItemSkinController>("item_skin_" + name, grid.transform);
            item.transform.localPosition = new Vector3(i * scene.m_LVSkins.cellSize.x, 0, 0);
            item.gameObject.AddComponent<Image>().enabled = false;
            item.gameObject.AddComponent<Button>().onClick.AddPersistentListener(item, "OnClickSelect");
            item.m_BallSkin = Resources.Load<BallSkin>(BallSkinManager.GetSkinPath(name));
            item.m_ImgBallSkin = Img("ImgBallSkin", item.transform, "ball_" + name);
            item.m_ImgSelect = Img("ImgSelect", item.transform, "selected");
            item.m_ImgLock = Img("ImgLock", item.transform, "lock");
        }

        scene.m_BtnSelect = Btn("BtnSelect", canvas, scene, "OnClickSelect");
        scene.m_BtnUnlockCoin = Btn("BtnUnlockCoin", canvas, scene, "OnClickUnlockCoin");
        scene.m_LbPriceUnlock = Label("LbPriceUnlock", scene.m_BtnUnlockCoin.transform);
        scene.m_BtnUnlockAd = Btn("BtnUnlockAd", canvas, scene, "OnClickUnlockAds");
        scene.m_LbCountAdsView = Label("LbCountAdsView", scene.m_BtnUnlockAd.transform);
        scene.m_BtnTryAds = Btn("BtnTryAds", canvas, scene, "OnClickTryAds");
        Btn("BtnClose", canvas, scene, "OnClickClose");
        Btn("TouchTrigger", canvas, scene, "OnTouchScreenDown");
    }
}
