/*
 * Fits the attached RectTransform's anchors to the screen's safe area once, on the first Update
 * after Start has cached the RectTransform.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasHelper : MonoBehaviour
{
    private Rect lastSafeArea = new Rect(0, 0, 0, 0);

    // Use this for initialization
    void Start()
    {
        m_RectTransform = GetComponent<RectTransform>();
    }

    private RectTransform m_RectTransform;
    private bool m_AppliedSafeArea = false;
    void ApplySafeArea()
    {
        // The flag makes this a single apply, so a safe area that changes afterwards is not
        // re-read.
        if (m_AppliedSafeArea)
        {
            return;
        }

        if (m_RectTransform == null)
        {
            return;
        }
        // iphone X
        Rect safeArea = Screen.safeArea;

        // Safe area is in pixels, and dividing by the screen size gives normalized anchors. For
        // example, on a 1000-wide screen, x 50 with width 900 gives anchors 0.05 and 0.95.
        Vector2 anchorMin = safeArea.position;
        Vector2 anchorMax = safeArea.position + safeArea.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        m_RectTransform.anchorMin = anchorMin;
        m_RectTransform.anchorMax = anchorMax;
        lastSafeArea = safeArea;

        m_AppliedSafeArea = true;
    }


    void Update()
    {
        ApplySafeArea();
    }
}
