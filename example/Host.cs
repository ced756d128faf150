// The host: does the engine's part for the game. It starts the game server stand-in, registers
// the scenes and prefabs, loads the splash scene and takes typed commands for touches, clicks and
// the ball's physics, stepping the frame loop in game time.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DigitalRuby.LightningBolt;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;

public sealed class Host : IDisposable
{
    public const string Commands = "wait SECONDS, tap, click NAME, drag PIXELS, dunk SPEED, bound left|right, screen, quit";
    public readonly GameServer Server;

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    // Settings come from the environment variables that the README lists.
    public Host()
    {
        Engine.Reset();
        Application.persistentDataPath = Setting("GAME_DATA_DIR",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dunk-game"));
        string[] size = Setting("GAME_SCREEN", "1080x1920").Split('x');
        Screen.width = int.Parse(size[0]);
        Screen.height = int.Parse(size[1]);
        float[] safe = Setting("GAME_SAFE_AREA", "0,0," + Screen.width + "," + Screen.height).Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        Screen.safeArea = new Rect(safe[0], safe[1], safe[2], safe[3]);
        string server = Setting("GAME_SERVER", null);
        if (server == null)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "GameServer");
            Server = new GameServer(Setting("GAME_SERVER_PLAYERS", Path.Combine(folder, "players.json")),
                Setting("GAME_SERVER_CONFIG", Path.Combine(folder, "config.json")), int.Parse(Setting("GAME_SERVER_PORT", "0")));
            Server.Start();
            server = "http://127.0.0.1:" + Server.Port;
        }
        Environment.SetEnvironmentVariable("http_proxy", server);
        Console.WriteLine("[host] data " + Application.persistentDataPath + ", screen " + Screen.width + "x" + Screen.height + ", game server " + server);
        Prefabs.Register();
        Scenes.Register();
        Engine.LoadScene(SceneConfig.SCENE_SPLASH);
    }

    public void Dispose()
    {
        if (Server != null) Server.Dispose();
    }

    public string Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg = words.Length > 1 ? words[1].Trim() : "";
        string result = null;
        // Input arrives within a frame, after the frame's Start calls; the frame then runs to its end.
        switch (words[0])
        {
            case "wait":
                float seconds = float.Parse(arg, CultureInfo.InvariantCulture);
                Engine.Run(seconds);
                return "waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s";
            case "tap": Engine.Step(() => result = Tap()); break;
            case "click": Engine.Step(() => result = Click(arg)); break;
            case "drag": Engine.Step(() => result = Drag(float.Parse(arg, CultureInfo.InvariantCulture))); break;
            case "dunk": Engine.Step(() => result = Dunk(float.Parse(arg, CultureInfo.InvariantCulture))); break;
            case "bound": Engine.Step(() => result = Bound(arg)); break;
            case "screen": return Describe();
            case "quit": return "bye";
            default: return "unknown command '" + line.Trim() + "'; commands: " + Commands;
        }
        return result;
    }

    static GameObject Active<T>(string name) where T : Component
    {
        return Engine.Objects.LastOrDefault(go => (name == null || go.name == name) && go.activeInHierarchy && go.GetComponent<T>() != null);
    }

    static string Tap()
    {
        GameObject trigger = Active<Button>("TouchTrigger");
        if (trigger == null) return "nothing takes a touch here";
        trigger.GetComponent<Button>().onClick.Invoke();
        return "tapped";
    }

    static string Click(string name)
    {
        GameObject go = Active<Button>(name) ?? Active<Toggle>(name);
        if (go == null)
            return Engine.Objects.Any(o => o.name == name && (o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null))
                ? name + " is hidden: it can't be clicked" : "no button or toggle " + name;
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null)
        {
            toggle.isOn = !toggle.isOn;
            return name + " is now " + (toggle.isOn ? "on" : "off");
        }
        Button button = go.GetComponent<Button>();
        if (!button.interactable) return name + " is not interactable";
        button.onClick.Invoke();
        return "clicked " + name;
    }

    static string Drag(float pixels)
    {
        GameObject go = Active<ScrollRect>(null);
        if (go == null) return "nothing to drag here";
        ScrollRect scroll = go.GetComponent<ScrollRect>();
        DragEvents drag = go.GetComponent<DragEvents>();
        if (drag != null) drag.onBeginDrag.Invoke();
        scroll.content.position += new Vector3(pixels, 0, 0);
        scroll.onValueChanged.Invoke(new Vector2(scroll.content.position.x / Screen.width, 0));
        if (drag != null) drag.onEndDrag.Invoke();
        return "dragged " + pixels.ToString(CultureInfo.InvariantCulture) + " px";
    }

    // The ball falls through the current hoop, reported to the hoop's two trigger zones as the
    // physics engine reports it: into the top, into the bottom, out of the top, out of the bottom.
    static string Dunk(float speed)
    {
        GameObject ball = GameObject.FindGameObjectWithTag(GameTags.Ball);
        if (ball == null) return "no ball in play";
        BallHangingController hanging = ball.transform.parent != null ? ball.transform.parent.GetComponent<BallHangingController>() : null;
        if (hanging != null && hanging.m_Rope.activeSelf) return "the ball is still hanging: tap to drop it";
        DunkManager hoop = UnityEngine.Object.FindObjectsOfType<DunkManager>().LastOrDefault(d => d.m_IsActive);
        if (hoop == null) return "no hoop in play";
        ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -speed);
        Collider2D body = ball.GetComponent<Collider2D>();
        GameObject top = hoop.m_DunkHitDetect.m_DetectTop.gameObject, bottom = hoop.m_DunkHitDetect.m_DetectBottom.gameObject;
        top.SendMessage("OnTriggerEnter2D", body);
        bottom.SendMessage("OnTriggerEnter2D", body);
        top.SendMessage("OnTriggerExit2D", body);
        bottom.SendMessage("OnTriggerExit2D", body);
        return "the ball fell through the hoop at speed " + speed.ToString(CultureInfo.InvariantCulture);
    }

    // The ball flies out over a side bound, reported to the ball as the physics engine reports it.
    static string Bound(string side)
    {
        GameObject ball = GameObject.FindGameObjectWithTag(GameTags.Ball);
        GameObject bound = GameObject.Find(side == "left" ? "Bound_Left" : "Bound_Right");
        if (ball == null || bound == null) return "no ball or bound here";
        Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
        float speed = Math.Max(Math.Abs(body.velocity.x), 1f);
        body.velocity = new Vector2(side == "left" ? -speed : speed, body.velocity.y);
        float before = ball.transform.position.x;
        ball.SendMessage("OnTriggerEnter2D", bound.GetComponent<Collider2D>());
        return string.Format(CultureInfo.InvariantCulture, "the ball crossed {0}: x {1:F2} -> {2:F2}", bound.name, before, ball.transform.position.x);
    }

    // What a player sees: every active text, button, toggle, slider and image, by object path,
    // then the world's effects.
    static string Describe()
    {
        var sb = new StringBuilder("scene " + Engine.ActiveScene);
        foreach (GameObject root in Engine.Objects.Where(o => o.transform.parent == null)) Describe(root, root.name, sb);
        Camera cam = Camera.main;
        if (cam != null) sb.AppendFormat(CultureInfo.InvariantCulture, "\nworld: camera size {0:F2}", cam.orthographicSize);
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            if (go.name.StartsWith("Bound_") || go.name == "Ground" || go.name == "Top")
                sb.AppendFormat(CultureInfo.InvariantCulture, "\nworld: {0} at {1}", go.name, go.transform.position);
            if (go.CompareTag(GameTags.Ball) || go.GetComponent<BallShadow>() != null)
                sb.AppendFormat(CultureInfo.InvariantCulture, "\nworld: {0} at {1}", go.name, go.transform.position);
            BallController ball = go.GetComponent<BallController>();
            if (ball != null && ball.m_BallSkin != null) sb.Append(" skin " + ball.m_BallSkin.m_SkinName);
            ParticleSystem particles = go.GetComponent<ParticleSystem>();
            if (particles != null && particles.isPlaying) sb.Append("\nworld: " + go.name + " playing");
            LightningBoltScript bolt = go.GetComponent<LightningBoltScript>();
            if (bolt != null && !bolt.ManualMode) sb.Append("\nworld: " + go.name + " striking");
            CameraControl shake = go.GetComponent<CameraControl>();
            if (shake != null && (bool)typeof(CameraControl).GetField("_isShaking", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shake))
                sb.Append("\nworld: camera shaking");
            NetController net = go.GetComponent<NetController>();
            if (net != null) sb.Append("\nworld: net " + go.GetComponent<UnityEngine.Renderer>().material.name);
            RectTransform rect = go.GetComponent<CanvasHelper>() != null ? go.GetComponent<RectTransform>() : null;
            if (rect != null) sb.Append("\nworld: safe area anchors " + rect.anchorMin + " - " + rect.anchorMax);
        }
        return sb.ToString();
    }

    static void Describe(GameObject go, string path, StringBuilder sb)
    {
        if (!go.activeInHierarchy) return;
        Text text = go.GetComponent<Text>();
        if (text != null && text.text != "") sb.Append("\n" + path + " \"" + text.text + "\"");
        if (go.GetComponent<Button>() != null) sb.Append("\n" + path + " [button]");
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) sb.Append("\n" + path + " [toggle " + (toggle.isOn ? "on" : "off") + "]");
        Slider slider = go.GetComponent<Slider>();
        if (slider != null) sb.Append("\n" + path + string.Format(CultureInfo.InvariantCulture, " [slider {0:F0}]", slider.value));
        Image image = go.GetComponent<Image>();
        if (image != null && image.enabled && image.overrideSprite != null && go.GetComponent<Button>() == null)
            sb.Append("\n" + path + " <" + image.overrideSprite.name + ">" + (image.fillAmount < 1f ? string.Format(CultureInfo.InvariantCulture, " fill {0:F2}", image.fillAmount) : ""));
        Animator animator = go.GetComponent<Animator>();
        if (animator != null && animator.lastPlayed != null) sb.Append("\n" + path + " {" + animator.lastPlayed + "}");
        foreach (Transform child in go.transform) Describe(child.gameObject, path + "/" + child.gameObject.name, sb);
    }
}
