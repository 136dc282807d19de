/*
 * Marks its GameObject in Awake so it survives scene loads.
 */
using UnityEngine;

public class PersistentGameObject : MonoBehaviour 
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
