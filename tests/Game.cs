// Test helper: one game as the host runs it, from a clean engine, PlayerPrefs and data folder,
// with the server stand-in on a free loopback port; the log is captured.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public Host Host { get; private set; }
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "dunk-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    static readonly string[] Settings = { "GAME_DATA_DIR", "GAME_SERVER", "GAME_SERVER_CONFIG", "GAME_FB_USER", "GAME_FB_LOGIN", "GAME_SAFE_AREA" };

    // prefs are set before the start; sessions already played decide where the splash leads.
    public Game(int sessions = 1, Dictionary<string, object> prefs = null, Dictionary<string, string> settings = null)
    {
        foreach (string s in Settings) Environment.SetEnvironmentVariable(s, null);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Dir);
        if (settings != null) foreach (var s in settings) Environment.SetEnvironmentVariable(s.Key, s.Value);
        Engine.Reset();
        Application.persistentDataPath = Dir;
        PlayerPrefs.SetInt("count_session", sessions);
        if (prefs != null)
            foreach (var p in prefs)
            {
                if (p.Value is int) PlayerPrefs.SetInt(p.Key, (int)p.Value);
                else if (p.Value is float) PlayerPrefs.SetFloat(p.Key, (float)p.Value);
                else PlayerPrefs.SetString(p.Key, (string)p.Value);
            }
        PlayerPrefs.Save();
        Console.SetOut(log);
        Start();
    }

    // Starts the game (again) on the same data folder, as a second start of the app does.
    public void Start()
    {
        if (Host != null) Host.Dispose();
        Host = new Host();
        Do("wait 1.5");
    }

    public string Do(params string[] commands)
    {
        return string.Join("\n", commands.Select(c => Host.Execute(c)));
    }

    // From home: a classic game with a dunk at each speed, then the time out and the game over.
    public void Classic(params int[] speeds)
    {
        Do("click BtnPlay", "wait 1", "tap");
        foreach (int speed in speeds) Do("dunk " + speed, "wait 0.1");
    }

    public void TimeOut()
    {
        Do("wait 9.2");
    }

    public void GameOver(params int[] speeds)
    {
        Classic(speeds);
        TimeOut();
        Do("wait 2.5");
    }

    public string Screen { get { return Host.Execute("screen"); } }
    public string Log { get { return log.ToString(); } }
    public string Scene { get { return Engine.ActiveScene; } }

    public static Dictionary<string, object> Prefs(params object[] pairs)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i < pairs.Length; i += 2) d[(string)pairs[i]] = pairs[i + 1];
        return d;
    }

    // A player signed in on an earlier start: the game keeps the user in PlayerPrefs.
    public static Dictionary<string, object> LoggedIn(params object[] more)
    {
        Dictionary<string, object> d = Prefs(more);
        d["fb_id"] = "1000001";
        d["fb_name"] = "Test Player";
        return d;
    }

    public static string ConfigFile(string baseConfig = null, string adConfig = null)
    {
        string path = Path.Combine(Path.GetTempPath(), "dunk-config-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(path, "{\"base\":" + (baseConfig ?? "{\"score_show_rate\":{\"drop\":100,\"jump\":150},\"score_show_login\":{\"drop\":30,\"jump\":100},\"coin_show_x4\":{\"drop\":50,\"jump\":100},\"gameover_show_skin_offer\":5}")
            + ",\"ads\":" + (adConfig ?? "{\"admob_id\":{\"banner\":\"b\",\"interstitial\":\"i\"},\"audience_id\":{\"banner\":\"fb\",\"interstitial\":\"fi\"},\"freq_ad_full\":{\"home\":2,\"classic\":2,\"hanging\":3},\"freq_ad_video\":{\"home\":4,\"classic\":4,\"hanging\":6},\"admob_enable\":1}") + "}");
        return path;
    }

    public void Dispose()
    {
        Host.Dispose();
        Console.SetOut(console);
        foreach (string s in Settings) Environment.SetEnvironmentVariable(s, null);
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
