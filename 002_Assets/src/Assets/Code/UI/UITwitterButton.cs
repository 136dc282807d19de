using UnityEngine;

/// <summary>
/// A button that tweets its text (the twitter handler asks first and logs in if needed).
/// </summary>
public class UITwitterButton : MonoBehaviour
{
	/// <summary>
	/// Set in the inspector and posted unchanged.
	/// </summary>
	public string m_status;

	private void OnClick()
	{
		StaticTwitterHandler.PostStatus(m_status, null, transform.parent);
	}
}
