/*
 * Shows the cached user's name and avatar, or a login button when no user ID is cached, and
 * refreshes that view whenever MyFacebookUtil reports a successful login.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBUserUI : MonoBehaviour {
    public Text m_LbUserName;
    public RemoteImage m_ImgAvatar;
    public Button m_BtnLogin;

    // Use this for initialization
    void Start () {
        LoadFBUserInfoFromCache();
        MyFacebookUtil.getInstance().OnLoginSuccess += OnLoginSuccess;
        m_BtnLogin.onClick.AddListener(OnClickLogin);
    }

    private void OnDestroy() {
        // Unsubscribing keeps the shared MyFacebookUtil instance from calling back into a
        // destroyed UI.
        MyFacebookUtil.getInstance().OnLoginSuccess -= OnLoginSuccess;
    }

    void OnClickLogin() {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
        MyFacebookUtil.getInstance().DoLoginFB();
    }

    /// <summary>
    /// The passed user is ignored; the view is rebuilt from the cache.
    /// </summary>
    void OnLoginSuccess(FBUserInfo user) {
        LoadFBUserInfoFromCache();
    }

    private void LoadFBUserInfoFromCache() {
        FBUserInfo user = MyFacebookUtil.GetFBUserInfo();
        m_LbUserName.text = user.m_FBName;
        // Hidden up front, then shown again only in the empty-ID branch.
        m_BtnLogin.gameObject.SetActive(false);
        if (!user.m_FBID.Equals(string.Empty)) {
            m_BtnLogin.gameObject.SetActive(false);
            m_LbUserName.gameObject.SetActive(true);
            m_ImgAvatar.gameObject.SetActive(true);
            m_ImgAvatar.LoadImageFromURL(user.getAvatarURL());
        } else {
            m_LbUserName.gameObject.SetActive(false);
            m_ImgAvatar.gameObject.SetActive(false);
            m_BtnLogin.gameObject.SetActive(true);
        }
    }
}
