/// <summary>
/// Holds a user's ID and name, both empty by default; the avatar address is built from the ID, or
/// empty when the ID is empty.
/// </summary>
public class FBUserInfo {
    public string m_FBID;
    public string m_FBName;

    public FBUserInfo() {
        m_FBID = string.Empty;
        m_FBName = string.Empty;
    }

    public string getAvatarURL() {
        string avatarURL = "http://graph.facebook.com/" + m_FBID + "/picture?type=square&height=128&width=128";
        if (m_FBID.Equals(string.Empty)) return string.Empty;
        return avatarURL;
    }
}
