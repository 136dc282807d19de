/*
 * Stores the device orientation at Awake and refreshes it when OnDeviceRotated is called. The
 * string argument is only logged.
 */
using UnityEngine;

public class OrientationFixer : MonoBehaviour 
{
	private DeviceOrientation m_currentOrientation;

	private void Awake()
	{
		m_currentOrientation = Input.deviceOrientation;
	}

	public void OnDeviceRotated(string orientation)
	{
		Debug.Log("OrientationMonitor.OnDeviceRotated: " + orientation);
		
		if (Input.deviceOrientation != m_currentOrientation)
		{
			m_currentOrientation = Input.deviceOrientation;
		}
	}
}
