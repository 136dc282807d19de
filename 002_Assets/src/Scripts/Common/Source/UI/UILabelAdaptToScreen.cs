/*
 * Keeps a font reference and caches the required UILabel in Start; nothing more happens here.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UILabelAdaptToScreen : MonoBehaviour
{
	public UIFont m_nextFont;

	private UILabel m_label;

	private void Start()
	{
		m_label = GetComponent<UILabel>();
	}

	private void OnEnable()
	{
	}
}
