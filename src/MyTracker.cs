/*
 * Persistent singleton that checks Firebase dependencies at startup and, once they are available,
 * turns on analytics collection. TrackEvent and TrackScreen silently drop anything sent before
 * that asynchronous check completes or after it fails.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;
using UnityEngine.UI;

public class MyTracker : MonoBehaviour {
	public static MyTracker instance;
	private const int kMaxLogSize = 16382;
  	private Firebase.DependencyStatus dependencyStatus =
	    Firebase.DependencyStatus.UnavailableOther;
	private string logText = "";
	private bool firebaseInitialized = false;
	
	private void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
	}

	public static MyTracker getInstance()
	{
		if(instance == null)
		{
			GameObject go = new GameObject();
			go.name = "MyTracker";
			go.AddComponent<MyTracker>();
			instance = go.GetComponent<MyTracker>();
		}
		return instance;
	}
	
	void Start () {
		InitializeFirebase();
	}
	
	void InitializeFirebase() {
	    // The continuation may run on another thread, so firebaseInitialized becomes true some
	    // time after Start has returned.
	    Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
	      dependencyStatus = task.Result;
	      if (dependencyStatus == Firebase.DependencyStatus.Available) {
	        Debug.Log("Enabling data collection.");
	        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

	        // Set a flag here for indicating that your project is ready to use Firebase.
	        firebaseInitialized = true;
	      } else {
	        Debug.LogError(
	          "Could not resolve all Firebase dependencies: " + dependencyStatus);
	      }
	    });
  	}
	
	/// <summary>
	/// The value defaults to 1 and is logged as a single numeric parameter named paramsName.
	/// </summary>
	public void TrackEvent(string eventName, string paramsName, float paramsValue = 1){
		if(!firebaseInitialized){
			return;
		}
		FirebaseAnalytics.LogEvent(eventName, paramsName, paramsValue);
	}
	
	public void TrackScreen(string screenName){
		if(!firebaseInitialized){
			return;
		}
		// The screen name is also passed as the screen class.
		FirebaseAnalytics.SetCurrentScreen(screenName, screenName);
	}
}
