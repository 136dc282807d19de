/*
 * Draws per-frame HUD indicators over the user's team and the ball carrier. These include the
 * number label and card, injury and low-energy markers, one-two and support-run markers, a pass
 * indicator over the intended receiver, and a target at a pass-to-point destination. Event
 * handlers subscribed while enabled store pass receivers, runners and sequence state in fields.
 * LateUpdate reads those fields every frame, picks which player to mark, and repositions or hides
 * each element. The pass target runs on its own coroutine, restarted on each pass-to-point
 * request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPlayerIndicators : UIPlayerIndicatorBase
{
    public UILabel m_controlledPlayerIndicator;
	public UISprite m_supportRunIndicator;
	public UISprite m_supportRunIndicatorPrefab;
	public UISprite m_passIndicator;
	public tk2dSprite m_passTarget;
	public UISprite m_cardMarker;
	public UISprite m_cardMarkerAI;
	public UISprite m_injuryMarker;
	public UISprite m_injuryMarkerAI;
	public UISprite m_energyMarkerAI;
	public UISprite m_energyMarker;
	public tk2dCamera m_camera;

    private Player m_oneTwoRunner; // The runner of the current active one two run, if there is any
    private Player m_passReceiver;  // The possible receiver of the current active pass, if there is any
    private Player m_passToPointReceiver;   // The possible receiver of the current active pass to point, if there is any
    private PlayerController m_playerController;
    private Vector2 m_passDestination = Vector2.zero;    // The destination of the pass to point
    /// <summary>
    /// True from the moment ShowPassIndicatorOnPassToPlayer shows the indicator until
    /// ShowPassIndicator clears it. While it is true the indicator stays at full alpha; once false,
    /// the fade timer runs.
    /// </summary>
    private bool m_prePass;
    public float m_indicatorFadeTime = 0.5f;    // The time it takes the indicators to fade out (i.e. destination indicator and receiver indicator)
    private float m_passFadeTimer;    // Internal timer for the pass indicator fade out
    private float m_passTargetFadeTimer;    // Internal timer for the pass target fade out
    /// <summary>
    /// Holds one instantiated marker per player on a support run. OnSupportRun adds and destroys
    /// entries, and LateUpdate repositions every entry each frame.
    /// </summary>
    private Dictionary<Player, GameObject> m_supportRunners = new Dictionary<Player, GameObject>();
    /// <summary>
    /// Only read when m_showIndicatorDuringSequence is true; set for penalty sequences so a
    /// goalkeeper nearest the ball is not marked.
    /// </summary>
    private bool m_showOnlyIfNotGK;
    /// <summary>
    /// Keeps the value decided by the most recently activated sequence; it is not cleared when the
    /// sequence ends.
    /// </summary>
    private bool m_showIndicatorDuringSequence;


    void Awake()
    {
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Support-run unsubscription is repeated here as well as in OnDisable; removing a handler that
    /// is not attached is a no-op for C# events.
    /// </summary>
    void OnDestroy()
    {
        if (TeamManager.HasInstance)
        {
            Team playerTeam = TeamManager.Instance.PlayerControlledTeam;
            if (playerTeam != null)
            {
                playerTeam.SupportRunners.OnSupportRun -= OnSupportRun;
            }
        }
        
    }

    /// <summary>
    /// Support-run events are subscribed only if TeamManager already exists with a
    /// player-controlled team at enable time; nothing retries later. Every subscription here has a
    /// matching removal in OnDisable.
    /// </summary>
    void OnEnable()
    {
        if (TeamManager.HasInstance )
        {
            Team playerTeam = TeamManager.Instance.PlayerControlledTeam;
            if (playerTeam != null)
            {
                playerTeam.SupportRunners.OnSupportRun += OnSupportRun;
                // Initialize offset info.
                InitializeOffsets(playerTeam.m_playerPrefab.GetComponent<Player>());
            }
        }

        Player.EventPCPassToPointRequested += OnPCPassToPointRequested;
        PlayerController.OnPreSpecialActionEvent += OnPreSpecialAction;
        PlayerController.OnPreSpecialCancelled += OnPreSpecialActionCancelled;
        Ball.EventBallPassed += OnBallPassed;
        Player.EventPCPassRequested += OnPCPassRequested;
        Player.EventOneTwoRunInitiated += OnOneTwoRunInitiated;
		if(GameManager.HasInstance)
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated += OnSequenceActivated;
		}
    }

    void OnDisable()
    {
        if (TeamManager.HasInstance)
        {
            Team playerTeam = TeamManager.Instance.PlayerControlledTeam;
            if (playerTeam != null)
            {
                playerTeam.SupportRunners.OnSupportRun -= OnSupportRun;
            }
        }
        
		if(GameManager.HasInstance)
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated -= OnSequenceActivated;
		}
        Ball.EventBallPassed -= OnBallPassed;
        Player.EventPCPassRequested -= OnPCPassRequested;
        Player.EventOneTwoRunInitiated -= OnOneTwoRunInitiated;
        Player.EventPCPassToPointRequested -= OnPCPassToPointRequested;
        PlayerController.OnPreSpecialActionEvent -= OnPreSpecialAction;
        PlayerController.OnPreSpecialCancelled -= OnPreSpecialActionCancelled;
    }

    /// <summary>
    /// Runs after gameplay updates so markers follow players' final positions for the frame. Card,
    /// injury and energy markers are updated in that order because each later marker checks whether
    /// the earlier ones are active this frame to decide whether to sit beside them.
    /// </summary>
    void LateUpdate()
    {
        if (m_playerController == null)
        {
            m_playerController = PlayerController.Instance;
            if (m_playerController == null)
            {
                return;
            }
        }

        Player controlledPlayer = m_playerController.ControlledPlayer;
        // A candidate shown only when nobody is controlled, chosen below either for a loose ball
        // or for an active set piece.
        Player bestPlayer = null;
		if(TeamManager.HasInstance && Ball.HasInstance)
		{
	        if (TestShowBestPlayerIndicator())
	        {
	            bestPlayer = TeamManager.Instance.PlayerControlledTeam.BestPositionedPlayer;
	        }
	        else if (m_showIndicatorDuringSequence)
	        {
		        // During a listed set piece, the team player nearest the ball is marked instead;
		        // the flag arguments are passed through unchanged to FindClosestPlayer.
		        bestPlayer = TeamManager.Instance.PlayerControlledTeam.FindClosestPlayer(Ball.Instance.Position, false, null, false, true);
				if(bestPlayer != null && m_showOnlyIfNotGK && bestPlayer.IsGoalKeeper)
				{
					bestPlayer = null;
				}
	        }
			
	        if (bestPlayer != null)
	        {
	            // A fallen player or the current one-two runner is never marked as the candidate,
	            // so the runner keeps its own marker.
	            if (bestPlayer.FellOver || bestPlayer == m_oneTwoRunner)
	            {
	                bestPlayer = null;
	            }
			}
		}

        ShowControlledPlayerIndicator(controlledPlayer, bestPlayer);
        ShowCardMarker(controlledPlayer, bestPlayer);
        ShowInjuryMarker(controlledPlayer, bestPlayer);
        ShowEnergyMarker(controlledPlayer, bestPlayer);
        ShowOneTwoRun(ref m_oneTwoRunner, m_supportRunIndicator);
        ShowPassIndicator(controlledPlayer, bestPlayer);

		Player playerInPossession = Ball.Instance.PlayerInPossession;
		// Opponent-side markers only follow a non-user player who holds the ball; otherwise all
		// three are hidden.
		if ( playerInPossession != null && !playerInPossession.IsPCPlayer )
		{
			ShowCardMarkerAI( playerInPossession );
			ShowInjuryMarkerAI( playerInPossession );
			ShowEnergyMarkerAI( playerInPossession );
		}
		else
		{
			ShowCardMarkerAI( null );
			ShowInjuryMarkerAI( null );
			ShowEnergyMarkerAI( null );
		}

        // Support-run markers are moved every frame because they are created once and players keep
        // moving.
        foreach (KeyValuePair<Player, GameObject> kvp in m_supportRunners)
        {
            PositionObjectAtPlayer(kvp.Value, kvp.Key, m_aboveOffsetPercentage);
        }
    }

    /// <summary>
    /// With a controlled player, that player's number is shown; with none, the candidate's number
    /// is shown, or the label is hidden if there is no candidate.
    /// </summary>
    void ShowControlledPlayerIndicator(Player controlledPlayer, Player bestPlayer)
    {
        if(m_controlledPlayerIndicator == null)
        {
            return;
        }
        
        if (controlledPlayer == null)
        {
            // Always show the nr on the user controlled player.
            if (bestPlayer != null)
            {
                if (!m_controlledPlayerIndicator.gameObject.activeSelf)
                {
                    m_controlledPlayerIndicator.gameObject.SetActive(true);
                }

                m_controlledPlayerIndicator.text = bestPlayer.PlayerNr.ToString();
                PositionObjectAtPlayer(m_controlledPlayerIndicator.gameObject, bestPlayer, m_aboveOffsetPercentage);
            }
            else if (m_controlledPlayerIndicator.gameObject.activeSelf)
            {
                m_controlledPlayerIndicator.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!m_controlledPlayerIndicator.gameObject.activeSelf)
            {
                m_controlledPlayerIndicator.gameObject.SetActive(true);
            }

            PositionObjectAtPlayer(m_controlledPlayerIndicator.gameObject, controlledPlayer, m_aboveOffsetPercentage);
            m_controlledPlayerIndicator.text = controlledPlayer.PlayerNr.ToString();
        }
    }

    /// <summary>
    /// The candidate is shown only when all of these hold. The ball is loose and not rising, no
    /// sequence is running, and neither team has a Receiver. There must also be a best-positioned
    /// player who is not fallen and was not the last player in possession.
    /// </summary>
    bool TestShowBestPlayerIndicator()
    {
        if (!Ball.HasInstance || !GameManager.HasInstance || !TeamManager.HasInstance)
        {
            return false;
        }

        return Ball.Instance.IsLoose && TestBallHeight() && !GameManager.Instance.GetSequenceOverseer.IsRunningAnySequence && TeamManager.Instance.HomeTeam.Receiver == null && TeamManager.Instance.AwayTeam.Receiver == null && TeamManager.Instance.PlayerControlledTeam.BestPositionedPlayer != null && !TeamManager.Instance.PlayerControlledTeam.BestPositionedPlayer.FellOver && TeamManager.Instance.PlayerControlledTeam.BestPositionedPlayer != Ball.Instance.LastPlayerInPossession;
    }

    /// <summary>
    /// True when the ball is on the ground or falling, for example ZVelocity -0.3 passes while 0.5
    /// on the way up fails.
    /// </summary>
    bool TestBallHeight()
    {
        return !Ball.Instance.InAir || Ball.Instance.ZVelocity <= 0.0f;
    }

    void ShowEnergyMarker(Player controlledPlayer, Player bestPlayer)
    {
        if (m_energyMarker == null)
        {
            return;
        }

		// The controlled player wins; the candidate is used only when nothing is controlled.
		Player player = controlledPlayer != null ? controlledPlayer : bestPlayer;
        ShowPlayerEnergyMarker( player, false );
    }

	/// <summary>
	/// The marker is chosen by the player's IsPCPlayer, while isAI only decides which marker to
	/// hide when the player is missing or has enough energy. It appears once energy drops below the
	/// first energy change percentage from GameSettings.
	/// </summary>
	void ShowPlayerEnergyMarker(Player player, bool isAI)
	{
		if (player != null && player.DynamicInfo.GetEnergyPercentage() < GameSettings.Current.GetFirstEnergyChangePercentage())
        {
			UISprite marker = player.IsPCPlayer ? m_energyMarker : m_energyMarkerAI;

            UISprite injuryMarker = player.IsPCPlayer ? m_injuryMarker : m_injuryMarkerAI;
            UISprite cardMarker = player.IsPCPlayer ? m_cardMarker : m_cardMarkerAI;
            // The energy marker sits left of the injury marker if that is active, else left of the
            // card marker, else at the player's side offset.
            UISprite anchorMarker = null;
            if (injuryMarker.gameObject.activeSelf)
            {
                anchorMarker = injuryMarker;
            }
            else if (cardMarker.gameObject.activeSelf)
            {
                anchorMarker = cardMarker;
            }
            if (anchorMarker != null)
            {
                Vector3 localPos = anchorMarker.cachedTransform.localPosition;

                // Adjust for markers to the left as well
                localPos.x -= (anchorMarker.width * 0.5f) + (marker.width*0.5f) + (DeviceDefines.Use2xUIAssets() ? 2 : 1);

                marker.transform.localPosition = localPos;

                marker.gameObject.SetActive(true);
            }
            else
            {
                // When the number label above the player is hidden, the side offset's y component
                // is zeroed so the marker sits level with the player.
                PositionObjectAtPlayer(marker.gameObject, player, m_controlledPlayerIndicator.gameObject.activeSelf == true ? m_sideOffsetPercentage : new Vector2(m_sideOffsetPercentage.x, 0.0f));
            }
        }
        else if (!isAI && m_energyMarker.gameObject.activeSelf)
        {
            m_energyMarker.gameObject.SetActive(false);
        }
		else if (isAI && m_energyMarkerAI.gameObject.activeSelf)
		{
			m_energyMarkerAI.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Card markers on the user side follow only the controlled player; with no controlled player
    /// the marker is hidden.
    /// </summary>
    void ShowCardMarker(Player controlledPlayer, Player bestPlayer)
    {
        if (m_cardMarker == null)
        {
            return;
        }

        if (controlledPlayer == null)
        {
            // Always turn off the marker.
            if (m_cardMarker.gameObject.activeSelf)
            {
                m_cardMarker.gameObject.SetActive(false);
            }
            return;
        }
        else
        {
            ShowPlayerCard(controlledPlayer);
        }
    }

	void ShowCardMarkerAI(Player player)
	{
		if (m_cardMarkerAI == null)
		{
			return;
		}

		if ( player == null )
		{
			// Always turn off the marker.
			if (m_cardMarkerAI.gameObject.activeSelf)
			{
				m_cardMarkerAI.gameObject.SetActive(false);
			}
		}
		else
		{
			ShowPlayerCard(player);
		}
	}

	/// <summary>
	/// A red card tints the sprite red and any other card tints it yellow; the side offset rule
	/// matches ShowPlayerEnergyMarker.
	/// </summary>
	void ShowPlayerCard(Player player)
	{
		UISprite marker = player.IsPCPlayer ? m_cardMarker : m_cardMarkerAI;
		if (marker == null)
		{
			return;
		}

		if (player != null && player.DynamicInfo.Card != FoulCheck.ECardType.NoCard)
        {
            marker.color = player.DynamicInfo.Card == FoulCheck.ECardType.RedCard ? Color.red : Color.yellow;
			PositionObjectAtPlayer(marker.gameObject, player, m_controlledPlayerIndicator.gameObject.activeSelf == true ? m_sideOffsetPercentage : new Vector2(m_sideOffsetPercentage.x, 0.0f));
        }
        else if (marker.gameObject.activeSelf)
        {
            marker.gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Unlike the card marker, the injury marker falls back to the candidate when nothing is
    /// controlled.
    /// </summary>
    void ShowInjuryMarker(Player controlledPlayer, Player bestPlayer)
    {
        if (m_injuryMarker == null)
        {
            return;
        }

        if (controlledPlayer == null && bestPlayer == null)
        {
            if (m_injuryMarker.gameObject.activeSelf)
            {
                m_injuryMarker.gameObject.SetActive(false);
            }

            return;
        }

        ShowPlayerInjuryMarker(controlledPlayer!=null ? controlledPlayer : bestPlayer);
    }

	void ShowInjuryMarkerAI(Player player)
	{
		if (m_injuryMarkerAI == null)
		{
			return;
		}
		
		if (player == null)
		{
			// Always turn off the marker.
			if (m_injuryMarkerAI.gameObject.activeSelf)
			{
				m_injuryMarkerAI.gameObject.SetActive(false);
			}
		}
		else
		{
			ShowPlayerInjuryMarker( player );
		}
	}

	void ShowEnergyMarkerAI(Player player)
	{
		if (m_energyMarkerAI == null)
		{
			return;
		}

		if ( player == null )
		{
			// Always turn off the marker.
			if (m_energyMarkerAI.gameObject.activeSelf)
			{
				m_energyMarkerAI.gameObject.SetActive(false);
			}
		}
		else
		{
			ShowPlayerEnergyMarker( player, true );
		}
	}

	/// <summary>
	/// An injured player's marker goes left of their card marker when that is active, with the same
	/// half-width spacing as the energy marker; otherwise it uses the side offset.
	/// </summary>
	void ShowPlayerInjuryMarker(Player player)
	{
		UISprite marker = player.IsPCPlayer ? m_injuryMarker : m_injuryMarkerAI;
		if (marker == null)
		{
			return;
		}

		if (player != null && player.DynamicInfo.IsInjured)
        {
            UISprite cardMarker = player.IsPCPlayer ? m_cardMarker : m_cardMarkerAI;
            if(cardMarker.cachedGameObject.activeSelf)
            {
                Vector3 localPos = cardMarker.cachedTransform.localPosition;

                // Adjust for markers to the left as well
                localPos.x -= (cardMarker.width * 0.5f) + (marker.width * 0.5f) + (DeviceDefines.Use2xGameAssets() ? 2 : 1);

                marker.transform.localPosition = localPos;

                marker.cachedGameObject.SetActive(true);
            }
            else
            {
                PositionObjectAtPlayer(marker.cachedGameObject, player, m_controlledPlayerIndicator.gameObject.activeSelf == true ? m_sideOffsetPercentage : new Vector2(m_sideOffsetPercentage.x, 0.0f));
            }
        }
        else if (marker.cachedGameObject.activeSelf)
        {
            marker.cachedGameObject.SetActive(false);
        }
	}

    /// <summary>
    /// The indicator is dropped at once if the receiver is defending, the ball carrier is moving,
    /// or the receiver is already the controlled player or the candidate. A receiver not on offense
    /// ends the pre-pass stage, after which the indicator fades over m_indicatorFadeTime.
    /// </summary>
    void ShowPassIndicator(Player controlledPlayer, Player bestPlayer)
    {
        if (m_passIndicator != null)
        {
            if (m_passReceiver != null)
            {
                Ball ball = Ball.Instance;
                if (m_passReceiver.IsDefense || (ball.PlayerInPossession != null && ball.PlayerInPossession.Physics.Velocity.sqrMagnitude > 0) || controlledPlayer == m_passReceiver || bestPlayer == m_passReceiver)
                {
                    // Request to turn off pass indication.
                    m_passReceiver = null;
                    m_passIndicator.gameObject.SetActive(false);
                }
                else if (m_prePass && !m_passReceiver.IsOffense)
                {
                    // All other players are allowed to receive the pre pass indicator at first.
                    m_prePass = false;
                }
                else if (!m_prePass)
                {
                    if (m_passFadeTimer <= 0.0f)
                    {
                        // Turn off the indicator.
                        m_passReceiver = null;
                        m_passIndicator.cachedGameObject.SetActive(false);
                    }
                    else
                    {
                        // Alpha falls linearly with the remaining time: fade time 0.5 and 0.25
                        // left gives Lerp(1, 0, 0.5) = 0.5.
                        m_passFadeTimer -= Time.deltaTime;                        m_passIndicator.alpha = Mathf.Lerp(1.0f, 0.0f, 1.0f - (m_passFadeTimer / m_indicatorFadeTime));
                        PositionObjectAtPlayer(m_passIndicator.gameObject, m_passReceiver, m_aboveOffsetPercentage);
                        // Returns early so the fading indicator is positioned only once this
                        // frame.
                        return;
                    }
                }

                if (m_passIndicator.gameObject.activeSelf)
                {
                    PositionObjectAtPlayer(m_passIndicator.gameObject, m_passReceiver, m_aboveOffsetPercentage);
                }
            }
            else if (m_passIndicator.gameObject.activeSelf)
            {
                m_passIndicator.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Takes the runner by ref so it can clear m_oneTwoRunner. That happens only when the marker
    /// was active and the runner is no longer the team's OneTwoPasser; until then LateUpdate keeps
    /// excluding the runner from the candidate.
    /// </summary>
    void ShowOneTwoRun(ref Player oneTwoRunner, UISprite supportMarker)
    {
        if (supportMarker != null)
        {
            if (oneTwoRunner != null && oneTwoRunner == oneTwoRunner.Team.OneTwoPasser )
            {
                if (!supportMarker.gameObject.activeSelf)
                {
                    supportMarker.gameObject.SetActive(true);
                }
                PositionObjectAtPlayer(supportMarker.gameObject, oneTwoRunner, m_aboveOffsetPercentage);
            }
            else if (supportMarker.gameObject.activeSelf)
            {
                oneTwoRunner = null;
                supportMarker.gameObject.SetActive(false);
            }
        }
    }

    float Round(float value, int digits)
    {
        float mult = Mathf.Pow(10.0f, (float)digits);
        return Mathf.Round(value * mult) / mult;
    }

    // Event listeners

    void OnBallPassed(Player passer, Player receiver, Vector2? passDestination)
    {
        // Only passes between two user-team players get the indicator.
        if (!passer.IsPCPlayer || !receiver.IsPCPlayer)
        {
            return;
        }

        m_passReceiver = null;  // Remove previous player as receiver.
        ShowPassIndicatorOnPassToPlayer(receiver);
    }

    void OnPCPassRequested( Player passer, Player receiver )
    {
        ShowPassIndicatorOnPassToPlayer(receiver);
    }

    /// <summary>
    /// Shows the destination target and also marks the team player nearest the point. Clearing
    /// m_prePass right after makes that indicator start fading on the next frame instead of waiting
    /// for the pre-pass stage.
    /// </summary>
    void OnPCPassToPointRequested(Vector2 point, bool isFirstTime)
    {
        ShowPassIndicatorOnPassToPoint(point);

        // Reset these values
        m_passToPointReceiver = TeamManager.Instance.PlayerControlledTeam.FindClosestPlayer(point, Ball.Instance.IsLoose == true ? false : true, null, false, false);
        ShowPassIndicatorOnPassToPlayer(m_passToPointReceiver);
        m_prePass = false;
    }

    void OnPreSpecialAction(PlayerController.EActionType type, Vector2 point)
    {
        // Indicate probable destination when passing.
        if (type == PlayerController.EActionType.FirstTimeHoldPass)
        {
            ShowPassIndicatorOnPassToPoint(point);
        }
    }

    /// <summary>
    /// Cancelling a hold pass ends the target's hold stage in ShowPassTargetRoutine. Cancelling a
    /// first-time pass removes the receiver, so ShowPassIndicator hides the indicator on its next
    /// run.
    /// </summary>
    void OnPreSpecialActionCancelled(PlayerController.EActionType type)
    {
        if (type == PlayerController.EActionType.FirstTimeHoldPass)
        {
            m_passToPointReceiver = null;
        }
        else if (type == PlayerController.EActionType.FirstTimePass)
        {
            m_passReceiver = null;
        }
    }

    void OnSequenceActivated(ESequenceType sequenceType)
	{
		// Lists the set pieces during which the player nearest the ball is marked; any other
		// sequence turns this off.
		m_showIndicatorDuringSequence = sequenceType == ESequenceType.CornerKick || sequenceType == ESequenceType.GKPossessionSequence || 
			sequenceType == ESequenceType.ThrowIn || sequenceType == ESequenceType.FreeKick || sequenceType == ESequenceType.KickOff || 
			sequenceType == ESequenceType.GoalKick || sequenceType == ESequenceType.PenaltyShootout || sequenceType == ESequenceType.PenaltyShot;
		if(m_showIndicatorDuringSequence)
		{
			m_showOnlyIfNotGK = sequenceType == ESequenceType.PenaltyShootout || sequenceType == ESequenceType.PenaltyShot;
		}
    }

    IEnumerator CounterFlipRoutine()
    {
        yield return new WaitForEndOfFrame();
        transform.localEulerAngles = Vector3.zero;
        transform.localEulerAngles = -transform.rotation.eulerAngles;
    }

    void ShowPassIndicatorOnPassToPlayer(Player receiver)
    {
        m_passReceiver = receiver;

        if (m_passIndicator != null && m_passReceiver != null)
        {
            m_prePass = true;
            m_passIndicator.cachedGameObject.SetActive(true);
            m_passFadeTimer = m_indicatorFadeTime;
            m_passIndicator.alpha = 1.0f;
            PositionObjectAtPlayer(m_passIndicator.gameObject, m_passReceiver, m_aboveOffsetPercentage);
        }
    }

    void ShowPassIndicatorOnPassToPoint(Vector2 passDestination)
    {
        // Stored in screen space because PositionObjectAtPosition reads it every frame of the
        // target routine.
        m_passDestination = MathHelper.ConvertWorldPosToScreen(passDestination);

        if (m_passIndicator != null)
        {
            // Stops any running target routine, and any other coroutine on this component, so a
            // new request restarts the target from full alpha.
            StopAllCoroutines();
            StartCoroutine(ShowPassTargetRoutine());        
        }
    }

    /// <summary>
    /// Three stages: the target is shown at the destination for a fixed 0.5 seconds. It then holds
    /// while the pass-to-point receiver's team has a pass-to-point active and the ball is loose.
    /// Finally it fades over m_indicatorFadeTime.
    /// </summary>
    IEnumerator ShowPassTargetRoutine()
    {
        m_passTarget.gameObject.SetActive(true);
        m_passTargetFadeTimer = m_indicatorFadeTime;
        m_passTarget.color = Color.white;
        m_passTarget.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f);
        float delay = 0.5f;
        while (delay > 0.0f)
        {
            PositionObjectAtPosition(m_passTarget.gameObject, m_passDestination);
            delay -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        // Skipped entirely when no pass-to-point receiver is set, such as after a hold-pass
        // preview or a cancel.
        while (m_passToPointReceiver != null && (m_passToPointReceiver.Team.PassToPointActive && Ball.Instance.IsLoose))
        {
            PositionObjectAtPosition(m_passTarget.gameObject, m_passDestination);
            yield return new WaitForEndOfFrame();
        }
        
        m_passToPointReceiver = null;
        float alpha = 1.0f;
        
        while(m_passTargetFadeTimer > 0.0f)
        {
            PositionObjectAtPosition(m_passTarget.gameObject, m_passDestination);
            alpha = Mathf.Lerp(1.0f, 0.0f, 1.0f - (m_passTargetFadeTimer / m_indicatorFadeTime));
            m_passTargetFadeTimer -= Time.deltaTime;
            m_passTarget.color = new Color( 1.0f, 1.0f, 1.0f, alpha );
            yield return new WaitForEndOfFrame();
        }
    }

	/// <summary>
	/// On start, a marker is made from the prefab under this transform with reset local position
	/// and scale, and this component's camera is passed to its zoom adapter. A second start for the
	/// same player only logs an error. On stop, the player's marker is destroyed and removed.
	/// </summary>
	void OnSupportRun(Player player, bool started)
    {
        if (started)
        {
            if (!m_supportRunners.ContainsKey(player))
            {
				if(m_supportRunIndicatorPrefab != null)
				{
					GameObject obj = (GameObject)Instantiate(m_supportRunIndicatorPrefab.gameObject);
					obj.transform.parent = transform;
					obj.transform.localPosition = Vector3.zero;
					obj.transform.localScale = Vector3.one;
					HUDAdaptToCameraZoom adaptToCameraZoom = obj.GetComponent<HUDAdaptToCameraZoom>();
					if (adaptToCameraZoom != null)
					{
						adaptToCameraZoom.m_camera = m_camera;
					}
                    obj.SetActive(true);
					m_supportRunners.Add(player, obj);
					PositionObjectAtPlayer(obj, player, m_aboveOffsetPercentage);
				}
            }
            else
            {
                Debug.LogError("Already running!");
            }
        }
        else
        {
            GameObject obj = null;
            if (m_supportRunners.TryGetValue(player, out obj))
            {
                Destroy(obj);
                m_supportRunners.Remove(player);
            }
        }
    }

    void OnOneTwoRunInitiated(Player player)
    {
        m_oneTwoRunner = player;
    }

    /// <summary>
    /// Assumes every indicator field is assigned, since none is null-checked here. All support-run
    /// markers are destroyed and the dictionary emptied, so later stop events find nothing.
    /// </summary>
    public void DisablePlayerIndicators()
    {
        m_controlledPlayerIndicator.gameObject.SetActive(false);
		m_supportRunIndicator.gameObject.SetActive(false);
        m_passIndicator.gameObject.SetActive(false);
        m_passTarget.gameObject.SetActive(false);
        m_passReceiver = null;
        foreach (KeyValuePair<Player, GameObject> kvp in m_supportRunners)
        {
            Destroy(kvp.Value);
        }
        m_supportRunners.Clear();
    }
}
