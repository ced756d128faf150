/*
 * Shows the player's avatar, coin count and a login button, and refreshes them whenever a login
 * succeeds or fails. Start subscribes to the login events and OnDestroy removes them.
 * UpdateCoinAllInstance pushes the stored coin total to every loaded instance with a short pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIUserInfoController : MonoBehaviour 
{
	public RemoteImage m_ImgAvatar;
	public Image m_ImgCoin;
	public Text m_LbCoin;
	public Button m_BtnLoginFB;

	void Start()
	{
		MyFacebookUtil.getInstance ().OnLoginSuccess += OnLoginFBSuccess;
		MyFacebookUtil.getInstance().OnLoginFail += OnLoginFBFail;
		UpdateUI ();
	}

	void OnDestroy()
	{
		MyFacebookUtil.getInstance ().OnLoginSuccess -= OnLoginFBSuccess;
		MyFacebookUtil.getInstance().OnLoginFail -= OnLoginFBFail;
	}

    public static void UpdateCoinAllInstance()
    {
        int coin = GameConfig.GetCoin();
        // Only loaded, active instances are found, so hidden panels pick up the total through
        // their own UpdateUI later.
        UIUserInfoController[] listUIUserInfo = FindObjectsOfType<UIUserInfoController>();
        foreach (UIUserInfoController uiUserInfo in listUIUserInfo)
        {
            uiUserInfo.UpdateCoin(coin, true);
        }
    }

	public void UpdateUI()
	{
		// The login button stays visible only while the stored user name is empty.
		this.m_BtnLoginFB.gameObject.SetActive (MyFacebookUtil.GetFBUserInfo ().m_FBName.Equals (string.Empty));
		this.UpdateAvatar ();
		this.UpdateCoin ();
	}

	public void UpdateAvatar()
	{
		string urlPhoto = MyFacebookUtil.GetFBUserInfo ().getAvatarURL ();
		// An empty avatar URL leaves the current image in place.
		if (!urlPhoto.Equals (string.Empty)) {
			m_ImgAvatar.LoadImageFromURL (urlPhoto);
		}
	}

	public void UpdateCoin()
	{
		this.UpdateCoin (GameConfig.GetCoin ());
	}

	public void UpdateCoin(int coin, bool anim = false)
	{
		this.m_LbCoin.text = "" + coin;

		if (anim) {
			this.ScaleUp ();
			// ScaleDown is scheduled 0.05 s after the 0.1 s grow to 1.5 begins, and then scales
			// the label and icon back to 1 over 0.1 s.
			Invoke ("ScaleDown", 0.05f);
		}
	}

	void ScaleUp()
	{
		iTween.ScaleTo (m_LbCoin.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 0.1f);
		iTween.ScaleTo (m_ImgCoin.gameObject, new Vector3 (1.5f, 1.5f, 1.5f), 0.1f);
	}

	void ScaleDown()
	{
		iTween.ScaleTo (m_LbCoin.gameObject, new Vector3 (1f, 1f, 1f), 0.1f);
		iTween.ScaleTo (m_ImgCoin.gameObject, new Vector3 (1f, 1f, 1f), 0.1f);
	}

	public void OnClickLoginFB()
	{
		SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        // The event label appends the active scene name, e.g. Login_FB followed by Home in a scene
        // named Home.
        MyTracker.getInstance().TrackEvent("Click_Login_FB", "Login_FB" + SceneManager.GetActiveScene().name, 1f);
		MyFacebookUtil.getInstance ().DoLoginFB ();
	}

	void OnLoginFBSuccess(FBUserInfo fbUserInfo)
	{
		this.UpdateUI ();
	}

	void OnLoginFBFail(string error)
	{
		this.UpdateUI ();
	}
}
