/*
 * Draws a trail that follows the finger during a swipe, driven by InputWrapper's swipe and
 * touch-up events. A trail is spawned from the prefab at the swipe start, hidden by clearing its
 * tint colour, and shown once a later point moves it. ShowTrailCheck decides whether the current
 * ball situation allows a trail at all. Swipe end and touch up drop the reference so the next
 * swipe spawns a new trail, and a trail that never became visible is destroyed on touch up.
 */
using UnityEngine;

public class InputUI : MonoBehaviour
{
	/// <summary>
	/// Time.timeSinceLevelLoad at the last trail spawn; it is set even though the trail starts
	/// hidden.
	/// </summary>
	public static float lastShowTime { get; private set; }
	public GameObject 	m_swipeTrailPrefab;

	private GameObject	m_currentTrail;
	private Vector2		m_swipeStart = Vector2.zero;
	private bool		m_isVisible;
	/// <summary>
	/// The prefab material's own tint, saved so ShowTrail can restore it after HideTrail set it to
	/// clear.
	/// </summary>
	private Color		m_trailMaterialColor = Color.white;

	private TrailRenderer m_currentTrailRenderer;
	private int m_trailIndex = -1;

	//-----------------------------------------------------------
	// BUILT IN UNITY FUNCTIONS
	//-----------------------------------------------------------
	void OnEnable()
	{
		InputWrapper.EventSwipeStart += OnSwipeStart;
		InputWrapper.EventSwipe 	 += OnSwipe;
		InputWrapper.EventSwipeEnd	 += OnSwipeEnd;
		InputWrapper.EventTouchUp	 += OnGotTouchUp;
	}
	
	void OnDisable()
	{
		InputWrapper.EventSwipeStart -= OnSwipeStart;
		InputWrapper.EventSwipe 	 -= OnSwipe;
		InputWrapper.EventSwipeEnd 	 -= OnSwipeEnd;
		InputWrapper.EventTouchUp	 -= OnGotTouchUp;
	}

	//-----------------------------------------------------------
	// EVENT HANDLERS
	//-----------------------------------------------------------

	void OnSwipeStart(Gesture gesture)
	{
		m_swipeStart = MathHelper.ConvertInputPosToWorld(gesture);
		// Only one trail exists at a time; a new start while one is active is ignored.
		if (m_currentTrail == null && ShowTrailCheck())
		{
			SpawnTrail(m_swipeStart);
		}
	}

	void OnSwipe(Gesture gesture)
	{
		// If no trail was spawned at the start, the check is retried on every swipe update. The
		// trail is then spawned at the stored start point and moved at once to the current point,
		// which makes it visible.
		if (m_currentTrail == null)
		{
            if (ShowTrailCheck() == true)
            {
                Vector2 newPosition = MathHelper.ConvertInputPosToWorld(gesture);
			    SpawnTrail(m_swipeStart);
			    AddTrailPoint(newPosition);   
            }
		}
		else
		{
			AddTrailPoint(MathHelper.ConvertInputPosToWorld(gesture));
		}
	}

	private bool ShowTrailCheck()
	{
		// Without these managers or an InputTimer, no trail is shown.
		if (!TeamManager.HasInstance || !PlayerController.HasInstance || PlayerController.Instance.InputTimer == null)
		{
			return false;
		}

		InputTimer.EActionType inputTimerActionType = PlayerController.Instance.InputTimer.LastActionTaken;
		// True when the PC team last had the ball and the last action was a shot or corner kick. A
		// trail is allowed only if aftertouch cannot still be applied to such a kick, and either a
		// PC player holds the ball or it is loose with no opposing receiver.
		bool hideTrailFromAfterTouchableShots = (Ball.Instance.WasLastPossessionPCTeam && ((inputTimerActionType == InputTimer.EActionType.CornerKick) || (inputTimerActionType == InputTimer.EActionType.Shot)));

		// building a long simple if, otherwise people will forget about all the cases
		// already tried to put/move the checks in other places and it it just not possible account for all cases without making a mess
        bool canShowTrail = (!(Ball.Instance.CanApplyAftertouch && hideTrailFromAfterTouchableShots) &&
                            ((Ball.Instance.PlayerInPossession != null && Ball.Instance.PlayerInPossession.IsPCPlayer) ||
                            (Ball.Instance.IsLoose && TeamManager.Instance.GetOpposingTeam(TeamManager.Instance.PlayerControlledTeam).Receiver == null)));

        return canShowTrail;
    }

    void OnSwipeEnd(Gesture gesture, Vector2 swipeStart, Vector2 swipeEnd, Vector2 swipeDirection, float swipeTime, float swipeCurveAngle)
    {
		// The last point moves the trail to the swipe end. The trail object stays under this
		// transform; only the references are dropped.
		AddTrailPoint(swipeEnd);

		m_currentTrail = null;
		m_currentTrailRenderer = null;
	}

	private void OnGotTouchUp(Gesture gesture)
	{
		if (m_currentTrail != null)
		{
			// A trail that never moved, as after a tap, is still invisible and is destroyed; a
			// visible one is left in place.
			if (m_isVisible == false)
			{
				Object.Destroy(m_currentTrail.gameObject);
			}
			
			m_currentTrail = null;
			m_currentTrailRenderer = null;
		}
	}

	private void SpawnTrail(Vector2 startPoint)
	{
		// Swipe points arrive in world coordinates and are converted through MathHelper before
		// placing the trail.
		Vector2 newTrailPosition = MathHelper.ConvertWorldPosToScreen(startPoint);

		m_currentTrail = Instantiate(m_swipeTrailPrefab, newTrailPosition, Quaternion.identity) as GameObject;
		m_currentTrail.transform.parent = this.transform;
		m_currentTrailRenderer = m_currentTrail.GetComponent<TrailRenderer>();
		// Renderer.material gives this renderer its own material instance, so reading and tinting
		// it leaves the prefab's shared material untouched.
		m_trailMaterialColor = m_currentTrailRenderer.material.GetColor("_TintColor");

		HideTrail();
		lastShowTime = Time.timeSinceLevelLoad;
	}

	private void AddTrailPoint(Vector2 trailPoint)
	{
		if (m_currentTrail != null)
		{
			Vector2 newTrailPosition = MathHelper.ConvertWorldPosToScreen(trailPoint);
			
			m_currentTrail.transform.position = newTrailPosition;
			// The first move after spawning reveals the trail.
			if (m_isVisible == false)
			{
				ShowTrail();   
			}
		}
	}

	private void HideTrail()
	{
		m_isVisible = false;
		m_currentTrailRenderer.material.SetColor("_TintColor", Color.clear);   
	}

	private void ShowTrail()
	{
		m_isVisible = true;
		m_currentTrailRenderer.material.SetColor("_TintColor", m_trailMaterialColor);
	}

}
