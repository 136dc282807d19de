/// <summary>
/// The platform's store review prompt
/// </summary>
public interface IEtceteraWrapper
{
    void AskForReview(int launchCount, int hoursBetweenPrompts, string title, string message);
    void AskForReviewImmediately(string title, string message);
    void ResetAskForReview();
}
