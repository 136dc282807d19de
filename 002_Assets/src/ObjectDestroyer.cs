/*
 * Destroys every listed object, then its own game object, on Awake.
 */
using UnityEngine;
 
public class ObjectDestroyer : MonoBehaviour {

	public GameObject[] m_objects = null;
	
	void Awake()
	{
		foreach (GameObject go in m_objects)
		{
			Destroy(go);
		}

		Destroy(gameObject);
	}
}
