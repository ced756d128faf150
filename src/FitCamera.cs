using UnityEngine;

public class FitCamera : MonoBehaviour
{
    public float widthToBeSeen = 10.0f; // number "world units" you want to see
    public float heightToBeSeen = 10.0f;

    // Use this for initialization
    void Start()
    {
    }

    public void SetupScreenAndCamera()
    {
        //work out the orthographic size given the required width
        Camera.main.orthographicSize = widthToBeSeen * Screen.height / Screen.width * 0.5f;
        this.heightToBeSeen = Camera.main.orthographicSize * 2.0f;

        transform.position = new Vector3(transform.position.x, Camera.main.orthographicSize, transform.position.z);
    }
}
