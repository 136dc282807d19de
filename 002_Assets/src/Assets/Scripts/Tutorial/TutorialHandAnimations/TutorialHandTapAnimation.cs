/*
 * Tap variant that shows its object on Play, with the label text set by the base class, and hides
 * it on Setup and Stop.
 */
using UnityEngine;

public class TutorialHandTapAnimation : TutorialHandAnimation
{
    public GameObject m_circle = null;

    public override void Setup()
    {
        NGUITools.SetActive(gameObject, false);
    }

    public override void Play(string text)
    {
        base.Play(text);

        NGUITools.SetActive(gameObject, true);
    }

    public override void Stop()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
