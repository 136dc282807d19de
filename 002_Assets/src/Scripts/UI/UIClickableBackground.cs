/*
 * Base behaviour for popups with a clickable background. While enabled, it forwards clicks on
 * m_background to the overridable OnBackgroundClick. With m_delayDestruction set, destroying the
 * popup leaves a copy of the background under the parent for 0.1 seconds. One static slot holds
 * that copy, so a popup enabling or another delayed destroy removes it at once.
 */
using System.Collections;
using UnityEngine;
using Velverix.Utilities;

public class UIClickableBackground : MonoBehaviour
{
	public bool m_delayDestruction = false;
	public GameObject m_background;
	
	/// <summary>
	/// Shared by every instance and subclass, so at most one lingering background exists.
	/// </summary>
	private static GameObject		s_activeBackground				= null;
	
	#region Monobehaviours
	protected virtual void OnEnable()
	{
		if (s_activeBackground != null)
       	{
			DestroyImmediate(s_activeBackground);
			s_activeBackground = null;
       	}
       	
		if (m_background != null)
        	UIEventListener.Get(m_background).onClick += OnBackgroundClick;
	}
	
	protected virtual void OnDisable()
	{
		if (m_background != null)
        	UIEventListener.Get(m_background).onClick -= OnBackgroundClick;
	}
	
	protected virtual void OnDestroy()
	{
		if (m_delayDestruction && m_background != null)
			Coroutiner.StartRoutine(DelayedDestroyRoutine(m_background));
	}
	
	#endregion
	
	private IEnumerator DelayedDestroyRoutine(GameObject backgroundObject)
	{
		if (s_activeBackground != null)
			DestroyImmediate(s_activeBackground);
			
		GameObject go = NGUITools.AddChild(transform.parent.gameObject, backgroundObject);
		go.GetComponent<UISprite>().enabled = true;
		s_activeBackground = go;
		yield return new WaitForSeconds(0.1f);
		
		// Checked again because another popup may have removed the copy during the wait.
		if (s_activeBackground != null)
		{
			DestroyImmediate(s_activeBackground);
			s_activeBackground = null;
		}
	}
	
	protected virtual void OnBackgroundClick(GameObject background) { }
}
