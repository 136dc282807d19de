using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Custom object loader that loads objects over time.
// I use this for how I customize my scene loading to make
// it (hopefully) crazy efficient.
public class Loader : MonoBehaviour 
{
	public Transform m_root;
	public GameObject[] m_lastActivate;
	
	// Use this for initialization
	IEnumerator Start () 
	{
		// Children are deactivated before the root is turned on, so they do not all wake in the
		// same frame.
		List<GameObject> children	= new List<GameObject>();
		
		// Get children
		for(int i = 0; i < m_root.childCount; i++) {
			GameObject go	= m_root.GetChild(i).gameObject;
			go.SetActive(false);
			children.Add(go);
		}
		
		// Activate root
		m_root.gameObject.SetActive(true);
		
		// Activate children
		foreach(GameObject go in children) {
			// One child is activated per frame, at the end of that frame.
			go.SetActive(true);
			yield return new WaitForEndOfFrame();
		}
		
		// These should be called in ORDERED fashion.
		if(m_lastActivate != null){
			// Activated in array order, after every child.
			foreach(GameObject go in m_lastActivate){
				go.SetActive(true);
			}
		}
	}
}
