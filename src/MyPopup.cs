/*
 * Shows one persistent modal popup, either a message with one or two buttons or a spinning loading
 * indicator, and hands button clicks back to caller callbacks. Callers reach it through
 * getInstance, which builds it from a prefab on first use. Awake keeps only the first instance
 * alive across scene loads. Every show resets all panels and callbacks first, then fades the
 * background in. Hiding fades the background out and resets on a deferred call, which a new show
 * cancels so that chained popups are not wiped.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MyPopup : MonoBehaviour
{
    [SerializeField]
    Button m_BtnLeft;
    [SerializeField]
    Button m_BtnRight;
    [SerializeField]
    Button m_BtnCenter;

    [SerializeField]
    Text m_LbTitle;
    [SerializeField]
    Text m_LbMsg;
    [SerializeField]
    Text m_LbMsgLoading;

    [SerializeField]
    Text m_LbBtnLeft;
    [SerializeField]
    Text m_LbBtnRight;
    [SerializeField]
    Text m_LbBtnCenter;

    [SerializeField]
    Animation m_Anim;
    [SerializeField]
    Image m_PopupMessage;
    [SerializeField]
    Image m_PopupLoading;
    [SerializeField]
    Image m_PopupBG;

    [SerializeField]
    Image m_ImgLoading;

    public Action m_OnClickBtnLeft;
    public Action m_OnClickBtnRight;
    public Action m_OnClickBtnCenter;
    public Action m_OnProgressSuccess;

    public static MyPopup instance;

    [SerializeField]
    private float m_RotateSpeed = 90f;

    /// <summary>
    /// A second copy destroys itself and returns early, so only the first instance is marked to
    /// survive scene changes.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    public static MyPopup getInstance()
    {
        if (instance == null)
        {
            GameObject obj = Instantiate(Resources.Load<GameObject>("Prefabs/UI/MyPopup"));
            obj.name = "MyPopup";
            instance = obj.GetComponent<MyPopup>();
        }
        return instance;
    }


    void Start()
    {
        ResetPopup();
    }

    /// <summary>
    /// Spins the loading image at m_RotateSpeed degrees per second, e.g. a quarter turn per second
    /// at 90. This runs every frame, even while no panel is shown.
    /// </summary>
    void Update()
    {
        // rotate loading
        // update angular rotation
        Vector3 angRotate = m_ImgLoading.transform.rotation.eulerAngles + new Vector3(0, 0, Time.deltaTime * m_RotateSpeed);
        m_ImgLoading.transform.rotation = Quaternion.Euler(angRotate);
    }

    public void ShowPopupMsg(string title, string msg, Action onClickCenter)
    {
        ResetPopup();
        m_PopupMessage.gameObject.SetActive(true);

        m_LbTitle.text = title;
        m_LbMsg.text = msg;

        // Assigned after ResetPopup, which would otherwise clear it.
        this.m_OnClickBtnCenter = onClickCenter;

        m_BtnLeft.gameObject.SetActive(false);
        m_BtnRight.gameObject.SetActive(false);
        m_BtnCenter.gameObject.SetActive(true);

        AnimShow();
    }

    public void ShowPopupMsg(string title, string msg, string left, Action onClickLeft, string right, Action onClickRight)
    {
        ResetPopup();
        m_PopupMessage.gameObject.SetActive(true);

        m_LbTitle.text = title;
        m_LbMsg.text = msg;

        m_LbBtnLeft.text = left;
        m_OnClickBtnLeft = onClickLeft;

        m_LbBtnRight.text = right;
        m_OnClickBtnRight = onClickRight;

        m_BtnLeft.gameObject.SetActive(true);
        m_BtnRight.gameObject.SetActive(true);
        m_BtnCenter.gameObject.SetActive(false);

        AnimShow();
    }

    public void ShowPopupLoading(string msg, bool autoHide = false, float timeShow = 2f)
    {
        ResetPopup();

        m_PopupLoading.gameObject.SetActive(true);
        m_LbMsgLoading.text = msg;

        // update current skin
        m_ImgLoading.sprite = BallSkinManager.GetCurrentSkinSprite();

        AnimShow();

        // Without autoHide, a HidePopup still scheduled by an earlier loading popup is cancelled
        // so it cannot close this one.
        if (autoHide)
        {
            this.Invoke("HidePopup", timeShow);
        }
        else
        {
            this.CancelInvoke("HidePopup");
        }
    }

    public void ShowFakeProgress(string msg, float timeShow, Action onEndProgress)
    {
        // Set before ShowPopupLoading because ResetPopup leaves this callback intact. The Invoke
        // comes after the show because AnimShow cancels any pending EndFakeProgress.
        m_OnProgressSuccess = onEndProgress;
        ShowPopupLoading(msg, false, timeShow);
        this.Invoke("EndFakeProgress", timeShow);
    }

    public void EndFakeProgress()
    {
        if (m_OnProgressSuccess != null)
        {
            m_OnProgressSuccess();
        }

        HidePopup();
    }

    public void HidePopup()
    {
        AnimHide();
    }

    private void ResetPopup()
    {
        m_PopupBG.gameObject.SetActive(false);
        m_PopupMessage.gameObject.SetActive(false);
        m_PopupLoading.gameObject.SetActive(false);

        m_OnClickBtnRight = null;
        m_OnClickBtnLeft = null;
        m_OnClickBtnCenter = null;
    }

    public void OnClickCenter()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        // The center button closes the popup before running its callback, while the left and right
        // handlers leave closing to their callbacks. Because the reset is deferred, a callback
        // that opens another popup is not undone.
        HidePopup();
        if (m_OnClickBtnCenter != null)
        {
            m_OnClickBtnCenter();
        }
    }

    public void OnClickRight()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        if (m_OnClickBtnRight != null)
        {
            m_OnClickBtnRight();
        }
    }

    public void OnClickLeft()
    {
        SoundManager.getInstance().PlaySound(SoundManager.getInstance().sfxClick, false, 1f);
        if (m_OnClickBtnLeft != null)
        {
            m_OnClickBtnLeft();
        }
    }

    private void AnimShow()
    {
        this.CancelInvoke("AnimHideComplete");
        this.CancelInvoke("EndFakeProgress");
        m_PopupBG.gameObject.SetActive(true);
        // Alpha is forced to zero and then faded to 200/255, about 0.78, over half a second.
        iTween.FadeTo(m_PopupBG.gameObject, 0f, 0f);
        iTween.FadeTo(m_PopupBG.gameObject, 200f / 255, 0.5f);
    }

    private void AnimHide()
    {
        // ResetPopup runs through Invoke with zero delay, so it happens after the current call
        // rather than inside it. The background turns transparent at once.
        this.Invoke("AnimHideComplete", 0);
        iTween.FadeTo(m_PopupBG.gameObject, 0f, 0f);
    }

    private void AnimHideComplete()
    {
        ResetPopup();
    }
}
