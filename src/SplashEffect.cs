/*
 * Flashes a colored overlay: StartEffect fades the image up to alpha 50/255, then after a short
 * pause fades it back to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SplashEffect : MonoBehaviour {
    public Image m_ImgSplash;
    public Color m_Color;
    private float MAX_ALPHA = 50f;
    private float timeFadeIn = 0.1f;
    private float timeFadeOut = 0.8f;
    private float timeWait = 0.2f;
    // Use this for initialization
    void Start () {
        m_Color.a = 0;
        m_ImgSplash.color = m_Color;
    }
	
    public void StartEffect(Color color) {
        m_Color = color;
        m_Color.a = 0;
        m_ImgSplash.color = m_Color;
        // Alpha grows by deltaTime/0.1 each frame, so the target of about 0.196 is reached in
        // roughly 0.02 s; the loop may overshoot by one step.
        StartCoroutine(FadeUpToAlpha(timeFadeIn, MAX_ALPHA / 255f, m_ImgSplash));
        // FadeOut starts at 0.3 s, the fade-in time plus the wait.
        Invoke("FadeOut", timeFadeIn + timeWait);
    }

    public void FadeOut(){
        StartCoroutine(FadeDownToAlpha(timeFadeOut, 0f, m_ImgSplash));
    }

    public IEnumerator FadeUpToAlpha(float t, float alpha, Image i)
    {
        i.color = new Color(i.color.r, i.color.g, i.color.b, i.color.a);

        while (i.color.a < alpha)
        {
            i.color = new Color(i.color.r, i.color.g, i.color.b, i.color.a + (Time.deltaTime) / t);
            yield return null;
        }
    }
    public IEnumerator FadeDownToAlpha(float t, float alpha, Image i)
    {
        i.color = new Color(i.color.r, i.color.g, i.color.b, i.color.a);

        while (i.color.a > alpha)
        {
            // Falling at deltaTime/0.8, an alpha of 0.2 takes about 0.16 s to reach zero.
            i.color = new Color(i.color.r, i.color.g, i.color.b, i.color.a - (Time.deltaTime) / t);
            yield return null;
        }
    }
}
