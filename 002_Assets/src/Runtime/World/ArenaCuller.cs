/*
 * Each frame, turns groups of scenery on or off depending on whether any of their marker
 * transforms lies inside the camera's bounds; while a sequence is active, every group stays on.
 */
using System;
using UnityEngine;

public class ArenaCuller : MonoBehaviour {

	[Serializable]
	public class Content {
		public Transform[] transforms;
		public GameObject gameObject;
	}

	private CameraFollowTarget m_cameraFollowScript;
	public Content[] m_content;

	void Update () {
		// Looked up lazily and retried each frame until the main camera carries the component.
		if(m_cameraFollowScript == null)
		{
			m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();
		}
		if(m_cameraFollowScript != null)
		{
			bool useSequenceCheck = GameManager.HasInstance && GameManager.Instance.GetSequenceOverseer.ActiveSequence != null;
			Rect cameraBounds = m_cameraFollowScript.CameraBounds;
			foreach (Content culledContent in m_content)
			{
				bool shouldBeEnabled = false;
				if(!useSequenceCheck)
				{
					foreach (Transform transform in culledContent.transforms)
					{
						if (cameraBounds.Contains(transform.position))
						{
							shouldBeEnabled = true;
							break;
						}
					}
				}
				else
				{
					shouldBeEnabled = true;
				}
				
				// SetActive is called only when the state actually changes.
				if(shouldBeEnabled && !culledContent.gameObject.activeSelf ||
					!shouldBeEnabled && culledContent.gameObject.activeSelf)
				{
					culledContent.gameObject.SetActive(shouldBeEnabled);
				}
			} 
		}
	}
}
