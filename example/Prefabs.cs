// The prefabs the scripts load from Resources, built in code and registered by path.
using System.Collections.Generic;
using DigitalRuby.LightningBolt;
using UnityEngine;
using UnityEngine.UI;
using static Build;

static class Prefabs
{
    public const string BasketBoard = "Prefabs/GamePlay/BasketBoard";
    public const string BallShadow = "Prefabs/GamePlay/BallShadow";
    public const string Bolt = "Prefabs/GamePlay/Bolt";
    public const string ItemRank = "Prefabs/UI/ItemRank";
    public const string ItemRankBlank = "Prefabs/UI/ItemRankBlank";

    // name, coin price, ad price, colour: default is free, the others cost coins or videos.
    public static readonly (string name, int coin, int ads, Color color)[] Skins =
    {
        ("default", 0, 0, Color.white),
        ("fire", 500, 3, new Color(1f, 0.3f, 0.1f)),
        ("ice", 1000, 5, new Color(0.4f, 0.8f, 1f)),
        ("gold", 2000, 8, new Color(1f, 0.8f, 0.2f)),
    };

    public static void Register()
    {
        Engine.RegisterPrefab(BallShadow, () =>
        {
            GameObject go = Go("BallShadow");
            go.AddComponent<SpriteRenderer>().sprite = Art("ball_shadow");
            go.AddComponent<BallShadow>();
            return go;
        });
        Engine.RegisterPrefab(Bolt, () => Add<LightningBoltScript>("Bolt").gameObject);
        foreach (var skin in Skins) RegisterSkin(skin.name, skin.coin, skin.ads, skin.color);
        Engine.RegisterPrefab("Prefabs/BallSkinManager", () =>
        {
            BallSkinManager m = Add<BallSkinManager>("BallSkinManager");
            m.m_ListSkin = new List<BallSkin>();
            foreach (var skin in Skins) m.m_ListSkin.Add(Resources.Load<BallSkin>(BallSkinManager.GetSkinPath(skin.name)));
            return m.gameObject;
        });
        Engine.RegisterPrefab(BasketBoard, BuildBasketBoard);
        Engine.RegisterPrefab("Prefabs/GamePlay/balls/Ball_Hanging_Left", () => BuildHangingBall("Ball_Hanging_Left", -3f));
        Engine.RegisterPrefab("Prefabs/GamePlay/balls/Ball_Hanging_Right", () => BuildHangingBall("Ball_Hanging_Right", 3f));
        Engine.RegisterPrefab("Prefabs/UI/MyPopup", BuildMyPopup);
        Engine.RegisterPrefab("Prefabs/UI/PopupSetting", BuildPopupSetting);
        Engine.RegisterPrefab("Prefabs/UI/PopupRate", BuildPopupRate);
        Engine.RegisterPrefab("Prefabs/UI/PopupSkinOffer", BuildPopupSkinOffer);
        Engine.RegisterPrefab(ItemRank, () => BuildItemRank("ItemRank").gameObject);
        Engine.RegisterPrefab(ItemRankBlank, () => Go("ItemRankBlank"));
        Engine.RegisterPrefab("Prefabs/UI/PopupLeaderBoard", BuildPopupLeaderBoard);
    }

    static void RegisterSkin(string name, int coin, int ads, Color color)
    {
        Engine.RegisterPrefab(BallSkinManager.GetSkinPath(name), () =>
        {
            GameObject root = Go(name);
            BallSkin skin = root.AddComponent<BallSkin>();
            skin.m_SkinName = name; skin.m_PriceCoin = coin; skin.m_PriceAds = ads; skin.m_Color = color;
            skin.m_Des = name + " ball";
            Go("sprBall", root.transform).AddComponent<SpriteRenderer>().sprite = Art("ball_" + name);
            BallEffect effect = root.AddComponent<BallEffect>();
            foreach (string combo in new[] { "Combo1", "Combo2", "Combo3" })
            {
                GameObject c = Go(combo, root.transform);
                c.AddComponent<ParticleSystem>();
                c.AddComponent<TrailRenderer>().enabled = false;
            }
            effect.m_Combo1 = root.transform.GetChild(1).gameObject;
            effect.m_Combo2 = root.transform.GetChild(2).gameObject;
            effect.m_Combo3 = root.transform.GetChild(3).gameObject;
            effect.m_JumpEffect = Add<ParticleSystem>("JumpEffect", root.transform).gameObject;
            effect.m_CollisionEffect = Add<ParticleSystem>("CollisionEffect", root.transform).gameObject;
            effect.m_BoltPrefabs = Resources.Load<LightningBoltScript>(Bolt);
            effect.m_BoltJump = Add<LightningBoltScript>("Bolt_Jump", root.transform);
            effect.sfxSpecialJump = new AudioClip { name = "sfx_jump_" + name };
            return root;
        });
    }

    // The ball: its body, the capsule the net reacts to and the jump trail; the skin comes at Start.
    public static BallController BuildBall(Transform parent, Vector3 position)
    {
        GameObject ball = Go("Ball", parent, GameTags.Ball);
        ball.transform.localPosition = position;
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<Collider2D>().isTrigger = false;
        Go("Ball_3D", ball.transform).AddComponent<CapsuleCollider>();
        ParticleSystem trail = Go("jump_trail", ball.transform).AddComponent<ParticleSystem>();
        BallController bc = ball.AddComponent<BallController>();
        bc.m_RigidBody = ball.GetComponent<Rigidbody2D>();
        bc.m_PrefBallShadow = Resources.Load<GameObject>(BallShadow);
        Set(bc, "m_JumpTrail", trail);
        return bc;
    }

    static GameObject BuildHangingBall(string name, float x)
    {
        GameObject root = Go(name, null, new Vector3(x, 10, 0));
        BallHangingController h = root.AddComponent<BallHangingController>();
        h.m_Rope = Go("Rope", root.transform);
        h.m_Rope.AddComponent<Rigidbody2D>();
        h.m_BallController = BuildBall(root.transform, new Vector3(0, -2, 0));
        return root;
    }

    static GameObject BuildBasketBoard()
    {
        GameObject root = Go("BasketBoard", null, GameTags.BasketBoard);
        root.transform.position = new Vector3(4, 8, 0);
        DunkManager d = root.AddComponent<DunkManager>();
        d.m_BasketBoard = Go("Board", root.transform);
        d.listSPR = new[] { d.m_BasketBoard.AddComponent<SpriteRenderer>(), Add<SpriteRenderer>("Rim", root.transform) };
        d.listSPR[0].sprite = Art("basket_board");
        d.listSPR[1].sprite = Art("basket_rim");
        d.m_ListRigidBody = new[] { Add<Rigidbody2D>("RimFront", root.transform), Add<Rigidbody2D>("RimBack", root.transform) };
        d.m_DunkHitDetect = Add<DunkHitDetect>("HitDetect", root.transform);
        d.m_DunkHitDetect.m_DetectTop = Add<SubHitDetector>("DetectTop", d.m_DunkHitDetect.transform);
        d.m_DunkHitDetect.m_DetectBottom = Add<SubHitDetector>("DetectBottom", d.m_DunkHitDetect.transform);
        d.m_DunkHitDetect.m_DetectTop.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        d.m_DunkHitDetect.m_DetectBottom.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        GameObject net = Go("Net", root.transform);
        net.AddComponent<Cloth>();
        net.AddComponent<Renderer>().materials = new[] { new Material("net") };
        d.m_NetController = net.AddComponent<NetController>();
        d.m_NetController.m_BurnMat = new Material("net_burn");
        Fill(d);
        return root;
    }

    static GameObject Panel(string name, Transform parent, bool active = true)
    {
        Image i = Img(name, parent, null, active);
        return i.gameObject;
    }

    static GameObject BuildMyPopup()
    {
        GameObject root = Go("MyPopup");
        MyPopup p = root.AddComponent<MyPopup>();
        root.AddComponent<Animation>();
        Image bg = Img("PopupBG", root.transform);
        Image msg = Img("PopupMessage", bg.transform);
        Image loading = Img("PopupLoading", bg.transform);
        Set(p, "m_PopupBG", bg);
        Set(p, "m_PopupMessage", msg);
        Set(p, "m_PopupLoading", loading);
        Set(p, "m_Anim", root.GetComponent<Animation>());
        Set(p, "m_LbTitle", Label("LbTitle", msg.transform));
        Set(p, "m_LbMsg", Label("LbMsg", msg.transform));
        foreach (string side in new[] { "Left", "Right", "Center" })
        {
            Button b = Btn("BtnPopup" + side, msg.transform, p, "OnClick" + side);
            Set(p, "m_Btn" + side, b);
            Set(p, "m_LbBtn" + side, Label("LbBtn" + side, b.transform, side == "Center" ? "OK" : ""));
        }
        Set(p, "m_LbMsgLoading", Label("LbMsgLoading", loading.transform));
        Set(p, "m_ImgLoading", Img("ImgLoading", loading.transform));
        return root;
    }

    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    static GameObject BuildPopupSetting()
    {
        GameObject root = Go("PopupSetting");
        PopupSetting p = root.AddComponent<PopupSetting>();
        p.m_LayoutBG = Panel("SettingLayoutBG", root.transform, false);
        p.m_PopupBG = Panel("SettingPopupBG", root.transform, false);
        p.m_CbSound = Add<Toggle>("ToggleSound", p.m_PopupBG.transform);
        p.m_CbVibrate = Add<Toggle>("ToggleVibrate", p.m_PopupBG.transform);
        Btn("BtnSettingClose", p.m_PopupBG.transform, p, "Hide");
        return root;
    }

    static GameObject BuildPopupRate()
    {
        GameObject root = Go("PopupRate");
        PopupRate p = root.AddComponent<PopupRate>();
        p.m_LayoutBG = Panel("RateLayoutBG", root.transform);
        p.m_PopupBG = Panel("RatePopupBG", root.transform);
        Label("LbRate", p.m_PopupBG.transform, "Enjoying the game? Rate it!");
        Btn("BtnLater", p.m_PopupBG.transform, p, "OnClickLater");
        Btn("BtnRate", p.m_PopupBG.transform, p, "OnClickRate");
        return root;
    }

    static GameObject BuildPopupSkinOffer()
    {
        GameObject root = Go("PopupSkinOffer");
        PopupSkinOffer p = root.AddComponent<PopupSkinOffer>();
        p.m_LayoutBG = Panel("OfferLayoutBG", root.transform, false);
        p.m_PopupBG = Panel("OfferPopupBG", root.transform, false);
        Transform bg = p.m_PopupBG.transform;
        p.m_ImgSkin = Img("ImgOfferSkin", bg);
        p.m_LbPriceCoin = Label("LbOfferPriceCoin", bg);
        Btn("BtnOfferClose", bg, p, "OnClickClose");
        Btn("BtnOfferMore", bg, p, "OnClickMore");
        p.m_BtnTryFree = Btn("BtnOfferTryFree", bg, p, "OnClickTryFree");
        p.m_BtnTryAds = Btn("BtnOfferTryAds", bg, p, "OnClickTryByAds");
        p.m_BtnUnlockCoin = Btn("BtnOfferUnlockCoin", bg, p, "OnClickUnlockCoin");
        return root;
    }

    static ItemRankController BuildItemRank(string name, Transform parent = null)
    {
        ItemRankController item = Add<ItemRankController>(name, parent);
        item.m_LbName = Label("LbName", item.transform);
        item.m_LbScore = Label("LbScore", item.transform);
        item.m_ImgAvatar = Avatar("ImgAvatar", item.transform);
        item.m_RankTag = Add<RankNumberTag>("RankTag", item.transform);
        item.m_RankTag.m_LbRank = Label("LbRank", item.m_RankTag.transform);
        item.m_RankTag.m_ImgRankBG = Img("ImgRankBG", item.m_RankTag.transform);
        item.m_RankTag.m_ColorRank1 = new Color(1f, 0.84f, 0f);
        item.m_RankTag.m_ColorRank2 = new Color(0.75f, 0.75f, 0.75f);
        item.m_RankTag.m_ColorRank3 = new Color(0.8f, 0.5f, 0.2f);
        item.m_RankTag.m_ColorDefault = Color.gray;
        return item;
    }

    static UILeaderBoardController BuildBoard(string name, Transform parent, UILeaderBoardController.RankMode mode)
    {
        UILeaderBoardController b = Add<UILeaderBoardController>(name, parent);
        b.rankMode = mode;
        b.m_RankTop1 = BuildItemRank("Top1", b.transform);
        b.m_RankTop2 = BuildItemRank("Top2", b.transform);
        b.m_RankTop3 = BuildItemRank("Top3", b.transform);
        b.m_MyRank = BuildItemRank("MyRank", b.transform);
        b.m_LVRank = Go("LVRank", b.transform);
        b.m_PrefabItem = Resources.Load<ItemRankController>(ItemRank);
        b.m_PrefabItemTop = b.m_PrefabItem;
        b.m_PrefabItemBlank = Resources.Load<GameObject>(ItemRankBlank);
        return b;
    }

    static GameObject BuildPopupLeaderBoard()
    {
        GameObject root = Go("PopupLeaderBoard");
        PopupLeaderBoard p = root.AddComponent<PopupLeaderBoard>();
        p.m_UILeaderBoard = Panel("UILeaderBoard", root.transform);
        Transform ui = p.m_UILeaderBoard.transform;
        p.m_LbBtnClassic = Label("LbBtnClassic", Btn("BtnClassic", ui, p, "OnClickClassic").transform, "CLASSIC");
        p.m_LbBtnHanging = Label("LbBtnHanging", Btn("BtnHanging", ui, p, "OnClickHanging").transform, "DROP");
        p.m_RankClassic = BuildBoard("RankClassic", ui, UILeaderBoardController.RankMode.Classic);
        p.m_RankHanging = BuildBoard("RankHanging", ui, UILeaderBoardController.RankMode.HangingBall);
        p.m_BtnLoginFB = Btn("BtnRankLoginFB", ui, p, "OnClickLoginFB");
        Btn("BtnRankClose", ui, p, "OnClickClose");
        return root;
    }
}
