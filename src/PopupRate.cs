/*
 * Shows a rate-the-app prompt built fresh from a Resources prefab. Both buttons log the stored
 * show count and destroy the prompt, but only Rate stops it from being offered again and opens the
 * app's store link.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupRate : MonoBehaviour
{
	public GameObject m_PopupBG;
	public GameObject m_LayoutBG;

	public static PopupRate NewInstance()
	{
		GameObject popup_ref = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/PopupRate"));
        popup_ref.name = "PopupRate";
        return popup_ref.GetComponent<PopupRate>();
	}

	public void OnClickLater()
    {
        int count = GameConfig.GetCountShowPopupRate();
        MyTracker.getInstance().TrackEvent("PopupRate", "Click Cancel", count);
        Destroy(gameObject);
    }

    public void OnClickRate()
    {
        int count = GameConfig.GetCountShowPopupRate();
        MyTracker.getInstance().TrackEvent("PopupRate", "Click Rate", count);
        // Cleared before leaving the app so the prompt is not offered again.
        GameConfig.SetCanShowPopupRate(false);
        Application.OpenURL(GameConfig.GetAppURL());
        Destroy(this.gameObject);
    }
}
