/*
 * Waits one second, then opens the tutorial scene when the session count is at most 1, or the home
 * scene otherwise. It first sets the shared tutorial flag to match the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSplash : MyScene {

    // Use this for initialization
    new void Start () {
        base.Start();
        if (GameConfig.CountSession() <= 1)
        {
            Invoke("GoToTutorial", 1.0f);
        }
        else
        {
            Invoke("GoToHome", 1.0f);
        }
	}

    void GoToHome()
    {
        ApplicationConfig.getInstance().m_IsTutorial = false;
        SceneManager.LoadScene(SceneConfig.SCENE_HOME);
    }

    void GoToTutorial()
    {
        ApplicationConfig.getInstance().m_IsTutorial = true;
        SceneManager.LoadScene(SceneConfig.SCENE_TUTORIAL);
    }
}
