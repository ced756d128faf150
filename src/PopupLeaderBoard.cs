/*
 * Leaderboard popup with two tabs, classic and hanging, each backed by a UILeaderBoardController.
 * Show redraws both lists, asks RankManager to load both modes, and toggles the login button by
 * the stored login state. ShowRank switches which tab is visible and highlighted. While the popup
 * exists it listens for Facebook login success, so the login button hides after logging in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupLeaderBoard : MonoBehaviour {
	public Text m_LbBtnClassic;
	public Text m_LbBtnHanging;
	public UILeaderBoardController m_RankClassic;
	public UILeaderBoardController m_RankHanging;
	public Button m_BtnLoginFB;
	public GameObject m_UILeaderBoard;
	
	// Use this for initialization
	void Start () {
		// OnDestroy removes this handler; otherwise the persistent Facebook singleton would keep
		// calling UpdateUI on a destroyed popup.
		MyFacebookUtil.getInstance().OnLoginSuccess += UpdateUI;
	}
	
	void OnDestroy(){
		MyFacebookUtil.getInstance().OnLoginSuccess -= UpdateUI;
	}
	
	/// <summary>
	/// Opens on the hanging tab regardless of the current game mode.
	/// </summary>
	public void ShowRankDefault(){
		ShowRank(GameConfig.MODE_HANGING);
		Show();
	}
	/// <summary>
	/// Returns a popup already found in the scene, otherwise instantiates the prefab from Resources
	/// and names it.
	/// </summary>
	public static PopupLeaderBoard CreateInstance(){
		PopupLeaderBoard popup = FindObjectOfType<PopupLeaderBoard>();
		if(popup == null){
			popup = Instantiate(Resources.Load<PopupLeaderBoard>("Prefabs/UI/PopupLeaderBoard"));
			popup.gameObject.name = "PopupLeaderBoard";
		}
		return popup;
	}

	public void Show(){
		MyTracker.getInstance().TrackScreen("LeaderBoard");
		m_UILeaderBoard.gameObject.SetActive(true);
		// Both lists are redrawn before new ranks are requested, so the popup is filled even
		// before the requests finish.
		m_RankHanging.OnLoadRankSuccess(GameConfig.MODE_HANGING);
		m_RankClassic.OnLoadRankSuccess(GameConfig.MODE_CLASSIC);
		RankManager.getInstance().LoadRank(GameConfig.MODE_HANGING);
		RankManager.getInstance().LoadRank(GameConfig.MODE_CLASSIC);
		m_BtnLoginFB.gameObject.SetActive(!MyFacebookUtil.IsLoginFB());
	}
	
	public void Hide(){
		// Closing reports the active scene's name as the current screen again, replacing the
		// LeaderBoard screen tracked in Show.
		MyTracker.getInstance().TrackScreen(SceneManager.GetActiveScene().name);
		m_UILeaderBoard.gameObject.SetActive(false);
	}
	
	public void ShowRankCurrentMode(){
		ShowRank(ApplicationConfig.getInstance().m_GameMode);
		Show();
	}
	
	public void UpdateUI(FBUserInfo user){
		m_BtnLoginFB.gameObject.SetActive(!MyFacebookUtil.IsLoginFB());
	}
	
	public void OnClickClose(){
		SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
		Hide();
	}
	
	public void OnClickLoginFB(){
		SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
		MyTracker.getInstance().TrackEvent("Home_ClickButton", "Login_FB_Leaderboard", 1);
		MyFacebookUtil.getInstance().DoLoginFB();
	}
	
	public void OnClickClassic(){
		SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
		MyTracker.getInstance().TrackEvent("LeaderBoard_Click", "Rank_Classic", 1);
		ShowRank(GameConfig.MODE_CLASSIC);
	}
	
	public void OnClickHanging(){
		SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick);
		MyTracker.getInstance().TrackEvent("LeaderBoard_Click", "Rank_Drop", 1);
		ShowRank(GameConfig.MODE_HANGING);
	}
	
	/// <summary>
	/// Any mode other than MODE_CLASSIC shows the hanging tab. The active tab's label is white and
	/// the other gray, and only the active list is redrawn.
	/// </summary>
	public void ShowRank(int gameMode){
		if(gameMode == GameConfig.MODE_CLASSIC){
			m_RankClassic.gameObject.SetActive(true);
			m_LbBtnClassic.color = Color.white;
			m_RankHanging.gameObject.SetActive(false);
			m_LbBtnHanging.color = Color.gray;
			m_RankClassic.OnLoadRankSuccess(GameConfig.MODE_CLASSIC);
		}else{
			m_RankClassic.gameObject.SetActive(false);
			m_LbBtnClassic.color = Color.gray;
			m_RankHanging.gameObject.SetActive(true);
			m_LbBtnHanging.color = Color.white;
			m_RankHanging.OnLoadRankSuccess(GameConfig.MODE_HANGING);
		}
	}
}
