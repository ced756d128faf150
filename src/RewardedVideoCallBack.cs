/*
 * Subscribes an empty handler to the rewarded video's reward event for this object's lifetime.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class RewardedVideoCallBack : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (AdmobController.instance.rewardBasedVideo != null)
		{
			AdmobController.instance.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
		}
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
	}

	void OnDestroy() {
		// getInstance creates a controller object if none exists.
		if (AdmobController.getInstance().rewardBasedVideo!=null) {
			AdmobController.getInstance().rewardBasedVideo.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
		}
	}
}
