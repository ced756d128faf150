/*
 * Shared scene start-up logs a screen view and a scene-open count under the active scene's name,
 * then shows the banner ad one second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MyScene : MonoBehaviour
{
    // Start is called before the first frame update
    public void Start()
    {
        TrackView();
        GameConfig.CountOpenScene(SceneManager.GetActiveScene().name);
        Invoke("StartShowAds", 1);
    }

    public void TrackView()
    {
        MyTracker.getInstance().TrackScreen(SceneManager.GetActiveScene().name);
    }

    void StartShowAds()
    {
        MyAdsManager.getInstance().ShowBanner();
    }

}
