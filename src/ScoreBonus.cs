/*
 * Floats a plus-score label up from its starting point, growing and fading in, then fades it out
 * and deactivates it. Start caches the label and origin and hides it through a zero score.
 */
using UnityEngine;

using UnityEngine.UI;

public class ScoreBonus : MonoBehaviour
{
	Text m_LbScore;
	int m_Score = 1;

    private Vector3 m_OriginPos;

	private float m_SpeedShow = 300f;
	private float m_TimeWait = 0.5f;
	private float m_TimeFade = 0.5f; 
	private float m_DistanceMove = 90f;

    // Use this for initialization
    void Start()
    {
		m_LbScore = GetComponent<Text>();
		m_OriginPos = transform.position;
		ShowScoreBonus(0);
    }

	public void ShowScoreBonus(int score)
	{
		if (score == 0)
		{
			this.gameObject.SetActive(false);
			return;
		}
		else
		{
			this.gameObject.SetActive(true);
		}
		// Cancelling the pending deactivation lets a new score restart the animation cleanly from
		// the origin.
		this.CancelInvoke("OnAnimFinish");
		this.m_Score = score;

		m_LbScore.text = "+" + m_Score;

		transform.position = m_OriginPos;
		transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		// With the defaults, the fade-in and the scale take 90/300 = 0.3 s, and scaling by 2
		// brings the label from 0.5 back to 1.
		float tOpacity = (m_DistanceMove / m_SpeedShow);
		iTween.FadeTo(this.gameObject, 1f, tOpacity);

		Vector3 newPos = transform.position + new Vector3(0f, m_DistanceMove, 0f);
		iTween.MoveTo(this.gameObject, iTween.Hash("position", newPos, "speed", m_SpeedShow, "easeType", iTween.EaseType.easeOutExpo, "oncomplete", "OnMoveComplete"));

		iTween.ScaleBy(this.gameObject, new Vector3(2, 2, 2), tOpacity);
	}

	void OnMoveComplete()
	{
		iTween.FadeTo(this.gameObject, 0, this.m_TimeFade);
		// Deactivation waits for the 0.5 s fade plus 0.5 s, i.e. 1 s after the move ends.
		this.Invoke("OnAnimFinish", m_TimeFade + m_TimeWait);
	}

	void OnAnimFinish()
	{
		this.gameObject.SetActive(false);
	}
}
