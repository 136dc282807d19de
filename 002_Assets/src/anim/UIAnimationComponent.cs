/*
 * Base contract for UI animation steps: report playing, reset, play with a completion callback,
 * apply instantly, or finish.
 */
using System;
using UnityEngine;

public abstract class UIAnimationComponent : MonoBehaviour
{
    public abstract bool IsPlaying();
    public abstract void ResetAnimation();
    public abstract void Play( Action onAnimationFinish );

    public abstract void Instant();
    public abstract void Finish();
}
