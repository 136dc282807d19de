using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The new career's manager avatars: a button each; a tap selects it (OnSelected), a second tap deselects it.
/// The first avatar is selected at the start.
/// </summary>
public class UIAvatarSelector : MonoBehaviour
{
	[Serializable]
	public class AvatarMapping
	{
		public GameObject m_button;
		public GameObject m_selection;
		public string m_largeSpriteName;
		public bool m_isFemale;
	}

	public static Action<AvatarMapping> OnSelected = null;

	public List<AvatarMapping> m_avatars = new List<AvatarMapping>();

	public AvatarMapping SelectedAvatar { get; private set; }

	private void Start()
	{
		if (m_avatars.Count > 0)
		{
			Select(m_avatars[0]);
		}
	}

	/// <summary>
	/// Listeners are added here and removed in OnDisable. A disabled selector takes no taps, and a
	/// re-enable does not add them twice.
	/// </summary>
	private void OnEnable()
	{
		foreach (AvatarMapping avatar in m_avatars)
		{
			UIEventListener.Get(avatar.m_button).onClick += OnAvatarClick;
		}
	}

	private void OnDisable()
	{
		foreach (AvatarMapping avatar in m_avatars)
		{
			UIEventListener.Get(avatar.m_button).onClick -= OnAvatarClick;
		}
	}

	private void OnAvatarClick(GameObject button)
	{
		AvatarMapping avatar = m_avatars.Find(a => a.m_button == button);
		// Tapping the selected avatar deselects it, leaving SelectedAvatar null.
		Select(avatar == SelectedAvatar ? null : avatar);
	}

	private void Select(AvatarMapping avatar)
	{
		SelectedAvatar = avatar;
		foreach (AvatarMapping a in m_avatars)
		{
			a.m_selection.SetActive(a == avatar);
		}

		// OnSelected is not raised on a deselection.
		if (avatar != null && OnSelected != null)
		{
			OnSelected(avatar);
		}
	}
}
