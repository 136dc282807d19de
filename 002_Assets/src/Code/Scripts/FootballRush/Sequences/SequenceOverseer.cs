/*
 * Setup gathers every Sequence component under this object. It gives each one the callbacks that
 * switch the open-play GameSequence on and off, and maps each enum type to the first component of
 * its class. Begin makes a sequence active, first pushing the current one onto the postponed stack
 * if it can be postponed, or else ending it. Update runs the active sequence until its Run returns
 * false; the next one is then the top postponed sequence, resumed, or failing that the head of the
 * queue. The GameSequence runs only when nothing else is active and its activate callback has
 * fired more recently than its deactivate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the match's sequences (components of its object and children, one per type): the active one every frame,
/// then the queued ones in turn. A postponable sequence that another interrupts goes on afterwards. The intro,
/// half time and goal celebrations lead to a kick-off; between sequences the game sequence has the open play.
/// </summary>
public class SequenceOverseer : MonoBehaviour
{
    #region Private variables
    /// <summary>
    /// Several types map to GoalCelebrationSequence, so after Setup they all share one component
    /// instance. Of these, only Goal and GoalCelebration are followed by a kick-off in Update.
    /// </summary>
    private static readonly Dictionary<ESequenceType, Type> s_sequenceClasses = new Dictionary<ESequenceType, Type>
    {
        { ESequenceType.Intro,                      typeof(IntroSequence) },
        { ESequenceType.KickOff,                    typeof(KickOffSequence) },
        { ESequenceType.Goal,                       typeof(GoalCelebrationSequence) },
        { ESequenceType.GoalCelebration,            typeof(GoalCelebrationSequence) },
        { ESequenceType.HalfEndGoalCelebration,     typeof(GoalCelebrationSequence) },
        { ESequenceType.GameEndGoalCelebration,     typeof(GoalCelebrationSequence) },
        { ESequenceType.DrawGameEndGoalCelebration, typeof(GoalCelebrationSequence) },
        { ESequenceType.HalfTime,                   typeof(HalfTimeSequence) },
        { ESequenceType.CornerKick,                 typeof(CornerKickSequence) },
        { ESequenceType.GoalKick,                   typeof(GoalKickSequence) },
        { ESequenceType.ThrowIn,                    typeof(ThrowInSequence) },
        { ESequenceType.FreeKick,                   typeof(FreeKickSequence) },
        { ESequenceType.Offside,                    typeof(OffsideSequence) },
        { ESequenceType.Card,                       typeof(CardSequence) },
        { ESequenceType.PenaltyShot,                typeof(PenaltyShotSequence) },
        { ESequenceType.PenaltyShootout,            typeof(PenaltyShootoutSequence) },
        { ESequenceType.GKPossessionSequence,       typeof(GKPossessionSequence) },
        { ESequenceType.Substitution,               typeof(SubstitutionSequence) },
        { ESequenceType.Outro,                      typeof(OutroSequence) },
    };

    /// <summary>
    /// A type whose class has no component under this object stays absent, and StartSequence for it
    /// then logs an error and starts nothing.
    /// </summary>
    private Dictionary<ESequenceType, Sequence> m_sequences = new Dictionary<ESequenceType, Sequence>();
    private GameSequence m_gameSequence;
    /// <summary>
    /// Set only by the two connected callbacks; Update runs the game sequence only while this is
    /// true and no other sequence is active.
    /// </summary>
    private bool m_gameSequenceActive;

    private Sequence m_activeSequence;
    /// <summary>
    /// Null for sequences started through the overload taking a Sequence; these raise no activated
    /// or deactivated events, and Begin never defers them to the queue.
    /// </summary>
    private ESequenceType? m_activeType;

    /// <summary>
    /// Entries are taken from index 0, so this runs first in, first out, though Begin can insert at
    /// the front.
    /// </summary>
    private List<KeyValuePair<ESequenceType, SequenceParams>> m_queue = new List<KeyValuePair<ESequenceType, SequenceParams>>();
    /// <summary>
    /// The most recently postponed sequence resumes first; its type is kept so the activated event
    /// can be raised again when it resumes.
    /// </summary>
    private Stack<KeyValuePair<ESequenceType?, PostponedSequenceState>> m_postponed = new Stack<KeyValuePair<ESequenceType?, PostponedSequenceState>>();
    #endregion

    #region Events and Delegates
    public event Action<ESequenceType> OnSequenceActivated;
    public event Action<ESequenceType> OnSequenceDeactivated;
    #endregion

    #region Getters/Setters
    public Sequence ActiveSequence
    {
        get { return m_activeSequence; }
    }

    /// <summary>
    /// Set on both ending paths, so callers can still reach the sequence that just finished once
    /// IsRunningAnySequence has turned false.
    /// </summary>
    public Sequence LastDeactivatedSequence { get; private set; }

    public bool IsRunningAnySequence
    {
        get { return m_activeSequence != null; }
    }
    #endregion

    #region Public methods
    public void Setup()
    {
        // Passing true also finds sequences on inactive child objects.
        Sequence[] sequences = GetComponentsInChildren<Sequence>(true);
        foreach (Sequence sequence in sequences)
        {
            sequence.Connect(ActivateGameSequence, DeactivateGameSequence);
            if (sequence is GameSequence)
            {
                // If there were several GameSequence components, the last one found would be used.
                m_gameSequence = (GameSequence)sequence;
            }
        }

        foreach (KeyValuePair<ESequenceType, Type> pair in s_sequenceClasses)
        {
            // The match is on the exact type, so a subclass does not fill its base class's entry;
            // the first exact match wins.
            Sequence sequence = Array.Find(sequences, s => s.GetType() == pair.Value);
            if (sequence != null)
            {
                m_sequences[pair.Key] = sequence;
            }
        }
    }

    /// <summary>
    /// Starts the sequence now: the active one is postponed if it allows, otherwise ended.
    /// </summary>
    public void StartSequence(ESequenceType type, SequenceParams data = null)
    {
        Sequence sequence;
        if (!m_sequences.TryGetValue(type, out sequence))
        {
            Debug.LogError("SequenceOverseer: no sequence for " + type);
            return;
        }
        Begin(type, sequence, data);
    }

    /// <summary>
    /// Starts a sequence of no type of its own (the tutorial's steps) as above.
    /// </summary>
    public void StartSequence(Sequence sequence, SequenceParams data = null)
    {
        Begin(null, sequence, data);
    }

    /// <summary>
    /// Starts the sequence when those before it are done (now, if none runs).
    /// </summary>
    public void QueueSequence(ESequenceType type, SequenceParams data = null)
    {
        // Starting at once only when nothing is postponed keeps a queued sequence from running
        // ahead of one waiting to resume.
        if (m_activeSequence == null && m_postponed.Count == 0)
        {
            StartSequence(type, data);
        }
        else
        {
            m_queue.Add(new KeyValuePair<ESequenceType, SequenceParams>(type, data));
        }
    }

    /// <summary>
    /// Ends the active sequence and drops the postponed and queued ones (the match is left).
    /// </summary>
    public void DeactivateActiveSequence()
    {
        // Both lists are cleared first so nothing can be resumed or started afterwards; unlike
        // EndActiveSequence, no deactivated event is raised here.
        m_queue.Clear();
        m_postponed.Clear();
        if (m_activeSequence != null)
        {
            Sequence sequence = m_activeSequence;
            m_activeSequence = null;
            sequence.Deactivate();
            LastDeactivatedSequence = sequence;
        }
    }
    #endregion

    #region Private methods
    private void Update()
    {
        if (m_activeSequence != null)
        {
            Sequence sequence = m_activeSequence;
            // The identity check skips ending when Run has already replaced the active sequence,
            // so the newly started one is not ended by mistake.
            if (!sequence.Run() && sequence == m_activeSequence)
            {
                // Captured before ending, since a deactivation listener may start another
                // sequence, and Begin would then overwrite m_activeType.
                ESequenceType? type = m_activeType;
                EndActiveSequence();
                // Still null unless a listener started a sequence during the ending. Example:
                // Intro ends with FreeKick queued, so KickOff is appended after FreeKick and
                // FreeKick starts first.
                if (m_activeSequence == null)
                {
                    if (type == ESequenceType.Intro || type == ESequenceType.HalfTime ||
                        type == ESequenceType.GoalCelebration || type == ESequenceType.Goal)
                    {
                        m_queue.Add(new KeyValuePair<ESequenceType, SequenceParams>(ESequenceType.KickOff, null));
                    }
                    StartNext();
                }
            }
        }
        else if (m_gameSequenceActive)
        {
            // Its result is ignored; it runs every free frame until DeactivateGameSequence clears
            // the flag.
            m_gameSequence.Run();
        }
    }

    private void Begin(ESequenceType? type, Sequence sequence, SequenceParams data)
    {
        if (m_activeSequence != null)
        {
            PostponableSequence postponable = m_activeSequence as PostponableSequence;
            // The inequality stops a sequence from postponing itself when it is started again; it
            // is ended and restarted instead.
            if (postponable != null && postponable.IsPostponable && postponable != sequence)
            {
                // The sequence captures its own state before it is dropped; no deactivated event
                // is raised for a postponed sequence.
                m_postponed.Push(new KeyValuePair<ESequenceType?, PostponedSequenceState>(m_activeType, postponable.PostponeSequence()));
                m_activeSequence = null;
            }
            else
            {
                EndActiveSequence();
                // EndActiveSequence clears the field, so a non-null value here means a
                // deactivation listener started another sequence. Only typed requests can wait,
                // because the queue stores types.
                if (m_activeSequence != null && type.HasValue)
                {
                    // a listener of the ended one started another: this one waits for it
                    m_queue.Insert(0, new KeyValuePair<ESequenceType, SequenceParams>(type.Value, data));
                    return;
                }
            }
        }

        m_activeSequence = sequence;
        m_activeType = type;
        // Setup runs before the activated event, so listeners see a prepared sequence already set
        // as ActiveSequence.
        sequence.TrySetup();

        if (type.HasValue && OnSequenceActivated != null)
        {
            OnSequenceActivated(type.Value);
        }

        // Activate is always told this is a fresh start; resumed sequences go through
        // ResumeSequence in StartNext instead.
        sequence.Activate(false, data);
    }

    /// <summary>
    /// Precondition: a sequence is active. The field is cleared before Deactivate so callers can
    /// detect a sequence started from within the ending.
    /// </summary>
    private void EndActiveSequence()
    {
        Sequence sequence = m_activeSequence;
        ESequenceType? type = m_activeType;
        m_activeSequence = null;
        sequence.Deactivate();
        LastDeactivatedSequence = sequence;

        if (type.HasValue && OnSequenceDeactivated != null)
        {
            OnSequenceDeactivated(type.Value);
        }
    }

    // The postponed sequence goes on first, then the queue.
    private void StartNext()
    {
        if (m_postponed.Count > 0)
        {
            KeyValuePair<ESequenceType?, PostponedSequenceState> postponed = m_postponed.Pop();
            m_activeSequence = postponed.Value.Sequence;
            m_activeType = postponed.Key;

            if (m_activeType.HasValue && OnSequenceActivated != null)
            {
                OnSequenceActivated(m_activeType.Value);
            }

            // Resumed rather than activated, so the start parameters are not passed again.
            postponed.Value.Sequence.ResumeSequence();
        }
        else if (m_queue.Count > 0)
        {
            KeyValuePair<ESequenceType, SequenceParams> next = m_queue[0];
            m_queue.RemoveAt(0);
            // Routed through StartSequence, so a type without a component is logged and nothing
            // starts.
            StartSequence(next.Key, next.Value);
        }
    }

    private void ActivateGameSequence()
    {
        // The game sequence is activated only when its setup succeeds; otherwise the flag stays
        // unchanged.
        if (m_gameSequence != null && m_gameSequence.TrySetup())
        {
            m_gameSequence.Activate(false, null);
            m_gameSequenceActive = true;
        }
    }

    private void DeactivateGameSequence()
    {
        if (m_gameSequence != null && m_gameSequence.TrySetup())
        {
            m_gameSequence.Deactivate();
        }
        // The flag is cleared even when setup fails, so Update stops running the game sequence
        // either way.
        m_gameSequenceActive = false;
    }
    #endregion
}
