/*
 * Starts hidden, then shows itself only while the ball-out checks are reported off, following that
 * event until destroyed.
 */
using UnityEngine;

public class QuitToMenu : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);

        GameGlobals.BallOut.EventChecksTurnedOnOff += OnBallOutChecksOnOff;
    }

    private void OnDestroy()
    {
        GameGlobals.BallOut.EventChecksTurnedOnOff -= OnBallOutChecksOnOff;
    }

    private void OnClick()
    {
    }

    private void OnBallOutChecksOnOff(bool on)
    {
        gameObject.SetActive(!on);
    }
}
