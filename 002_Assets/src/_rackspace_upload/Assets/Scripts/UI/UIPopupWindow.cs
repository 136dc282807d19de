/*
 * One shared popup with a header, a body and up to two buttons, reached through the static
 * Instance. Show fills in the texts and callbacks and activates the window. It then sizes the
 * background from the body's measured height and centers the window on the UI camera. The button
 * handlers hide it when asked and call the stored callback. The canned popups and the
 * single-button overload all go through the full Show.
 */
using UnityEngine;
using System;

public class UIPopupWindow : MonoBehaviour
{
    public UISprite m_background;
    public UILabel m_header;
    public UILabel m_body;

    public GameObject m_darken;
    public GameObject m_leftButton;
    public GameObject m_rightButton;
    public GameObject m_coins;

    private UILabel m_leftButtonLabel = null;
    private UILabel m_rightButtonLabel = null;

    private Action m_onLeftButton;
    private Action m_onRightButton;

    private bool m_hideOnClick;
    private float m_zPos;

    /// <summary>
    /// Set by the first Awake; a second instance throws there, and Instance throws until one
    /// exists.
    /// </summary>
    static private UIPopupWindow s_instance = null;

    public float m_minWidth = 200;
    public float m_paddingWidth = 20;
    public float m_paddingHeight = 80;
    public float m_bodyAlignment = 20;

    static public UIPopupWindow Instance
    {
        get
        {
            if (s_instance == null)
            {
                throw new UnityEngine.UnityException("UIPopupWindow: Missing instance!");
            }

            return s_instance;
        }
    }

    private void Awake()
    {
        if (s_instance != null)
        {
            throw new UnityEngine.UnityException("UIPopupWindow: Only one instance allowed!");
        }
        
        s_instance = this;      
    }

    private void Start()
    {
        m_leftButtonLabel = m_leftButton.GetComponentInChildren<UILabel>();
        m_rightButtonLabel = m_rightButton.GetComponentInChildren<UILabel>();

        // Keeps the scene depth, so Show moves the window only in x and y.
        m_zPos = transform.localPosition.z;

        // The window starts hidden until Show is called.
        Hide();
    }

    public void Show(int textMaxWidth, string header, string body, string leftButtonText, Action onLeftButton, string rightButtonText, Action onRightButton, bool showCoins = false, bool hideOnClick = true, bool showDarkenOverlay = true)
    {
        m_leftButtonLabel.text = leftButtonText;
        m_rightButtonLabel.text = rightButtonText;
        m_onLeftButton = onLeftButton;
        m_onRightButton = onRightButton;
        m_header.width = textMaxWidth;
        m_body.width = textMaxWidth;
        m_header.text = header;
        m_body.text = body;
        m_hideOnClick = hideOnClick;
        
        NGUITools.SetActive(gameObject, true);

        // Determine size
        Camera camera = NGUITools.FindCameraForLayer(gameObject.layer);

        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(camera.transform, m_body.transform);
        // Width is textMaxWidth plus padding but at least m_minWidth, so with the default paddings
        // 400 gives 420. Height is the body's measured height plus 80 minus half of 20, and the
        // body is shifted down by that same half.
        m_background.transform.localScale = new Vector3(Mathf.Max(m_minWidth, textMaxWidth + m_paddingWidth), bounds.size.y + m_paddingHeight - m_bodyAlignment * 0.5f);
        m_body.transform.localPosition = new Vector3(0, -m_bodyAlignment * 0.5f);

        transform.localPosition = new Vector3(camera.transform.localPosition.x, camera.transform.localPosition.y, m_zPos);

        // The two buttons sit 50 units either side of center; the single-button overload moves the
        // left one back to the middle.
        m_leftButton.transform.localPosition = new Vector3(-50, 0, 0);
        m_rightButton.transform.localPosition = new Vector3(50, 0, 0);

        NGUITools.SetActive(m_darken, showDarkenOverlay);
        NGUITools.SetActive(m_coins, showCoins);
    }

    // Quick call for single button showing
    public void Show(int textMaxWidth, string header, string body, string singleButtonText, Action onSingleButton, bool showCoins = false, bool hideSingleButton = false, bool hideOnClick = true, bool showDarkenOverlay = true)
    {
        // The right button gets empty text and no action and is then hidden; the left button stays
        // hidden when hideSingleButton is set.
        Show(textMaxWidth, header, body, singleButtonText, onSingleButton, string.Empty, null, showCoins, hideOnClick, showDarkenOverlay);

        m_leftButton.transform.localPosition = Vector3.zero;

        NGUITools.SetActive(m_rightButton.gameObject, false);
        NGUITools.SetActive(m_leftButton.gameObject, !hideSingleButton);
    }

    public void ShowFullVersionPopup()
    {
        Show(400,
            "Full Version",
            "Beat other players with your knowledge of Bawdy, create challenges or try your best at other players challenges!" +
            "\nThe game will be available on iOS and Android devices!",
            "OK",
            null);
    }

    public void ShowOutOfTimePopup()
    {
        // This call resolves to the single-button overload, so true is showCoins: coins show and
        // the lone button has empty text.
        Show(400, 
            "Out of time", 
            "You're unable to play more on the Lite version today.\nBuy the full version on your iOS or Android device, or come back tomorrow", 
            string.Empty,
            null,
            true);
    }

    public void Move(Vector3 offset)
    {
        transform.localPosition += offset;
    }

    /// <summary>
    /// Turns the left button back on, for example after a Show with hideSingleButton.
    /// </summary>
    public void ShowSingleButton()
    {
        NGUITools.SetActive(m_leftButton.gameObject, true);
    }

    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public void LeftButton()
    {
        // Hiding comes before the callback, so a callback that calls Show again leaves the new
        // popup visible.
        if (m_hideOnClick)
        {
            Hide();
        }

        if (m_onLeftButton != null)
        {
            m_onLeftButton();
        }
    }

    public void RightButton()
    {
        if (m_hideOnClick)
        {
            Hide();
        }

        if (m_onRightButton != null)
        {
            m_onRightButton();
        }
    }
}
