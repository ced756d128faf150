/*
 * Shows or hides its own game object, refreshing the home scene's ball skin whenever it hides.
 */
using UnityEngine;

public class PopupSkinController : MonoBehaviour 
{
    public SceneHome m_SceneHome;
    public void ShowPopupSkin()
    {
        this.gameObject.SetActive(true);
    }

    public void HidePopupSkin()
    {
        // update ballskin
        m_SceneHome.UpdateBallSkin();

        this.gameObject.SetActive(false);
    }
}
