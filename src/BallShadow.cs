using UnityEngine;

public class BallShadow : MonoBehaviour {

    GameObject m_Ball;

    private float MIN_SCALE = 0.6f;
    private float MAX_SCALE = 1f;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        UpdatePosition();
    }

    void UpdatePosition() {
        if (m_Ball == null) {
            return;
        }

        transform.position = new Vector3(m_Ball.transform.position.x, transform.position.y, transform.position.z);
        float scale = 1;
        scale = 1 - m_Ball.transform.position.y / 40f;
        if (scale < MIN_SCALE) {
            scale = MIN_SCALE;
        }
        else if (scale > MAX_SCALE) {
            scale = MAX_SCALE;
        }
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public void UpdateTarget(GameObject target) {
        m_Ball = target;
    }
}
