/*
 * Shows a modal popup with a title, an accept button whose width fits its label, and a cancel
 * button. A content prefab is instantiated under m_contentParent. Either button calls its callback
 * and then destroys the whole popup.
 */
using System;
using UnityEngine;

public class UIDefaultPopup : MonoBehaviour
{
	public UISprite m_inputBlocker;

	public UILabel m_titleLabel;

	public UILabel m_acceptButtonLabel;

	public UISprite m_acceptButtonBackground;

	public BoxCollider m_acceptButtonCollider;

	public GameObject m_contentParent;

	public GameObject m_acceptButton;

	public GameObject m_cancelButton;

	private Action m_onAccept;

	private Action m_onCancel;

	private void OnEnable()
	{
		// OnDisable removes these listeners and clears both callbacks, so a popup that is disabled
		// and enabled again after ShowPopup has no callbacks left.
		UIEventListener.Get(m_acceptButton).onClick += OnAcceptButtonClick;
		UIEventListener.Get(m_cancelButton).onClick += OnCancelButtonClick;
	}

	private void OnDisable()
	{
		UIEventListener.Get(m_acceptButton).onClick -= OnAcceptButtonClick;
		UIEventListener.Get(m_cancelButton).onClick -= OnCancelButtonClick;
		m_onAccept = null;
		m_onCancel = null;
	}

	public GameObject ShowPopup(string acceptButton, string title, GameObject contentPrefab, Action onCancel, Action onAccept)
	{
		m_acceptButtonLabel.text = acceptButton;
		m_titleLabel.text = title;
		m_onAccept = onAccept;
		m_onCancel = onCancel;
		ResizeButtons();
		// Returns the new content instance so the caller can fill it in.
		return NGUITools.AddChild(m_contentParent, contentPrefab);
	}

	private void Close()
	{
		// The popup's own GameObject is destroyed after the callback has run.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnAcceptButtonClick(GameObject go)
	{
		if (m_onAccept != null)
		{
			m_onAccept();
		}
		Close();
	}

	private void OnCancelButtonClick(GameObject go)
	{
		if (m_onCancel != null)
		{
			m_onCancel();
		}
		Close();
	}

	private void ResizeButtons()
	{
		// drawingDimensions is NGUI's (left, bottom, right, top), so z is the right edge of the
		// label's drawn text.
		float z = m_acceptButtonLabel.drawingDimensions.z;
		// Background width is the text's right edge plus the left and right borders, so 120 + 20 +
		// 20 = 160.
		m_acceptButtonBackground.SetDimensions((int)(z + (float)(m_acceptButtonBackground.border.x + m_acceptButtonBackground.border.z)), m_acceptButtonBackground.height);
		// The label is placed at -(width - left border), which is -140 in the example above; only
		// the accept button is resized.
		m_acceptButtonLabel.transform.localPosition = new Vector3(0f - ((float)m_acceptButtonBackground.width - (float)m_acceptButtonBackground.border.x), m_acceptButtonLabel.transform.localPosition.y, m_acceptButtonLabel.transform.localPosition.z);
	}
}
