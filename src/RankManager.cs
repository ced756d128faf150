/*
 * Keeps leaderboard and competitor data for the classic and hanging modes in one persistent
 * component. On Start both rank lists are filled from cached files, then fresh ones are requested.
 * Each successful response is cached, parsed into that mode's fields and announced through
 * m_OnLoadRankSuccess. Parsing also reconciles the player's server score with the locally stored
 * best score, posting the local one when it is higher. Competitor requests follow the same save,
 * parse and notify path, and getNextCompetitor picks the first listed competitor whose score beats
 * the player's.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class RankManager : MonoBehaviour
{
	public static RankManager instance;
	public List<ObjRank> m_ListRankClassic;
	public List<ObjRank> m_ListRankHanging;
	public List<ObjRank> m_ListCompetitorClassic;
	public List<ObjRank> m_ListCompetitorHanging;
	public ObjRank m_MyRankClassic;
	public ObjRank m_MyRankHanging;
	public Action<int> m_OnLoadRankSuccess;
	public Action<int> m_OnLoadCompetitorSuccess;
	/// <summary>
	/// Set while a competitor request is in flight so RequestCompetitor ignores further calls; the
	/// callback clears it on both success and failure.
	/// </summary>
	private bool m_LoadingCompetitor;
	
	private void Awake()
	{
		// A duplicate destroys its own GameObject and returns before DontDestroyOnLoad, so only
		// the first instance survives scene loads.
		if (instance == null)
			instance = this;
		else
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Creates a host GameObject when no instance exists; the lists are only allocated in Start, so
	/// methods that touch them assume Start has already run.
	/// </summary>
	public static RankManager getInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject();
			go.name = "RankManager";
			go.AddComponent<RankManager>();
			instance = go.GetComponent<RankManager>();
		}
		return instance;
	}
	// Use this for initialization
	private void Start()
	{
		m_ListRankClassic = new List<ObjRank>();
		m_ListRankHanging = new List<ObjRank>();
		m_ListCompetitorClassic = new List<ObjRank>();
		m_ListCompetitorHanging = new List<ObjRank>();
		m_MyRankClassic = new ObjRank();
		m_MyRankHanging = new ObjRank();
		// Cached data is parsed first so the fields hold the last saved results before the network
		// responses replace them.
		LoadRankFromCache();
		LoadRank(GameConfig.MODE_CLASSIC);
		LoadRank(GameConfig.MODE_HANGING);
	}


	public void LoadRank(int game_mode)
	{
		APIConfig.getInstance().LoadRank(game_mode, result =>
		{
			if (!result.request_state)
			{
				Debug.Log("Error While Sending: " + result.request_data);
			}
			else
			{
				// receive your list result
				Debug.Log("Received: " + result.request_data);
				var data = result.request_data;
				// Saved under the same "rank_" plus mode key that LoadRankFromCache reads back.
				MyUtils.SaveStringToFile(data, "rank_" + game_mode);
				ParseRankData(data, game_mode);
				if (m_OnLoadRankSuccess != null)
					m_OnLoadRankSuccess(game_mode);
			}
		});
	}

	public void PostScore(int game_mode, int score, List<string> listCompetitor)
	{
		APIConfig.getInstance().PostScore(game_mode, score, listCompetitor, result =>
		{
			if (!result.request_state)
			{
				Debug.Log("Error While Sending: " + result.request_data);
			}
			else
			{
				// receive your list result
				Debug.Log("POST Received: " + result.request_data);
			}
		});
	}

	/// <summary>
	/// m_OnLoadRankSuccess fires for both modes even when parsing fails and the previous data is
	/// kept.
	/// </summary>
	public void LoadRankFromCache()
	{
		var data = MyUtils.ReadStringFromFile("rank_" + GameConfig.MODE_CLASSIC);
		ParseRankData(data, GameConfig.MODE_CLASSIC);
		if (m_OnLoadRankSuccess != null)
			m_OnLoadRankSuccess(GameConfig.MODE_CLASSIC);

		data = MyUtils.ReadStringFromFile("rank_" + GameConfig.MODE_HANGING);
		ParseRankData(data, GameConfig.MODE_HANGING);
		if (m_OnLoadRankSuccess != null)
			m_OnLoadRankSuccess(GameConfig.MODE_HANGING);

	}

	/// <summary>
	/// Builds the list and player entry in locals and swaps them into the fields only after the
	/// whole JSON parses, so an exception leaves the previous data untouched. It expects data.my
	/// with rank and best_score, and a data.all array of entries with username, fullname, rank and
	/// best_score.
	/// </summary>
	public void ParseRankData(string data, int game_mode)
	{
		var listData = new List<ObjRank>();
		var my_rank = new ObjRank();
		Debug.Log("Parse data start: " + data);
		try
		{
			var N = SimpleJSON.JSON.Parse(data);
            if (N["data"]["my"].IsObject)
            {
                // The player's id and name come from the Facebook user info, not from the
                // response.
                my_rank.m_UserInfo.m_FBID = MyFacebookUtil.GetFBUserInfo().m_FBID;
                my_rank.m_UserInfo.m_FBName = MyFacebookUtil.GetFBUserInfo().m_FBName;
                my_rank.m_Rank = N["data"]["my"]["rank"].AsInt;
                my_rank.m_Score = N["data"]["my"]["best_score"].AsInt;

            }
            // If the local best is higher, for example server 120 against local 150, the entry
            // becomes 150 and is posted with an empty competitor list; this check also runs when
            // data.my is absent.
            if (my_rank.m_Score < GameConfig.GetBestScore(game_mode))
            {
	            my_rank.m_Score = GameConfig.GetBestScore(game_mode);
	            PostScore(game_mode, my_rank.m_Score, new List<string>());
            }
            for (int i = 0; i < N["data"]["all"].Count; i++)
            {
				var rank = new ObjRank();
				rank.m_UserInfo.m_FBID = N["data"]["all"][i]["username"].Value;
                rank.m_UserInfo.m_FBName = N["data"]["all"][i]["fullname"].Value;
                rank.m_Rank = N["data"]["all"][i]["rank"].AsInt;
                rank.m_Score = N["data"]["all"][i]["best_score"].AsInt;
                listData.Add(rank);
            }
            
		}
		catch (Exception e)
		{
			Debug.Log("Parse data fail: " + e);
			return;
		}

		// Any mode other than classic is stored as hanging.
		if (game_mode == GameConfig.MODE_CLASSIC)
		{
			m_ListRankClassic.Clear();
			m_ListRankClassic = listData;
			m_MyRankClassic = my_rank;
		}
		else
		{
			m_ListRankHanging.Clear();
			m_ListRankHanging = listData;
			m_MyRankHanging = my_rank;
		}
		// Writes the reconciled score back as the mode's best score.
		GameConfig.SaveBestScore(my_rank.m_Score,game_mode);
	}

	/// <summary>
	/// Falls back to a new entry with the local best score and Facebook user info when none exists
	/// or its FBID is empty.
	/// </summary>
	public ObjRank GetMyRank(int game_mode)
	{
		ObjRank my_rank;
		if (game_mode == GameConfig.MODE_CLASSIC)
			my_rank = getInstance().m_MyRankClassic;
		else
			my_rank = getInstance().m_MyRankHanging;
		// The && binds tighter than ||, so the FBID check applies only to a non-null entry.
		if (my_rank == null || my_rank.m_UserInfo != null && my_rank.m_UserInfo.m_FBID.Equals(string.Empty))
		{
			my_rank = new ObjRank();
			my_rank.m_Score = GameConfig.GetBestScore(game_mode);
			my_rank.m_UserInfo = MyFacebookUtil.GetFBUserInfo();
		}

		if (my_rank.m_UserInfo.m_FBName.Equals(string.Empty))
			my_rank.m_UserInfo.m_FBName = "YOU";

		// Also updates the stored entry, so later calls see the raised score without parsing
		// again.
		if (my_rank.m_Score < GameConfig.GetBestScore(game_mode))
		{
			my_rank.m_Score = GameConfig.GetBestScore(game_mode);
			if (game_mode == GameConfig.MODE_CLASSIC)
				getInstance().m_MyRankClassic.m_Score = GameConfig.GetBestScore(game_mode);
			else
				getInstance().m_MyRankHanging.m_Score = GameConfig.GetBestScore(game_mode);                            
		}
		return my_rank;
	}

	public void RequestCompetitor(int score, float score_average, int game_mode)
	{
		if (m_LoadingCompetitor)
			return;
		m_LoadingCompetitor = true;
		APIConfig.getInstance().RequestCompetitor(score, score_average, game_mode, result =>
		{
			m_LoadingCompetitor = false;
			if (!result.request_state)
			{
				Debug.Log("Error While Sending: " + result.request_data);
			}
			else
			{
				// receive your list result
				Debug.Log("Received: " + result.request_data);
				var data = result.request_data;
				MyUtils.SaveStringToFile(data, "competitor_" + game_mode);
				ParseCompetitorData(data, game_mode);
				// Notifies only when getNextCompetitor finds someone scoring above the player.
				if (m_OnLoadCompetitorSuccess != null && getNextCompetitor(game_mode, score) != null)
					m_OnLoadCompetitorSuccess(game_mode);
			}
		});
	}

	/// <summary>
	/// Same parse-then-swap pattern as ParseRankData, but data is the array itself.
	/// </summary>
	public void ParseCompetitorData(string data, int game_mode)
	{
		var listData = new List<ObjRank>();
		Debug.Log("Parse competitor start: " + data);
		try
		{
			var N = SimpleJSON.JSON.Parse(data);
			for (int i = 0; i < N["data"].Count; i++)
			{
				var rank = new ObjRank();
				rank.m_UserInfo.m_FBID = N["data"][i]["username"].Value;
				rank.m_UserInfo.m_FBName = N["data"][i]["fullname"].Value;
				rank.m_Rank = N["data"][i]["rank"].AsInt;
				rank.m_Score = N["data"][i]["best_score"].AsInt;
				listData.Add(rank);
			}
		}
		catch (Exception e)
		{
			Debug.Log("Parse competitor fail: " + e);
			return;
		}

		if (game_mode == GameConfig.MODE_CLASSIC)
		{
			m_ListCompetitorClassic.Clear();
			m_ListCompetitorClassic = listData;
		}
		else
		{
			m_ListCompetitorHanging.Clear();
			m_ListCompetitorHanging = listData;
		}
	}

	public ObjRank getNextCompetitor(int game_mode, int score)
	{
		Debug.Log("Next competitor");
		var my_rank = GetMyRank(game_mode);

		var listCompetitor = game_mode == GameConfig.MODE_CLASSIC ? m_ListCompetitorClassic : m_ListCompetitorHanging;

		if (listCompetitor != null && listCompetitor.Count > 0)
		{
			// Sorts the stored list in place, then returns the first entry scoring strictly above
			// the player. With the player on 100 and scores 90, 100, 130 in that order, 130 is
			// returned, and a tie at 100 does not count.
			listCompetitor.Sort(new CompareRank());
			foreach (ObjRank competitor in listCompetitor)
			{
				Debug.Log("Name:" + competitor.m_UserInfo.m_FBName + " Score:" + competitor.m_Score);
				if (competitor.m_Score > my_rank.m_Score)
				{
					Debug.Log("Found:" + competitor.m_UserInfo.m_FBName + " Score:" + competitor.m_Score);
					return competitor;
				}
			}
			return null;
		}
		return null;
	}
}
