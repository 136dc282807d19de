/// <summary>
/// A line of news about the team (a suspension, an injury, a return) shown after a fixture.
/// </summary>
public class TeamNews
{
    public TeamNews(string message)
    {
        Message = message;
    }

    public string Message { get; private set; }
}
