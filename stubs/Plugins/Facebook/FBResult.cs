// Stand-in for the Facebook SDK's FBResult: the answer's text (JSON) and error.
public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}
