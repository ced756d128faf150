using UnityEngine;

public class BallHangingController : MonoBehaviour {

    public GameObject m_Rope;
    public BallController m_BallController;

	// Use this for initialization
	void Start () {
        GameObject top = GameObject.Find("Top");
        if (top != null) {
            transform.position = new Vector3(transform.position.x, top.transform.position.y , 0);
        }
	}

    public void DoJump() {
        if (!m_Rope.activeSelf) {
            return;
        }
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxJump, false);
        m_Rope.SetActive(false);
        if (m_BallController != null) {
            m_BallController.StartEffectCombo();
            if (ApplicationConfig.getInstance().m_IsTutorial && !m_BallController.GetComponent<Rigidbody2D>().simulated) {
                m_BallController.GetComponent<Rigidbody2D>().simulated = true;
            }
        }
    }
}
