// Stand-in for Prime31's EtceteraAndroid: the store review prompt requests are recorded; no dialog shows.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
    // The titles of the review prompts asked for since the last reset.
    public static readonly List<string> ReviewRequests = new List<string>();

    static EtceteraAndroid()
    {
        Engine.AfterReset += ReviewRequests.Clear;
    }

    public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message)
    {
        ReviewRequests.Add(title);
    }

    public static void resetAskForReview()
    {
        ReviewRequests.Clear();
    }
}
