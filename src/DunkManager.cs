/*
 * Runs one dunk target: it slides between a visible start point and a side end point, reports a
 * ball hit once, then plays a hit or burn animation and destroys itself. Start takes the object's
 * own position as the start point, and m_DunkHitDetect's OnHitted callback feeds DoHitted, which
 * forwards the hit speed to the DunkHitListener and then calls AnimHitted. m_IsActive drops to
 * false on the first hit, so later hits are ignored. Show and AnimHide rely on the two points set
 * by SetPositionInfo.
 */
using UnityEngine;

public class DunkManager : MonoBehaviour {
    public DunkHitListener m_DunkHitListener;
    public DunkHitDetect m_DunkHitDetect;
    public IScoreManager m_ScoreManager;
    public float m_HitSpeed;
    public bool m_IsActive = false;

    public Vector3 m_DunkPosStart;
    public Vector3 m_DunkPosEnd;
    BallController m_BallController;

    /// <summary>
    /// Sign of the side offset: the end point lies m_DeltaPos units along x in this direction.
    /// </summary>
    public int m_Direct = BallController.MOVE_RIGHT;
    float m_DeltaPos = 3f;
    /// <summary>
    /// Used as the iTween speed, not a duration, for both the show and hide tweens.
    /// </summary>
    float m_SpeedShow = 8f;

    // For animBurn
    public NetController m_NetController;
    public ParticleSystem m_BurnParticle;
    public ParticleSystem m_SmokeParticle;
    public Rigidbody2D[] m_ListRigidBody;
    public SpriteRenderer[] listSPR;

    public GameObject m_BasketBoard;
    public bool m_HasBoard = true;

    private void Start()
    {
        m_ScoreManager = GameObject.FindGameObjectWithTag(GameTags.ScoreManager).GetComponent<IScoreManager>();
        m_IsActive = true;
        // Direction comes from the side of the origin the object sits on: x of 2 picks MOVE_RIGHT,
        // x of 0 or less picks MOVE_LEFT.
        SetPositionInfo(transform.position.x > 0 ? BallController.MOVE_RIGHT : BallController.MOVE_LEFT, transform.position, m_HasBoard);
        // SetPositionInfo leaves the object at the end point, so it is put back at the start point
        // here.
        transform.position = m_DunkPosStart;

        if (m_DunkHitListener == null)
        {
            m_DunkHitListener = GameObject.FindGameObjectWithTag(GameTags.DunkHitListener).GetComponent<DunkHitListener>();
        }

        // From here on, hits found by m_DunkHitDetect arrive in DoHitted.
        m_DunkHitDetect.OnHitted = DoHitted;
    }

    public void SetBall(BallController ball) {
        m_BallController = ball;
        m_DunkHitDetect.m_BallRigidBody = m_BallController.GetComponent<Rigidbody2D>();
    }
    public void SetPositionInfo(int direct, Vector3 position, bool hasBoard = true, float deltaRotation = 0f) {
        m_HasBoard = hasBoard;
        m_Direct = direct;
        m_DunkPosStart = position;
        // The end point is the start moved sideways by m_Direct times 3; for a direct of 1 and a
        // start x of 2, the end x is 5.
        m_DunkPosEnd = new Vector3(m_DunkPosStart.x + m_Direct * m_DeltaPos, m_DunkPosStart.y, m_DunkPosStart.z);
        transform.position = m_DunkPosEnd;
        // The angle is added to the current rotation, so repeated calls accumulate it.
        var newRotation = transform.rotation.eulerAngles + new Vector3(0f, 0f, deltaRotation);
        transform.rotation = Quaternion.Euler(newRotation);
        m_BasketBoard.SetActive(m_HasBoard);
    }

    public void DoHitted(float hitSpeed)
    {
        // Only the first hit counts, since AnimHitted clears m_IsActive.
        if (!m_IsActive) return;
        if (m_DunkHitListener == null)
        {
            m_DunkHitListener = GameObject.FindGameObjectWithTag(GameTags.DunkHitListener).GetComponent<DunkHitListener>();
        }

        m_HitSpeed = hitSpeed;
        m_DunkHitListener.DunkHitted(m_HitSpeed);

        AnimHitted();
    }

    void AnimBurn()
    {
        foreach (var item in listSPR)
        {
            item.color = Color.black;
        }
        m_BurnParticle.Play();
        m_SmokeParticle.Play();
        // Burn Net
        m_NetController.AnimBurn();

        if (GameConfig.GetVibrateOn()) {
            Handheld.Vibrate();
        }
    }

    public void Show()
    {
        this.AnimShow();
    }

    private void AnimShow()
    {
        // Snaps to the end point first, so the tween always enters from the side.
        this.transform.position = m_DunkPosEnd;
        iTween.MoveTo(this.gameObject, iTween.Hash("position", m_DunkPosStart, "speed", this.m_SpeedShow, "easeType", iTween.EaseType.easeInOutBack, "oncomplete", "OnMoveToShowComplete"));
    }

    public void AnimHide()
    {
        iTween.MoveTo(this.gameObject, iTween.Hash("position", m_DunkPosEnd, "speed", this.m_SpeedShow, "easeType", iTween.EaseType.easeInOutBack, "oncomplete", "OnMoveToHideComplete"));
    }

    void RemoveAllCollider()
    {
        foreach (var item in m_ListRigidBody)
        {
            item.simulated = false;
        }
    }

    public void AnimHitted()
    {
        m_IsActive = false;

        if (m_BallController == null) {
            m_BallController = GameObject.FindGameObjectWithTag(GameTags.Ball).GetComponent<BallController>();
        }

        int combo = m_BallController.m_CountCombo;
        int score = GameConfig.GetScoreFromSpeed(m_HitSpeed);

        // A score of 2 or more plays the collision sound.
        if (score >= 2) {
            SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxCollision, false);
        }

        // With a combo of 3 or more as well, the target burns, slides out after 1.5 s and is
        // destroyed at 2 s; otherwise it slides out after 0.2 s and is destroyed at 1 s.
        if (score >= 2 && combo >= 3)
        {
            AnimBurn();
            Destroy(this.gameObject, 2f);
            this.Invoke("AnimHide", 1.5f);
        }
        else
        {
            Destroy(this.gameObject, 1f);
            this.Invoke("AnimHide", 0.2f);
        }
        // Turning off simulation on the listed bodies stops them colliding while the target
        // leaves.
        RemoveAllCollider();
    }

    /// <summary>
    /// Empty targets for the oncomplete names passed to iTween.
    /// </summary>
    void OnMoveToHideComplete() {}

    void OnMoveToShowComplete() {}
}
