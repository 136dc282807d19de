/*
 * Resizes a button's background sprite and collider to fit a row of child elements and lays those
 * elements out side by side whenever a tracked label's text changes. A resize hides the widget,
 * waits five frames, measures each element's bounds and packs them leftward, sets the sprite and
 * collider sizes, and fades back in. Sizing and positioning options decide whether the sprite is
 * re-centred or shifted from its starting position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAutoResizeButton : MonoBehaviour
{
	public List<Transform> m_sourceWidgets;

	public UISprite m_targetSprite;

	public Vector2 m_targetPadding = Vector2.zero;

	public float m_elementPadding;

	public float m_fadeTime = 0.1f;

	public bool m_updatePosition;

	public bool m_skipFade;

	public float m_offsetPosition;

	public Vector2 m_colliderSizeScale = Vector2.one;

	private BoxCollider m_collider;

	private UIWidget m_widget;

	private bool m_isResizing;

	private Vector3 m_startPosition = Vector3.zero;

	private float m_startAlpha = 1f;

	private void Awake()
	{
		m_startPosition = base.transform.localPosition;
		m_collider = GetComponent<BoxCollider>();
		m_widget = base.gameObject.GetComponent<UIWidget>();
		// Sorted by descending x, so the rightmost element comes first and anchors the row.
		m_sourceWidgets.Sort((Transform t1, Transform t2) => t2.localPosition.x.CompareTo(t1.localPosition.x));
		if (m_targetSprite == null)
		{
			m_targetSprite = GetComponent<UISprite>();
		}
		m_startAlpha = m_targetSprite.alpha;
	}

	private void OnEnable()
	{
		m_isResizing = false;
		// Runs a resize on every enable, before the label subscriptions are added; OnDisable
		// removes them again.
		OnTextChanged();
		foreach (Transform sourceWidget in m_sourceWidgets)
		{
			UILabel label = sourceWidget.GetComponent<UILabel>();
			if (label != null)
			{
				label.onTextChanged += OnTextChanged;
			}
		}
	}

	private void OnDisable()
	{
		foreach (Transform sourceWidget in m_sourceWidgets)
		{
			UILabel label = sourceWidget.GetComponent<UILabel>();
			if (label != null)
			{
				label.onTextChanged -= OnTextChanged;
			}
		}
	}

	public void OnTextChanged()
	{
		// A text change that arrives while a resize is running does not start a second one.
		if (!m_isResizing)
		{
			StartCoroutine(ResizeFrameRoutine());
		}
	}

	private IEnumerator ResizeFrameRoutine()
	{
		m_isResizing = true;
		if (!m_skipFade)
		{
			// While fading, the widget stays invisible for the five frames it waits before
			// measuring, and measuring happens only after those frames.
			m_widget.alpha = 0f;
			for (int i = 0; i < 5; i++)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			m_widget.alpha = m_startAlpha;
		}
		// Without both a collider and a target sprite the measuring and sizing are skipped
		// entirely.
		if ((bool)m_collider && (bool)m_targetSprite)
		{
			Vector2 size = Vector2.zero;
			Transform previous = null;
			foreach (Transform sourceWidget in m_sourceWidgets)
			{
				if ((bool)previous)
				{
					// The first element keeps its place. Each later one sits at minus the width
					// gathered so far, so elements 60 and 40 wide with padding 10 put the second
					// at x = -70.
					sourceWidget.localPosition = new Vector3(0f - size.x, sourceWidget.localPosition.y, sourceWidget.localPosition.z);
				}
				Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(sourceWidget);
				// Only the width is multiplied by the element's local scale; the height comes from
				// the raw bounds.
				float width = bounds.size.x * sourceWidget.transform.localScale.x;
				size.x += width + m_elementPadding;
				size.y = Mathf.Max(size.y, bounds.size.y);
				previous = sourceWidget;
			}
			size += m_targetPadding;
			if (m_updatePosition)
			{
				// Centres the sprite on the packed row, which extends leftward from x = 0, and
				// moves the collider centre with it.
				m_targetSprite.transform.localPosition = new Vector3(0f - size.x * 0.5f, m_targetSprite.transform.localPosition.y);
				m_collider.center = m_targetSprite.transform.localPosition;
			}
			else if (m_offsetPosition != 0f)
			{
				// Moves the sprite from this object's Awake position by the amount the new width
				// exceeds the sprite's current width, times the factor. For example, 150 against
				// 120 with a factor of 0.5 gives +15.
				m_targetSprite.transform.localPosition = m_startPosition + new Vector3(Mathf.Max(0f, size.x - m_targetSprite.width) * m_offsetPosition, 0f);
			}
			// The sizes are truncated to whole pixels.
			m_targetSprite.SetDimensions((int)size.x, (int)size.y);
			m_collider.size = new Vector2(size.x * m_colliderSizeScale.x, size.y * m_colliderSizeScale.y);
		}
		NGUISpritePlatformSpecifics platformSpecifics = GetComponent<NGUISpritePlatformSpecifics>();
		if (platformSpecifics != null)
		{
			platformSpecifics.ApplyBoxColliderScaling(m_collider.size);
		}
		if (!m_skipFade)
		{
			// Passes 1 / m_fadeTime, which is 10 for the default 0.1, as the fade rate from alpha
			// 0 to the starting alpha.
			WidgetTools.Fade(m_widget, 0f, m_startAlpha, 1f / m_fadeTime);
		}
		m_isResizing = false;
	}
}
