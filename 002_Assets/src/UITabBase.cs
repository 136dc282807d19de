/*
 * A tab that records whether it is active and shows or hides its target object to match.
 */
using UnityEngine;

public class UITabBase : MonoBehaviour
{
	public GameObject m_target = null;

	public bool IsActive { get; private set; }

	public virtual void Activate()
	{
		IsActive = true;
		m_target.SetActive(IsActive);
	}

	public virtual void Deactivate()
	{
		IsActive = false;
		m_target.SetActive(IsActive);
	}
}
