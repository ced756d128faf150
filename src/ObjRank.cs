/*
 * Leaderboard entry holding a user, a score and a rank. CompareTo and the CompareRank comparer
 * both order entries by ascending score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjRank : System.IComparable<ObjRank>{
	public FBUserInfo m_UserInfo;
	public int m_Score;
	public int m_Rank;
	
	/// <summary>
	/// Starts with an empty user so m_UserInfo is not null on a default entry.
	/// </summary>
	public ObjRank(){
		m_UserInfo = new FBUserInfo();
		m_Score = 0;
		m_Rank = 0;
	}
	
	public int CompareTo(ObjRank obj){
		return m_Score.CompareTo(obj.m_Score);
	}
}
public class CompareRank : IComparer<ObjRank>{
	public int Compare(ObjRank x, ObjRank y)
    {
        return x.m_Score - y.m_Score;
    }
}
