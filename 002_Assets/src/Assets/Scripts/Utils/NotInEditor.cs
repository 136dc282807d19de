using UnityEngine;


/// <summary>
/// This object should be used for stripping out objects that the game doesn't need.  These objects
/// affect the speed and acount of memory required by the game and should be removed outside of the
/// editor and during a build.
/// </summary>
public class NotInEditor : MonoBehaviour {

	private void Start ()
	{		
		// Runs backwards because reparenting removes the child from this transform and shifts the
		// indexes of the rest.
		for (int i = transform.childCount - 1; i >= 0; i--) {
			Transform child = transform.GetChild (i);
			child.parent = transform.parent;
			child.gameObject.SetActive(true);
		}
		
		Destroy (gameObject);
	}
}
