using System;
using UnityEngine;

/// <summary>
/// A part of the match (intro, kick-off, a restart, ...) that the SequenceOverseer activates, runs every frame
/// while Run returns true, then deactivates.
/// </summary>
public abstract class Sequence : MonoBehaviour
{
    #region Public variables
    /// <summary>
    /// The time scale a sequence fast-forwards with.
    /// </summary>
    public float m_timeWarp = 3.0f;
    #endregion

    #region Protected variables
    /// <summary>
    /// False for sequences a requested substitution must not wait for (the kick-off).
    /// </summary>
    protected bool m_isRegularSequence = true;

    /// <summary>
    /// Hands the play back to the game sequence (the set piece is taken) / pauses it; set by the SequenceOverseer.
    /// </summary>
    protected Action OnActivateGameSequence;
    /// <summary>
    /// Null until Connect; sequences invoke these directly, so Connect must run before Activate.
    /// </summary>
    protected Action OnDeactivateGameSequence;
    #endregion

    #region Getters/Setters
    public bool IsRegularSequence
    {
        get { return m_isRegularSequence; }
    }

    public float TimeWarp
    {
        get { return m_timeWarp; }
    }

    /// <summary>
    /// Set only by TrySetup; once true, Setup is not called again.
    /// </summary>
    public bool IsSetup { get; private set; }
    #endregion

    #region Public methods
    /// <summary>
    /// Called once, before the sequence is first activated. False when it cannot run yet.
    /// </summary>
    public virtual bool Setup()
    {
        // Sequences with nothing to prepare are ready at once.
        return true;
    }

    /// <summary>
    /// The overseer always passes false for wasReactivated here, and sequenceParams may be null.
    /// </summary>
    public abstract void Activate(bool wasReactivated, SequenceParams sequenceParams);

    public abstract void Deactivate();

    /// <summary>
    /// Returns true while the sequence is not done.
    /// </summary>
    public abstract bool Run();

    /// <summary>
    /// Both teams must be in place; includeGoalKeeper decides whether the keepers count.
    /// </summary>
    public virtual bool HasPlayersReachedPositions(bool includeGoalKeeper)
    {
        return TeamManager.Instance.HomeTeam.HasPlayersReachedPositions(includeGoalKeeper) &&
               TeamManager.Instance.AwayTeam.HasPlayersReachedPositions(includeGoalKeeper);
    }

    /// <summary>
    /// The overseer's Setup calls this for every child sequence, including inactive ones.
    /// </summary>
    public void Connect(Action onActivateGameSequence, Action onDeactivateGameSequence)
    {
        OnActivateGameSequence = onActivateGameSequence;
        OnDeactivateGameSequence = onDeactivateGameSequence;
    }

    /// <summary>
    /// Until Setup returns true it is retried on every call.
    /// </summary>
    public bool TrySetup()
    {
        if (!IsSetup)
        {
            IsSetup = Setup();
        }
        return IsSetup;
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// Gives the players back to the team AIs, the player controller and the collision checks.
    /// </summary>
    protected void ActivateControl()
    {
        // Each manager may already be destroyed during scene teardown, so each is checked.
        if (TeamManager.HasInstance)
        {
            TeamManager.Instance.ActivateTeamAIs(true);
        }
        if (PlayerController.HasInstance)
        {
            PlayerController.Instance.enabled = true;
        }
        if (CollisionChecker.HasInstance)
        {
            CollisionChecker.Instance.enabled = true;
        }
    }

    /// <summary>
    /// Takes the players from the team AIs, the player controller and the collision checks for the sequence to move them.
    /// </summary>
    protected void DeactivateControl()
    {
        if (TeamManager.HasInstance)
        {
            TeamManager.Instance.DeactivateTeamAIs();
        }
        if (PlayerController.HasInstance)
        {
            PlayerController.Instance.enabled = false;
        }
        if (CollisionChecker.HasInstance)
        {
            CollisionChecker.Instance.enabled = false;
        }
    }
    #endregion
}
