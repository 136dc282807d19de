/*
 * Its only behaviour is logging an error on Start.
 */
using UnityEngine;

[ConsiderRemovingClass]
public class SceneLoader : MonoBehaviour
{
	#region Methods: private

	private void Start ()
	{
		Debug.LogError("NOT IN USE ANY MORE!");
	}
	
	#endregion
}
