using UnityEngine;

public class HandlerGroupPersistent : MonoBehaviour 
{
	// Singleton
	private static HandlerGroupPersistent groupInstance = null;
	
	/// <summary>
	/// The first instance survives scene loads, and later copies are destroyed at once.
	/// </summary>
	void Awake()
	{
		// Make sure you are the only HandlerGroupPersistent.
		if(groupInstance == null) {
			groupInstance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			DestroyImmediate(gameObject);
		}
	}
}
