/*
 * Modal message popup with optional OK, cancel, back-arrow and shop-link buttons.
 * InitializeAndShow (ChangeMessage only forwards to it) activates the object, sets the texts and
 * picks the buttons, and ActivateShopLink swaps OK for the shop link and back arrow. Each button,
 * and Escape while OK, cancel or the back arrow is visible, first runs InternalClose and then the
 * caller's callback. InternalClose closes the popup unless auto-close is off, in which case it
 * keeps the popup open, hides every button and can replace the message. OnEnable wires the
 * handlers and OnDisable removes them.
 */
using UnityEngine;

[ConsiderRenamingClass]
public class UIShopLoadingPopup : MonoBehaviour
{
	/// <summary>
	/// Static, so with several instances it reflects whichever popup was last shown or closed.
	/// </summary>
	public static bool IsShowing { get; private set; }

	public UILabel m_titleLabel;
	public UILabel m_messageLabel;
	public GameObject m_okButton;
	public GameObject m_cancelButton;
	public GameObject m_backArrowButton;
	public GameObject m_largeMiddleShopLink;

	/// <summary>
	/// Turned off only through SetAutoClose; Close and a dismissable InitializeAndShow set it back
	/// to true.
	/// </summary>
	private bool m_doAutoClose = true;
	private string m_dontAutoCloseText = string.Empty;

	public System.Action m_onOkButtonClicked;
	public System.Action m_onCancelButtonClicked;

	private void OnEnable()
	{
		UIEventListener.Get( m_okButton).onClick += OnOkButtonClicked;
		UIEventListener.Get( m_cancelButton).onClick += OnCancelButtonClicked;
		UIEventListener.Get( m_backArrowButton ).onClick += OnCancelButtonClicked;
		UIEventListener.Get( m_largeMiddleShopLink ).onClick += OnShopButtonClicked;
	}

	private void OnDisable()
	{
		UIEventListener.Get( m_okButton).onClick -= OnOkButtonClicked;
		UIEventListener.Get( m_cancelButton).onClick -= OnCancelButtonClicked;
		UIEventListener.Get( m_largeMiddleShopLink ).onClick -= OnShopButtonClicked;
		UIEventListener.Get( m_backArrowButton ).onClick -= OnCancelButtonClicked;
	}

	public void InitializeAndShow( string title, string message, bool isDismissable, System.Action onOkClick = null, bool enableCancelButton = false, System.Action onCancelClick = null )
	{
	// Activating first runs OnEnable, so the click handlers are registered before any button
	// becomes visible.
	if( false == gameObject.activeSelf )
		{
			gameObject.SetActive( true );
		}

        m_titleLabel.text = title;
        m_messageLabel.text = message;
		IsShowing = true;

		// A non-dismissable popup shows no buttons, so neither clicks nor Escape can close it; it
		// stays until Close is called, and an earlier SetAutoClose(false) is kept.
		if( isDismissable )
		{
			m_okButton.SetActive( true );
			if( enableCancelButton )
			{
				m_cancelButton.SetActive( true );
			}
			else
			{
				m_cancelButton.SetActive( false );
			}

			SetAutoClose( true );
		}
		else
		{
			m_okButton.SetActive( false );
			m_cancelButton.SetActive( false );
		}


		// Both callbacks are replaced on every call, so passing null clears the earlier ones.
		m_onOkButtonClicked = onOkClick;
		m_onCancelButtonClicked = onCancelClick;

		// These are hidden on every call, so ActivateShopLink must come after InitializeAndShow to
		// show them.
		m_largeMiddleShopLink.SetActive( false );
		m_backArrowButton.SetActive ( false );
	}

	void HideAllButtons()
	{
		m_okButton.SetActive( false );
		m_cancelButton.SetActive( false );
		m_largeMiddleShopLink.SetActive( false );
		m_backArrowButton.SetActive ( false );
	}

	public void ChangeMessage( string title, string message, bool isDismissable, System.Action onOkClick = null, bool enableCancelButton = false, System.Action onCancelClick = null )
	{
		InitializeAndShow( title, message, isDismissable, onOkClick, enableCancelButton, onCancelClick );
	}

	public void ActivateShopLink()
	{
		m_largeMiddleShopLink.SetActive( true );
		m_backArrowButton.SetActive ( true ); 
		m_okButton.SetActive ( false );
	}

	/// <summary>
	/// Call after InitializeAndShow to keep the popup open on a click, because a dismissable
	/// InitializeAndShow resets auto-close to true. An empty message leaves the current text in
	/// place when a button is pressed.
	/// </summary>
	public void SetAutoClose( bool autoClose, string message = "" )
	{
		m_doAutoClose = autoClose;
		m_dontAutoCloseText = message;
	}

	void InternalClose()
	{
		if( m_doAutoClose )
		{
			Close();
		}
		else
		{
			if( m_dontAutoCloseText.Length > 0)
			{
				m_messageLabel.text = m_dontAutoCloseText ;
			}
			HideAllButtons();
		}
	}

	public void Close()
	{
		IsShowing = false;
		// Restores auto-close so that the next showing starts with the default behaviour.
		SetAutoClose( true );
		gameObject.SetActive( false );
	}

	void OnOkButtonClicked( GameObject buttonObject )
	{
		InternalClose();

		if( null != m_onOkButtonClicked )
		{
			m_onOkButtonClicked();
		}

	}

	void OnShopButtonClicked (GameObject buttonObject)
	{
		InternalClose();

		if (m_largeMiddleShopLink == null) {
			return;
		}

		// The shop menu opens only if the link object carries a ShopLinkButton; otherwise the
		// click just closes the popup.
		ShopLinkButton shopLink = m_largeMiddleShopLink.GetComponent<ShopLinkButton>();

		if (shopLink == null) {
			return;
		}

		shopLink.GotoShopMenu();
	}

	private void Update()
	{
		// Escape counts as cancel, but only while one of those three buttons is visible.
		if ( Input.GetKeyDown( KeyCode.Escape ) && ( m_okButton.activeSelf || m_cancelButton.activeSelf || m_backArrowButton.activeSelf ) )
		{
			OnCancelButtonClicked( null );
		}
	}

	void OnCancelButtonClicked( GameObject buttonObject )
	{
		InternalClose();

		if( null != m_onCancelButtonClicked )
		{
			m_onCancelButtonClicked();
		}
	}
}
