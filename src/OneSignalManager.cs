/*
 * Persistent singleton that starts the OneSignal SDK and keeps the server informed of this
 * device's push id. At startup it resubmits a stored id that is not yet marked as saved. When the
 * subscription changes, it stores the new id and submits it together with the previous one.
 * Received and opened notifications are accepted but ignored.
 */
using OneSignalPush.MiniJSON;
using System;
using UnityEngine;
using UnityEngine.UI;

public class OneSignalManager : MonoBehaviour {
	string APP_ID = "YOUR_ONESIGNAL_APP_ID";
	public static OneSignalManager instance;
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
	
	public static OneSignalManager getInstance()
	{
		if(instance == null)
		{
			GameObject go = Instantiate(new GameObject());
			go.name = "OneSignalManager";
			go.AddComponent<OneSignalManager>();
			instance = go.GetComponent<OneSignalManager>();
		}
		return instance;
	}
	
	// Use this for initialization
    void Start()
    {
		OneSignal.StartInit(APP_ID, null)
		.HandleNotificationReceived(HandleNotificationReceived)
		.HandleNotificationOpened(HandleNotificationOpened) 
		.EndInit();
		// Notifications that arrive while the game is in focus are shown as normal system
		// notifications.
		OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

		OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;
		
		string oneSignalID = GameConfig.GetOneSignalUserID();
		// Skipped when no id is stored yet; in that case the subscription observer handles the
		// first id.
		if(!GameConfig.IsSaveOneSignalID() && !oneSignalID.Equals(string.Empty)){
			APIConfig.getInstance().DoSubmitKeyPush("", oneSignalID, (RequestResult requestResult)=>{});
		}
    }
	
	void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges) {
		Debug.Log("stateChanges: " + stateChanges);
		Debug.Log("stateChanges.to.userId: " + stateChanges.to.userId);
		Debug.Log("stateChanges.to.pushToken: " + stateChanges.to.pushToken);
		Debug.Log("stateChanges.to.subscribed: " + stateChanges.to.subscribed);
		
		var state = OneSignal.GetPermissionSubscriptionState();
    	string pushToken = state.subscriptionStatus.pushToken;
		Debug.Log("One signal push token: " + pushToken);
		
		// The old id must be read before SaveOneSignalUserID overwrites it, so that both ids are
		// sent in the request.
		string oldID = GameConfig.GetOneSignalUserID();
		string newID = stateChanges.to.userId;
		GameConfig.SaveOneSignalUserID(newID);
		APIConfig.getInstance().DoSubmitKeyPush(oldID, newID, (RequestResult requestResult)=>{});
	}
	
	private void HandleNotificationReceived(OSNotification notification) {
	}
	
	private static void HandleNotificationOpened(OSNotificationOpenedResult result) {
	}
}
