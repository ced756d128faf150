/*
 * Keeps one persistent settings panel whose two toggles mirror the sound and vibration flags in
 * GameConfig. Show reads the stored flags into the toggles, and every later toggle change writes
 * straight back, so the panel keeps no settings of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupSetting : MonoBehaviour
{
	public Toggle m_CbSound;
    public Toggle m_CbVibrate;

	public GameObject m_PopupBG;
	public GameObject m_LayoutBG;

	public static PopupSetting instance;

	/// <summary>
	/// Only the first copy survives and lives across scene loads; later copies destroy themselves.
	/// </summary>
	void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }

	public static PopupSetting getInstance()
    {
        if (instance == null)
        {
            // Awake runs inside Instantiate, so instance is already set by the time this call
            // returns.
            GameObject popup_ref = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/UI/PopupSetting"));
            popup_ref.name = "PopupSetting";
            instance = popup_ref.GetComponent<PopupSetting>();
        }
        return instance;
    }

	// Use this for initialization
	void Start ()
	{
        m_CbSound.onValueChanged.AddListener(delegate (bool isOn)
        {
            OnSoundChange();
        });
        m_CbVibrate.onValueChanged.AddListener(delegate (bool isOn)
        {
            OnVibrateChange();
        });
	}
	
	public void Show()
	{
		m_PopupBG.gameObject.SetActive(true);
		m_LayoutBG.gameObject.SetActive(true);		
		UpdateUI();
	}

	public void Hide()
	{
		m_PopupBG.gameObject.SetActive(false);
		m_LayoutBG.gameObject.SetActive(false);		
	}

	private void UpdateUI()
    {
        // Setting isOn fires onValueChanged when the value differs, so the listeners write back
        // the value just read and GameConfig stays as it was.
        m_CbSound.isOn = GameConfig.GetSoundOn();
        m_CbVibrate.isOn = GameConfig.GetVibrateOn();
    }

    private void OnSoundChange()
    {
        GameConfig.SetSoundOn(m_CbSound.isOn);
    }

    private void OnVibrateChange()
    {
        GameConfig.SetVibrateOn(m_CbVibrate.isOn);
    }
}
