using UnityEngine;
using UnityEngine.UI;

public class CompetitorController : MonoBehaviour {

    public ObjRank m_RankInfo;

    public Text m_LbUserName;
    public Text m_LbScore;

    public RemoteImage m_ImgAvatar;
	public Image m_ImgDelete;

    public bool m_IsDefeated;
    public bool m_IsActive;

    public UnityEngine.Animation m_Anim;
    
    // Use this for initialization
    void Start () {
        m_Anim = GetComponent<UnityEngine.Animation>();

        if (m_RankInfo == null) {
            UpdateUserInfo(new ObjRank());
        }
	}

    public void UpdateUserInfo(ObjRank objRank) {
        m_RankInfo = objRank;
        if (m_RankInfo == null) {
            m_RankInfo = new ObjRank();
        }

        m_ImgAvatar.LoadImageFromURL(m_RankInfo.m_UserInfo.getAvatarURL());

        m_LbUserName.text = m_RankInfo.m_UserInfo.m_FBName;

        UpdateScore(m_RankInfo.m_Score);
    }

    public void UpdateUserInfo() {
        
        m_ImgAvatar.LoadImageFromURL(m_RankInfo.m_UserInfo.getAvatarURL());

        m_LbUserName.text = m_RankInfo.m_UserInfo.m_FBName;

        UpdateScore(m_RankInfo.m_Score);
    }
    public void UpdateScore(int score) {
        m_RankInfo.m_Score = score;
        m_LbScore.text = "" + score;
    }

    public void AnimDefeated() {
        if (!m_IsActive) {
            return;
        }
        m_IsActive = false;
        Invoke("Hide", 1);
        m_IsDefeated = true;
        m_ImgDelete.gameObject.SetActive(true);
    }

    void Hide() {
        if (m_Anim == null) {
            m_Anim = GetComponent<UnityEngine.Animation>();
        }
        CancelInvoke();
        m_Anim.Stop();
        m_Anim.Play("HideCompetitor");
    }

    public void AnimShow() {
        if (!m_IsActive) {
            return;
        }
        if (m_Anim == null) {
            m_Anim = GetComponent<UnityEngine.Animation>();
        }
        CancelInvoke();
        m_Anim.Stop();
        m_Anim.Play("ShowCompetitor");
        m_IsDefeated = false;
        m_ImgDelete.gameObject.SetActive(false);
    }

    public void AnimShowWithDelay(float delay) {
        Invoke("AnimShow", delay);
    }
    
}
