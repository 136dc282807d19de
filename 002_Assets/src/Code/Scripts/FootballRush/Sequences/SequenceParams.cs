/// <summary>
/// Base of the data a sequence is started with.
/// </summary>
public class SequenceParams
{
}
