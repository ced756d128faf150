using UnityEngine;

public class BallController : MonoBehaviour {
    public static int MOVE_LEFT = -1;
    public static int MOVE_RIGHT = 1;

    private Vector2 V_LEFT;
    private Vector2 V_RIGHT;

    public Rigidbody2D m_RigidBody;
    public bool m_IsActive = true;
    public bool m_CanControll = true;

    private GameObject m_BoundLeft;
    private GameObject m_BoundRight;

    public float m_SpeedJump = 25f;
    public float m_AngleJump = 80f;
    public int m_Direct = MOVE_RIGHT;
    public BallEffect m_BallEffect;
    public BallSkin m_BallSkin;
    public Color m_SkinColor = Color.white;
    public int m_CountCombo;
    public GameObject m_PrefBallShadow;
    private BallShadow m_BallShadow;
    [SerializeField] private ParticleSystem m_JumpTrail;

    // Use this for initialization
    void Start () {
        m_RigidBody = GetComponent<Rigidbody2D>();
        m_RigidBody.angularVelocity = 50;
        m_BoundLeft = GameObject.Find("Bound_Left");
        m_BoundRight = GameObject.Find("Bound_Right");

        LoadBallShadow();
        LoadBallSkin();

        float cos = Mathf.Cos(m_AngleJump * Mathf.Deg2Rad);
        float sin = Mathf.Sin(m_AngleJump * Mathf.Deg2Rad);

        V_LEFT = new Vector2(cos * m_Direct, sin).normalized * m_SpeedJump;
        V_RIGHT = new Vector2(cos * m_Direct, sin).normalized * m_SpeedJump;
    }

    public void LoadBallSkin() {
        LoadBallSkin(BallSkinManager.GetCurrentSkin());
    }

    public void LoadBallSkin(string name) {
        GameObject ballSkin = BallSkinManager.GetSkinBall(name);
        if (ballSkin != null) {
            Transform[] child = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform ch in child) {
                if (ch.gameObject == gameObject) {
                    continue;
                }
                if (ch.gameObject.name.Equals("Ball_3D")) {
                    continue;
                }
                if (ch.gameObject.name.Equals("jump_trail")) {
                    continue;
                }
                Destroy(ch.gameObject);
            }

            GameObject skin = Instantiate(ballSkin);
            skin.transform.SetParent(gameObject.transform);
            skin.transform.localPosition = Vector3.zero;
            m_BallEffect = skin.GetComponentInChildren<BallEffect>();
            m_BallSkin = skin.GetComponentInChildren<BallSkin>();
            if (m_BallSkin != null) {
                m_SkinColor = m_BallSkin.m_Color;
            }
            SpriteRenderer[] spr = skin.gameObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sprite in spr) {
                if (sprite.gameObject.name.Equals("sprBall")) {
                    sprite.enabled = false;
                }
            }
            m_BallEffect.LoadEffect();
            if (m_BallEffect.m_BoltJump != null) {
                if (m_BallShadow == null) {
                    LoadBallShadow();
                }
                if (m_BallShadow != null) {
                    m_BallEffect.m_BoltJump.EndObject = m_BallShadow.gameObject;
                }
            }
        }
    }

    void OnDestroy() {
        if (m_BallShadow != null) {
            Destroy(m_BallShadow.gameObject);
        }
    }

    public void LoadBallShadow() {
        if (m_BallShadow == null) {
            m_BallShadow = Instantiate(m_PrefBallShadow).GetComponent<BallShadow>();
        }

        float groundY = m_BallShadow.transform.position.y;
        GameObject gr = GameObject.Find("Ground");
        if (gr != null) {
            groundY = gr.transform.position.y;
        }
        m_BallShadow.transform.position = new Vector3(m_BallShadow.transform.position.x, groundY, m_BallShadow.transform.position.z);
        m_BallShadow.UpdateTarget(gameObject);
    }

    public void DoTeleToLeft() {
        transform.position = new Vector3(m_BoundLeft.transform.position.x + 0.5f,
                                            transform.position.y,
                                            transform.position.z);
        m_BallEffect.ResetTrail();
    }
    public void DoTeleToRight() {
        transform.position = new Vector3(m_BoundRight.transform.position.x - 0.5f,
                                            transform.position.y,
                                            transform.position.z);
        m_BallEffect.ResetTrail();
    }

    public void DoDisappear() {
        
        Destroy(gameObject, 1f);
    }

    public void DoJump() {
        if (!m_CanControll) {
            return;
        }
        float cos = Mathf.Cos(m_AngleJump * Mathf.Deg2Rad);
        float sin = Mathf.Sin(m_AngleJump * Mathf.Deg2Rad);

        m_RigidBody.velocity = new Vector2(cos * m_Direct, sin).normalized * m_SpeedJump;

        if (m_JumpTrail != null ) {
            m_JumpTrail.Play();
        }

        m_BallEffect.StartJumpEffect();
    }

    public void DoJumpUp(float delay) {
        Invoke("DoJumpUp", delay);
    }

    public void DoJumpUp() {
        float cos = Mathf.Cos(90 * Mathf.Deg2Rad);
        float sin = Mathf.Sin(90 * Mathf.Deg2Rad);

        m_RigidBody.velocity = new Vector2(cos * m_Direct, sin).normalized * m_SpeedJump;

        if (m_JumpTrail != null) {
            m_JumpTrail.Play();
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (m_RigidBody == null) {
            return;
        }

        Vector2 velo = m_RigidBody.velocity;

        if (col.gameObject.name.Equals("Bound_Left") && velo.x < 0) {
            DoTeleToRight();
            return;
        }
        if (col.gameObject.name.Equals("Bound_Right") && velo.x > 0) {
            DoTeleToLeft();
            return;
        }
    }

    public void StartEffectCombo(float delayTime, int comboCount) {
        m_CountCombo = comboCount;
        Invoke("StartEffectCombo", delayTime);
    }

    public void ResetComboWithDelay(float delayTime) {
        Invoke("ResetCombo", delayTime);
    }

    public void StartEffectCombo() {
        m_BallEffect.UpdateEffect(m_CountCombo);
    }

    public void CountCombo() {
        m_CountCombo++;
        m_BallEffect.UpdateEffect(m_CountCombo);
    }

    public void ResetCombo() {
        m_CountCombo = 0;
        m_BallEffect.UpdateEffect(m_CountCombo);
    }
}
