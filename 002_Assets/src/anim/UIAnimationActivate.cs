/*
 * Animation step that simply activates its GameObject. Play turns it on and calls the finish
 * callback at once, ResetAnimation turns it off, and Finish makes sure it is on. IsPlaying is
 * always false because nothing runs over time.
 */
using System;
using UnityEngine;

public class UIAnimationActivate : UIAnimationComponent
{
    public override bool IsPlaying()
    {
        return false;
    }

    public override void ResetAnimation()
    {
        if( gameObject.activeSelf )
        {
            gameObject.SetActive( false );
        }
    }

    public override void Play( Action onAnimationFinish )
    {
        gameObject.SetActive( true );

        if( null != onAnimationFinish )
        {
            onAnimationFinish();
        }
    }

    public override void Instant()
    {
    }

    public override void Finish()
    {
        if( false == gameObject.activeSelf )
        {
            gameObject.SetActive( true );
        }
    }
}
