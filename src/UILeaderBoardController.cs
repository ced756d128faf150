/*
 * Fills a leaderboard view for one game mode whenever RankManager reports loaded ranks. The top
 * three entries go to podium slots, later entries go to reusable list items, and the player's own
 * rank goes to a separate row. Start subscribes to the load event and OnDestroy removes the
 * handler, so the two must stay paired.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILeaderBoardController : MonoBehaviour 
{
	public ItemRankController m_RankTop1;
	public ItemRankController m_RankTop2;
	public ItemRankController m_RankTop3;
	public ItemRankController m_MyRank;
	public GameObject m_LVRank;
	public ItemRankController m_PrefabItemTop;
	public ItemRankController m_PrefabItem;
	public GameObject m_PrefabItemBlank;
	public GameObject m_ItemEnd;

	public List<ObjRank> m_ListData; 

    private int m_GameMode = GameConfig.MODE_CLASSIC;

    public enum RankMode { Classic, HangingBall };
    public RankMode rankMode = RankMode.Classic;

    void Start()
    {
        if (rankMode == RankMode.Classic)
        {
            m_GameMode = GameConfig.MODE_CLASSIC;
        }
        else
        {
            m_GameMode = GameConfig.MODE_HANGING;
        }
		RankManager.getInstance().m_OnLoadRankSuccess += OnLoadRankSuccess;
		m_MyRank.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
		RankManager.getInstance().m_OnLoadRankSuccess -= OnLoadRankSuccess;
    }

    public void OnLoadRankSuccess(int game_mode)
    {
        if (rankMode == RankMode.Classic)
        {
            m_GameMode = GameConfig.MODE_CLASSIC;
        }
        else
        {
            m_GameMode = GameConfig.MODE_HANGING;
        }

        // RankManager raises one event for both modes, so each board drops loads that are not for
        // its own mode.
        if (game_mode != m_GameMode)
        {
            return;
        }
        if (game_mode == GameConfig.MODE_CLASSIC)
        {
            UpdateUIRank(RankManager.getInstance().m_ListRankClassic,
                RankManager.getInstance().m_MyRankClassic);
        }
        else
        {
            UpdateUIRank(RankManager.getInstance().m_ListRankHanging,
                RankManager.getInstance().m_MyRankHanging);
        }

    }
	
	public void UpdateUIRank(List<ObjRank> list, ObjRank myRank)
	{
		m_ListData = list;
		if (m_ListData == null) {
			m_ListData = new List<ObjRank> ();
		}

		ItemRankController[] items = m_LVRank.GetComponentsInChildren<ItemRankController> ();

        // update my rank
		if ((myRank == null) 
			|| (myRank.m_Rank <= m_ListData.Count)
			|| (myRank.m_UserInfo.m_FBID.Equals(string.Empty)) 
			|| (!MyFacebookUtil.IsLoginFB())
        )
        {
			// The own-rank row is hidden in four cases: there is no rank; the rank already falls
			// within the list, e.g. rank 8 of a 10-entry list; the ID is empty; or the player is
			// not logged in. The null test comes first, so the later tests never read a null rank.
			m_MyRank.gameObject.SetActive(false);
        }
        else
        {
			m_MyRank.gameObject.SetActive(true);
			m_MyRank.UpdateUI(myRank);
        }

		// List items stand for entries from index 3 on, and existing children are reused first.
		// With 10 entries and 4 children, i runs from 3 to 9, reusing 4 items and creating 3. With
		// 5 entries and 4 children, i runs from 3 to 6 and the last two items get null data.
		for (int i = 3; i < Mathf.Max(m_ListData.Count, items.Length + 3) /* End Item */; i++) {

			ObjRank objRank = null; 
			if (i < m_ListData.Count) {
				objRank = m_ListData [i];
			}

			// Instantiate item 
			ItemRankController itemRank;
			if (i - 3 < items.Length) {
				itemRank = items [i - 3];
			} else {
				itemRank = Instantiate(m_PrefabItem);
				itemRank.transform.parent = m_LVRank.transform;
			}

			itemRank.UpdateUI (objRank);
		}

		// The blank end item is recreated after the loop so it is parented last, after the ranked
		// items.
		Destroy (this.m_ItemEnd);
		m_ItemEnd = Instantiate (m_PrefabItemBlank);
		m_ItemEnd.transform.parent = m_LVRank.transform;


		// Each podium slot is shown only when the list has that rank, so fewer than three entries
		// hide the missing slots.
		if (m_ListData.Count >= 3) {
			m_RankTop3.gameObject.SetActive (true);
			m_RankTop3.UpdateUI (m_ListData [2]);
		} else {
			m_RankTop3.gameObject.SetActive (false);
		}

		// rank 2
		if (m_ListData.Count >= 2) {
			m_RankTop2.gameObject.SetActive (true);
			m_RankTop2.UpdateUI (m_ListData [1]);
		} else {
			m_RankTop2.gameObject.SetActive (false);
		}

		// rank 1 
		if (m_ListData.Count >= 1) {
			m_RankTop1.gameObject.SetActive (true);
			m_RankTop1.UpdateUI (m_ListData [0]);
		} else {
			m_RankTop1.gameObject.SetActive (false);
		}
	}
}
