// Stand-in for the Firebase analytics SDK (Firebase, Firebase.Analytics): dependencies are always
// available, and each analytics call is printed as one line instead of being sent.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool enabled) { Debug.Log("[analytics] collection " + (enabled ? "on" : "off")); }
        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            Debug.Log("[analytics] event " + name + " " + parameterName + "=" + parameterValue);
        }
        public static void SetCurrentScreen(string screenName, string screenClass) { Debug.Log("[analytics] screen " + screenName); }
    }
}
