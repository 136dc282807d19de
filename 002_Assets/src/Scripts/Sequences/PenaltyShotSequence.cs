/*
 * Sets up a single penalty kick, hands the ball to a temporary PenaltyShotAI and waits for it to
 * shoot, advancing once per Run call. Activate fences both teams out of the penalty area, frees
 * the highest-skilled shooter to stand at its edge and pushes everyone else off a ring around the
 * spot. Run then moves from WaitForPositions to OnPositionsReached, a one-second delay and the
 * AI's decision, after which normal play resumes and Run returns false. GoToWait, WaitForDelay,
 * OnPositionsReached and OnWaitForDecision are shared with the shootout subclass, which keeps its
 * own state. PenaltyShotParams carries the penalty area rectangle alongside the team and the spot.
 */
using UnityEngine;

public class PenaltyShotParams : TeamAndPositionParams
{
	public PenaltyShotParams(Team team, Vector2 penaltyShotPoint, Rect penaltyArea) : base(team, penaltyShotPoint)
	{
		PenaltyArea = penaltyArea;
	}

	public Rect PenaltyArea { get; set; }
}

public class PenaltyShotSequence : Sequence
{
	private enum EState
	{
		WaitForPositions,
		WaitForDelay, 
		WaitForPlayer,
		Done
	}

	private PenaltyShotParams m_params;
	private EState m_state;
	protected Player m_shooter;
	protected PenaltyShotAI m_shooterAI;
	private float m_delayTimer;
	/// <summary>
	/// Passed as AICurveRange to each PenaltyShotAI created here and in the shootout subclass.
	/// </summary>
	public float m_aiCurveRange = 10f;
	private float m_waitDelay = 1f;
    /// <summary>
    /// Minimum distance that non-shooting players keep from the penalty spot.
    /// </summary>
    private float m_penaltyRingRadius = 7.6f;

	public PenaltyShotSequence()
		: base()
    {
    }

	public override void Activate(bool wasReactivated, SequenceParams sequenceParams)
	{
		m_params = sequenceParams as PenaltyShotParams;

		m_state = EState.WaitForPositions;
		Team kickingTeam = m_params.Team;
		Team opposingTeam = TeamManager.Instance.GetOpposingTeam(kickingTeam);

		kickingTeam.SetReceiver(null);
		opposingTeam.SetReceiver(null);

		Ball.Instance.ReleaseBall();
		Ball.Instance.SetPosition(m_params.Position, true);

		DeactivateControl();

		SetupForbiddenAreas(kickingTeam, opposingTeam);
		GameSettings.Current.usePenaltyNoise = true;

        m_state = EState.WaitForPositions;

        MainGUI.Instance.DisableIndicators();
        GameManager.Instance.GameTimePaused = true;
    }

    private void SetupForbiddenAreas(Team kickingTeam, Team opposingTeam)
    {
        kickingTeam.SetForbiddenArea(m_params.PenaltyArea);
        opposingTeam.SetForbiddenArea(m_params.PenaltyArea);

        // The shooter is exempted from the forbidden area that was just set on its team.
        m_shooter = SelectShooter();
        m_shooter.Physics.SetForbiddenArea(null);
        m_shooter.Physics.SetDesiredPosition(new Vector2(
            m_params.Position.x,
            opposingTeam.IsLeftSide ? m_params.PenaltyArea.yMax : m_params.PenaltyArea.yMin
            ), false);

        Vector2 distance;
        float distMagnitude = 0f;
        foreach (Player player in kickingTeam.FieldPlayers)
        {
            if(player == m_shooter)
            {
                continue;
            }

            // A player 4 units from the spot is moved 3.6 units straight away from it, ending 7.6
            // away. A player exactly on the spot gets a zero normalized vector and stays put.
            distance = player.Physics.CurrentDesiredPosition - GameGlobals.Pitch.GetPenaltyShotPosition(opposingTeam.IsLeftSide);
            distMagnitude = distance.magnitude;

            if(distMagnitude < m_penaltyRingRadius)
            {
                player.Physics.SetDesiredPosition(player.Physics.CurrentDesiredPosition + distance.normalized * (m_penaltyRingRadius - distMagnitude), false);
            }
        }
        foreach (Player player in opposingTeam.FieldPlayers)
        {
            distance = player.Physics.CurrentDesiredPosition - GameGlobals.Pitch.GetPenaltyShotPosition(opposingTeam.IsLeftSide);
            distMagnitude = distance.magnitude;

            if (distMagnitude < m_penaltyRingRadius)
            {
                player.Physics.SetDesiredPosition(player.Physics.CurrentDesiredPosition + distance.normalized * (m_penaltyRingRadius - distMagnitude), false);
            }
        }
	}

	public override void Deactivate()
	{
		// Also clears a shot AI still present if the sequence ends before Run reaches Done.
		Destroy(m_shooterAI);
		m_shooterAI = null;

        m_params.Team.SetForbiddenArea(null);

		// Singletons are only touched when an instance exists.
		if (TeamManager.HasInstance)
        {
            TeamManager.Instance.GetOpposingTeam(m_params.Team).SetForbiddenArea(null);
        }

		if (PlayerController.HasInstance)
		{
			PlayerController.Instance.enabled = true;
		}

		if (CollisionChecker.HasInstance)
		{
			CollisionChecker.Instance.enabled = true;
		}

        if (GameGlobals.BallOut != null)
        {
            GameGlobals.BallOut.TurnChecksOnOff(true, true);
        }

        if (GameManager.HasInstance)
        {
            GameManager.Instance.GameTimePaused = false;
        }

		GameSettings.Current.usePenaltyNoise = false;
    }  

    public override bool Run()
	{
		if (m_state == EState.WaitForPositions)
		{
			if (HasPlayersReachedPositions(false))
			{
				OnPositionsReached();
			}
		}
		else if (m_state == EState.WaitForDelay)
		{
			if (WaitForDelay())
			{
				m_state = EState.WaitForPlayer;
			}
		}
		else if (m_state == EState.WaitForPlayer)
		{
			if (!OnWaitForDecision())
			{
				OnActivateGameSequence();
				Destroy(m_shooterAI);
				m_shooterAI = null;
				m_state = EState.Done;
			}
		}
		return m_state != EState.Done;
    }

    protected void GoToWait()
    {
        m_delayTimer = 0;
        m_state = EState.WaitForDelay;
    }

    protected bool WaitForDelay()
    {
        // The check comes before the increment, so true arrives on the first call after the timer
        // has reached one second.
        if(m_delayTimer >= m_waitDelay)
        {
            return true;
        }

        m_delayTimer += Time.deltaTime;

        return false;
    }

	protected virtual void OnPositionsReached()
	{
		m_shooterAI = m_shooter.gameObject.AddComponent<PenaltyShotAI>();

		Vector2 lookingPosition = m_params.Position;
		// The looking point is offset one ball radius along y: down for a shooter on the left
		// side, up otherwise.
		lookingPosition.y += m_shooter.IsOnLeftSide ? -Ball.Instance.Radius : Ball.Instance.Radius;

		m_shooterAI.Setup(m_shooter, lookingPosition);
		m_shooterAI.AICurveRange = m_aiCurveRange;
		Ball.Instance.TrySnatchBall(m_shooter);
        TimeHandler.UsePlayerMaxSpeed = false;
        GameGlobals.ResetTimeScale();

		OnDeactivateGameSequence();

        // Starts the one-second pause before the AI may act.
        GoToWait();
    }

    protected virtual bool OnWaitForDecision()
	{
		// True while the AI is still waiting; false ends the wait in both Run methods.
		return m_shooterAI.WaitForAction();
	}

	private Player SelectShooter()
	{
		// Only a skill strictly above the best so far replaces it. Ties keep the first player
		// listed, and a team whose skills are all zero or below yields null.
		int shootingSkill = 0;
		Player shooter = null;
		foreach (Player player in m_params.Team.FieldPlayers)
		{
			if (player.ShootSkill <= shootingSkill)
			{
				continue;
			}

			shootingSkill = player.ShootSkill;
			shooter = player;
		}
		return shooter;
	}
}
