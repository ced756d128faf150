/*
 * Fills one leaderboard row from an ObjRank with the name, score, rank tag and remotely loaded
 * avatar. It tints the name when the row belongs to the logged-in Facebook user whose id is stored
 * locally, and a null rank hides the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemRankController : MonoBehaviour {
	public ObjRank m_ObjRank;
	public Text m_LbName;
	public Text m_LbScore;
	public RemoteImage m_ImgAvatar;
	public RankNumberTag m_RankTag;
	private Color m_ColorOrigin = new Color(224/255f, 224/255f, 224/255f);
	private Color m_ColorHighlight = new Color(248/255f, 194/255f, 83/255f);
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// Setting the local Y scale to 0 as well as deactivating the object flattens the row. A
	/// non-null rank restores scale 1 before the fields are filled.
	/// </summary>
	public void UpdateUI(ObjRank rank){
		m_ObjRank = rank;
		if(m_ObjRank == null){
			transform.localScale = new Vector3(1, 0, 1);
			gameObject.SetActive(false);
			return;
		}else{
			transform.localScale = new Vector3(1, 1, 1);
			gameObject.SetActive(true);
		}
		
		m_LbName.text = m_ObjRank.m_UserInfo.m_FBName;
		m_LbScore.text = "" + m_ObjRank.m_Score;
		m_RankTag.UpdateRank(m_ObjRank.m_Rank);
		m_ImgAvatar.LoadImageFromURL(m_ObjRank.m_UserInfo.getAvatarURL());
		
		// The id comparison runs before the login check, so m_UserInfo.m_FBID must not be null.
		// When nobody is logged in, the name keeps the default colour.
		if(m_ObjRank.m_UserInfo.m_FBID.Equals(MyFacebookUtil.GetFBUserInfo().m_FBID) && MyFacebookUtil.IsLoginFB()){
			m_LbName.color = m_ColorHighlight;
		}else{
			m_LbName.color = m_ColorOrigin;
		}
	}
}
