// Stand-in for the Facebook sign-in SDK (Facebook.Unity): no service is reached. Login succeeds as
// the user that GAME_FB_USER names ("id:name", default 1000001:Test Player), or fails with an error
// when GAME_FB_LOGIN=fail; /me answers that user's name, the picture a blank texture, a share a post id.
// As the SDK keeps its access token until a logout, a sign-in is remembered in facebook-token.txt in
// the data folder (the user id, then the permissions, a line each) and FB.Init of a later start
// restores it; a failed sign-in removes it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IShareResult : IResult { string PostId { get; } }

    class Result : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; } = "";
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
        public string PostId { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
        public override string ToString() { return "AccessToken(" + UserId + ")"; }
    }

    public static class FB
    {
        static int posts;
        static FB() { Engine.Resetting += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        public static string AppId { get { return "standin-app"; } }
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
        static string TokenFile { get { return Path.Combine(Application.persistentDataPath, "facebook-token.txt"); } }

        static string[] User()
        {
            string user = Environment.GetEnvironmentVariable("GAME_FB_USER");
            if (string.IsNullOrEmpty(user) || user.IndexOf(':') < 1) user = "1000001:Test Player";
            return user.Split(new[] { ':' }, 2);
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (File.Exists(TokenFile))
            {
                string[] lines = File.ReadAllLines(TokenFile);
                AccessToken.CurrentAccessToken = new AccessToken { UserId = lines[0], Permissions = new List<string>(lines).GetRange(1, lines.Length - 1) };
            }
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var result = new Result();
            if (Environment.GetEnvironmentVariable("GAME_FB_LOGIN") == "fail")
            {
                AccessToken.CurrentAccessToken = null;
                if (File.Exists(TokenFile)) File.Delete(TokenFile);
                result.Error = "Login failed: the sign-in service refused the test user";
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken { UserId = User()[0], Permissions = new List<string>(permissions) };
                result.AccessToken = AccessToken.CurrentAccessToken;
                Directory.CreateDirectory(Application.persistentDataPath);
                var lines = new List<string> { AccessToken.CurrentAccessToken.UserId };
                lines.AddRange(AccessToken.CurrentAccessToken.Permissions);
                File.WriteAllLines(TokenFile, lines);
            }
            Debug.Log("[facebook] login " + (result.Error == null ? "as " + User()[0] : "failed"));
            if (callback != null) callback(result);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            var result = new Result();
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (query.StartsWith("/me/picture")) result.Texture = new Texture2D(128, 128);
            else if (query == "/me")
            {
                string[] user = User();
                result.ResultDictionary["id"] = user[0];
                result.ResultDictionary["name"] = user[1];
                result.RawResult = "{\"id\":\"" + user[0] + "\",\"name\":\"" + user[1].Replace("\"", "\\\"") + "\"}";
            }
            else result.Error = "Unknown query " + query;
            if (callback != null) callback(result);
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            var result = new Result();
            if (!IsLoggedIn) result.Error = "Not logged in";
            else result.PostId = "post-" + (++posts);
            Debug.Log("[facebook] share " + contentURL + ": " + (result.Error ?? result.PostId));
            if (callback != null) callback(result);
        }
    }
}
