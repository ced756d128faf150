/*
 * Points the net's cloth at the ball's capsule collider so the cloth reacts to the ball, and swaps
 * in a burn material on request.
 */
using UnityEngine;

public class NetController : MonoBehaviour {
    private int countFindCollider;

    // For showing burn mat
    public Material m_BurnMat;


    // Use this for initialization
    void Start() {
        countFindCollider = 0;
        Invoke("InitNet", 0.2f);
    }

    void InitNet() {
        countFindCollider++;
        // The counter rises before the check, so the collider is assigned at 0.2 s and 0.7 s, and
        // the third call returns.
        if (countFindCollider >= 3) return;
        Cloth cloth = GetComponent<Cloth>();
        var ball = GameObject.FindGameObjectWithTag(GameTags.Ball);
        cloth.capsuleColliders = new CapsuleCollider[] {
            ball.GetComponentInChildren<CapsuleCollider>()
        };
        Invoke("InitNet", 0.5f);
    }

    public void AnimBurn() {
        // materials returns a copy, so the changed array must be assigned back.
        var allMats = GetComponent<Renderer>().materials;
        allMats[0] = m_BurnMat;
        GetComponent<Renderer>().materials = allMats;
    }
}
