/// <summary>
/// A sequence that another one may interrupt while m_postponable is set; it goes on where it was afterwards.
/// </summary>
public abstract class PostponableSequence : Sequence
{
    protected bool m_postponable;

    public bool IsPostponable
    {
        get { return m_postponable; }
    }

    /// <summary>
    /// The overseer calls this only while IsPostponable is true. Overrides stop their own work,
    /// then return the base state.
    /// </summary>
    public virtual PostponedSequenceState PostponeSequence()
    {
        return new PostponedSequenceState(this);
    }

    /// <summary>
    /// Called instead of Activate on resume, so state from before the interruption is kept.
    /// </summary>
    public virtual void ResumeSequence()
    {
    }
}
