/*
 * Android implementation of IEtceteraWrapper. Two calls pass straight to the EtceteraAndroid
 * plugin, and the immediate request instead opens the market page for
 * GameSettings.Current.androidAppPageID.
 */
using UnityEngine;

public class EtceteraWrapperAndroid : IEtceteraWrapper
{
    public void AskForReview(int launchCount, int hoursBetweenPrompts, string title, string message)
    {
        EtceteraAndroid.askForReview(launchCount, 48, hoursBetweenPrompts, title, message);
    }

    public void AskForReviewImmediately(string title, string message)
    {
        Application.OpenURL("market://details?id=" + GameSettings.Current.androidAppPageID);
    }

    public void ResetAskForReview()
    {
        EtceteraAndroid.resetAskForReview();
    }
}
