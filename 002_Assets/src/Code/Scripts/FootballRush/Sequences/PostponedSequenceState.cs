/// <summary>
/// A postponed sequence kept by the SequenceOverseer until the sequence that interrupted it is done.
/// </summary>
public class PostponedSequenceState
{
    /// <summary>
    /// Holds only the sequence; the overseer keeps its type next to it.
    /// </summary>
    public PostponedSequenceState(PostponableSequence sequence)
    {
        Sequence = sequence;
    }

    public PostponableSequence Sequence { get; private set; }
}
