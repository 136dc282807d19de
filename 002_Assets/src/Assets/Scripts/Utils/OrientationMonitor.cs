/*
 * Maps device rotations to a shared game orientation. OnDeviceRotated picks the target, and
 * FlipRoutine pauses time, waits frames, switches GameOrientation halfway, fires the event, and
 * then restores the time scale.
 */
using UnityEngine;
using System.Collections;

public class OrientationMonitor : MonoBehaviour
{
    public enum EGameOrientation
    {
        Landscape,
        PortraitUp,
        PortraitDown
    }

    public static event System.Action<EGameOrientation> EventOrientationFlipped;

    public float m_flipTime = 2f;

    /// <summary>
    /// Static, so every listener reads a single value. OnDestroy resets it to Landscape.
    /// </summary>
    public static EGameOrientation GameOrientation = EGameOrientation.Landscape;
	
	private bool m_isFlipping;
	private DeviceOrientation m_currentOrientation;

    private void Awake()
    {
		Destroy (this);
    }

    private void Start()
    {
		m_currentOrientation = Input.deviceOrientation;
		GameOrientation = EGameOrientation.Landscape;	
    }

    private void OnDestroy()
    {
		GameOrientation = EGameOrientation.Landscape;
    }

    private void Update()
    {

    }
	
	/// <summary>
	/// Reads Input.deviceOrientation rather than parsing the argument. Face-up, face-down and
	/// unknown states return after updating m_currentOrientation, with no flip.
	/// </summary>
	public void OnDeviceRotated(string orientation)
	{
		Debug.Log("OrientationMonitor.OnDeviceRotated: " + orientation);
		
		if (Input.deviceOrientation != m_currentOrientation)
		{
			Debug.Log("Orientation changed - " + m_currentOrientation + " -> " + Input.deviceOrientation);
			
			m_currentOrientation = Input.deviceOrientation;

			EGameOrientation newOrientation = EGameOrientation.Landscape;
			
			if (Input.deviceOrientation == DeviceOrientation.Portrait)
			{
				// Which portrait pose counts as up depends on the current landscape screen
				// rotation, and upside-down portrait uses the reverse mapping.
				if (Screen.orientation == ScreenOrientation.LandscapeRight)
				{
					newOrientation = EGameOrientation.PortraitUp;
				}	
				else
				{
					newOrientation = EGameOrientation.PortraitDown;
				}	
			}
			else if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
			{
				if (Screen.orientation == ScreenOrientation.LandscapeRight)
				{
					newOrientation = EGameOrientation.PortraitDown;
				}	
				else
				{
					newOrientation = EGameOrientation.PortraitUp;
				}	
			}	
			else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft
				|| Input.deviceOrientation == DeviceOrientation.LandscapeRight)
			{
				newOrientation = EGameOrientation.Landscape;
			}	
			else
			{
				return;
			}

			// A request that arrives while a flip is running is dropped, not queued.
			if (newOrientation == GameOrientation || m_isFlipping)
			{
				return;
			}

			StartCoroutine(FlipRoutine(m_flipTime, newOrientation));
		}
	}

    private IEnumerator FlipRoutine(float time, EGameOrientation orientation)
    {
		m_isFlipping = true;
		
		float timeScaleBackup = Time.timeScale;
		
		Time.timeScale = 0.0f;
		
		// Counts frames because time scale is zero. For example, 60 fps for 2 seconds gives 120
		// frames with the switch at frame 60. A target frame rate of zero or below skips both
		// waits.
		int routineFrameLength = Mathf.CeilToInt(Application.targetFrameRate * time);
		
		int midPoint = routineFrameLength / 2;
		
		int frameCounter = 0;
		
		// Wait to fire flipped event
		while (frameCounter < midPoint)
		{
			yield return new WaitForEndOfFrame();
			frameCounter++;
		}
		
		GameOrientation = orientation;
		
		if (EventOrientationFlipped != null)
		{
			EventOrientationFlipped(orientation);
		}
		
		Debug.Log("OrientationMonitor.FlipRoutine: Fired event");
		
		// Wait to end
		while (frameCounter < routineFrameLength)
		{
			yield return new WaitForEndOfFrame();
			frameCounter++;
		}
		
		Debug.Log("OrientationMonitor.FlipRoutine: Routine finished");
		
		Time.timeScale = timeScaleBackup;
		
		m_isFlipping = false;
	}
}
