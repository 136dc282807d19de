/*
 * Drives a goalkeeper's dive and jump animations by hooking UIPlayer's animation-override event
 * while either action is running. StartDive and StartJump set a flag, subscribe
 * OnOverridePlayerAnimation and set a ball reflection direction. UpdateDiveState picks the dive
 * pose from a height, and OnOverridePlayerAnimation turns that state into an animation each time
 * UIPlayer asks. EndDive and EndJump unsubscribe again. GameManager's half-time and game-over
 * events reset everything through OnGameWhistle.
 */
using UnityEngine;

public class UIGoalKeeper : MonoBehaviour {
	UIPlayer            m_uiPlayer                  = null;
	Player              m_player                    = null;
	Transform           m_thisTransform             = null;

	UIPlayer.EDiveState m_diveState                 = UIPlayer.EDiveState.Mid;
	UIPlayer.EDirection m_diveDirection             = UIPlayer.EDirection.West;
	UIPlayer.EJumpState m_jumpState;

	public float        m_runSpeed                  = 0.1f;

	bool                m_diveStarted               = false;
	bool                m_jumpStarted               = false;
	bool                m_animationsOverride        = false;
	/// <summary>
	/// Latches once the dive state rises above Low; after that, a Low state is shown as Mid so the
	/// pose does not drop back down during the same dive.
	/// </summary>
	bool				m_hasDivedAboveLow			= false;

	public float RunSpeed {
		get { return m_runSpeed; }
	}
	
	public bool IsDiving {
		get { return m_diveStarted; }
	}

	public bool IsJumping {
		get { return m_jumpStarted; }
	}

	public UIPlayer.EDiveState DiveState {
		get { return m_diveState; }
	}

	void Awake() {
		m_uiPlayer  = GetComponent<UIPlayer>();
		m_player    = GetComponent<Player>();
		m_thisTransform = transform;
	}
	
	/// <summary>
	/// Handlers attach only if a GameManager exists at enable time; OnDisable detaches them the
	/// same way.
	/// </summary>
	void OnEnable() {
		if (GameManager.HasInstance) {
			GameManager.Instance.OnHalfTime		+= OnGameWhistle;
			GameManager.Instance.OnGameOver		+= OnGameWhistle;
		}
	}

	void OnDisable() {
		if (GameManager.HasInstance) {
			GameManager.Instance.OnHalfTime     -= OnGameWhistle;
			GameManager.Instance.OnGameOver     -= OnGameWhistle;
		}
		
		// Detaching here keeps UIPlayer from calling into a disabled keeper.
		StopOverrideAnimations();
	}

	/// <summary>
	/// The flag stops a second subscription, so one StopOverrideAnimations call fully detaches the
	/// handler.
	/// </summary>
	public void OverrideAnimations() {
		if (!m_animationsOverride) {
			m_uiPlayer.EventAnimationOverride   += OnOverridePlayerAnimation;
			m_animationsOverride = true;
		}
	}

	public void StopOverrideAnimations() {
		if (m_animationsOverride) {
			m_uiPlayer.EventAnimationOverride   -= OnOverridePlayerAnimation;
			m_animationsOverride = false;
		}
	}

	/// <summary>
	/// The handler returns true on every path, so while subscribed it decides every animation. A
	/// dive takes priority over a jump, and lowHalf compares the keeper's y with the pitch centre.
	/// </summary>
	bool OnOverridePlayerAnimation(UIPlayer.EDirection direction, UIPlayer player, out UIPlayer.EAnimation animation) {
		bool lowHalf = m_player.Physics.Position.y < GameGlobals.Pitch.CenterPoint.y;

		if (m_diveStarted) {
			if (m_hasDivedAboveLow && m_diveState == UIPlayer.EDiveState.Low) {
				m_diveState = UIPlayer.EDiveState.Mid;
			}

			// Uses the numeric order of EDiveState, so any state whose value exceeds Low counts as
			// above it.
			if ( !m_hasDivedAboveLow && (int)m_diveState > (int)UIPlayer.EDiveState.Low) {
				m_hasDivedAboveLow = true;
			}

			animation = UIPlayer.GetDiveAnimation(m_diveState, m_diveDirection, lowHalf);
			return true;
		}
		
		if (m_jumpStarted) {
			animation = UIPlayer.GetJumpAnimation(m_jumpState, lowHalf);
			return true;
		}

		// get default keeper animation
		bool bRunning = (m_player.Physics.Velocity.magnitude > m_runSpeed);
		animation = UIPlayer.GetAnimation(bRunning ? UIPlayer.EAnimationGroup.Run : UIPlayer.EAnimationGroup.Idle, direction, UIPlayer.EAnimationGroup.Invalid);
		
		return true;
	}

	public void StartDive() {
		if (!m_diveStarted) {
			m_diveStarted       = true;
			m_hasDivedAboveLow  = false;
			
			// initial=true always gives Crouch, whatever the height.
			UpdateDiveState(0.0f, true, false);
			
			// The override is attached before the forced refresh, so that refresh already uses the
			// dive animation.
			OverrideAnimations();

			if (m_uiPlayer != null) {
				m_uiPlayer.UpdateAnimation(true);
			}

			if (m_player.IsOnLeftSide) {
				m_player.BallReflectionOverride = m_thisTransform.right;
			} else {
				m_player.BallReflectionOverride = -m_thisTransform.right;
			}
		}     
	}
	
	public void SetDiveDirection(UIPlayer.EDirection direction) {
		m_diveDirection = direction;
	}
	
	/// <summary>
	/// initial wins first, then hasBall or zero height gives an on-ground state. With m_inAirHeight
	/// 2, a height of 3 or more gives High, 1.5 to 3 gives Mid, and anything lower gives Low.
	/// </summary>
	public void UpdateDiveState(float height, bool initial, bool hasBall) {
		if (initial) {
			m_diveState = UIPlayer.EDiveState.Crouch;
		} else if (height == 0.0f || hasBall) {
			m_diveState = (hasBall ? UIPlayer.EDiveState.OnGroundWithBall : UIPlayer.EDiveState.OnGroundWithoutBall);
		} else {
			m_diveState = UIPlayer.EDiveState.Low;
			
			if (height >= Ball.Instance.m_inAirHeight * 1.5f) {
				m_diveState = UIPlayer.EDiveState.High;
			} else if (height >= Ball.Instance.m_inAirHeight * 0.75f) {
				m_diveState = UIPlayer.EDiveState.Mid;
			}
		}
	}

	public void EndDive() {
		if (m_diveStarted) {
			// Detaching before the forced refresh lets normal animation choice take over
			// immediately.
			StopOverrideAnimations();
			
			m_diveStarted = false;
			
			m_uiPlayer.UpdateAnimation(true);
		}
	}

	public void StartJump() {
		if (!m_jumpStarted) {
			m_jumpStarted = true;
			// A jump starts as Miss; CaughtBallWhileJumping switches it to Catch and forces a
			// refresh.
			m_jumpState = UIPlayer.EJumpState.Miss;

			OverrideAnimations();

			if (m_player.IsOnLeftSide) {
				m_player.BallReflectionOverride = m_thisTransform.right;
			} else {
				m_player.BallReflectionOverride = -m_thisTransform.right;
			}
		}
	}
	
	public void CaughtBallWhileJumping() {
		m_jumpState = UIPlayer.EJumpState.Catch;
		m_player.PlayerUI.UpdateAnimation(true);
	}
	
	public void EndJump() {
		if (m_jumpStarted) {
			m_jumpStarted = false;
			
			StopOverrideAnimations();
		}
	}
	
	/// <summary>
	/// Clears both action flags, the direction callback and the reflection override, then refreshes
	/// the whole UI. The ball's children are re-enabled only when showBall is true and a Ball
	/// exists.
	/// </summary>
	public void Reset(bool showBall) {
		m_diveStarted                           = false;
		m_jumpStarted                           = false;
		m_player.PlayerUI.OverrideDirectionCallback = null;
		m_player.BallReflectionOverride         = Vector3.zero;
		
		m_player.PlayerUI.UpdateAll ();

		if (Ball.HasInstance && showBall) {
			Ball.Instance.SetActiveChildren (true);
		}
	}

	void OnGameWhistle(int homeTeamGoals, int awayTeamGoals) {
		// Reset does not detach the override handler, so StopOverrideAnimations follows it; the
		// scores are ignored.
		Reset(false);
		StopOverrideAnimations();
	}
}
