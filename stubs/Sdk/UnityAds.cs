// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): no ads are fetched. Initialize makes
// a placement ready; Show plays it at once and answers Finished; a placement that isn't ready fails.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static readonly HashSet<string> ready = new HashSet<string>();

        static Advertisement() { Engine.Resetting += ready.Clear; }

        public static void Initialize(string placementId)
        {
            ready.Add(placementId);
            Debug.Log("[unityads] " + placementId + " ready");
        }

        public static bool IsReady(string placementId) { return ready.Contains(placementId); }

        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ready.Contains(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("[unityads] " + placementId + " shown: " + result);
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }
    }
}
