/*
 * Runs a three-score tutorial on top of SceneChallengeHange. For each new ball it waits until the
 * ball nearly stops without rising, then freezes ball and rope and asks for a tap. Each score
 * shows a praise message. The third score clears the tutorial flag, shows the competitor and
 * destroys this object. Events are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour {
    private Rigidbody2D m_BallRB;
    private Rigidbody2D m_Rope;
    public MainGameUI m_MainGameUI;
    private bool m_WaitTut;
    private bool m_CanPause;
    private int m_Step;
    public SceneChallengeHange m_SceneHanging;
    public float m_TimeWaitNextStep = 2.0f;

    // Use this for initialization
    void Start()
    {
        m_SceneHanging.m_OnNextBall += OnNextBall;
        m_SceneHanging.m_OnGetScore += OnGetScore;
        m_MainGameUI.m_TouchTrigger.SetActive(false);
        m_MainGameUI.HideGuide(false);
    }

    void OnNextBall(BallHangingController ballHanging)
    {
        m_BallRB = ballHanging.m_BallController.GetComponent<Rigidbody2D>();
        m_Rope = ballHanging.m_Rope.GetComponent<Rigidbody2D>();
        m_WaitTut = ApplicationConfig.getInstance().m_IsTutorial;
        m_CanPause = false;
        if (m_WaitTut)
        {
            // The short delay keeps FixedUpdate from freezing a ball that starts at rest before it
            // begins to move.
            Invoke("CanPause", 0.1f);
        }
    }

    void OnGetScore(int score)
    {
        m_Step++;
        m_MainGameUI.HideGuide(false);
        Invoke("NextStep", 0.1f);
        m_MainGameUI.m_TouchTrigger.SetActive(false);
    }

    void NextStep()
    {
        // m_Step counts scores across all balls; after the third score the tutorial ends here.
        if (m_Step >= 3)
        {
            ApplicationConfig.getInstance().m_IsTutorial = false;
            m_MainGameUI.ShowCompetitor();
            // Messages last 70% of the wait, so 1.4 seconds for the default 2.0; destruction then
            // follows at 2.0 seconds.
            m_MainGameUI.ShowGuide("SO EASY. PLAY NOW !", m_TimeWaitNextStep * 0.7f, true);
            Destroy(this.gameObject, m_TimeWaitNextStep);
            m_MainGameUI.m_TouchTrigger.SetActive(true);
        }
        else
        {
            string msg = "COOL";
            switch (m_Step)
            {
                case 1:
                    msg = "NICE";
                    break;
                case 2:
                    msg = "COOL";
                    break;
                case 3:
                    msg = "PERFECT";
                    break;
            }
            m_MainGameUI.ShowGuide(msg, m_TimeWaitNextStep * 0.7f, true);
        }
    }

    void CanPause()
    {
        m_CanPause = true;
    }

	void FixedUpdate () {
        if (!m_WaitTut)
        {
            return;
        }
        if (!m_CanPause)
        {
            return;
        }
		if (ApplicationConfig.getInstance().m_IsTutorial)
        {
            // The freeze happens when speed is at most 0.5 and the ball is not moving upward, for
            // example near the end of a swing.
            if (m_BallRB.velocity.magnitude <= 0.5f)
            {
                if (m_BallRB.velocity.y <= 0.0f)
                {
                    m_WaitTut = false;
                    m_BallRB.simulated = false;
                    m_Rope.simulated = false;
                    m_MainGameUI.ShowGuide("TAP TO DUNK", 0.0f, true);
                    // This delays the next ball so the player can read the praise message;
                    // OnDestroy resets the delay to 0.
                    m_SceneHanging.m_DelayNextBall = m_TimeWaitNextStep;
                    m_MainGameUI.m_TouchTrigger.SetActive(true);
                }
            }
        }
	}

    private void OnDestroy()
    {
        m_SceneHanging.m_OnNextBall -= OnNextBall;
        m_SceneHanging.m_OnGetScore -= OnGetScore;
        m_SceneHanging.m_DelayNextBall = 0;
    }
}
