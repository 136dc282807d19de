/*
 * Corner kicks reuse the inherited pass action; a controlled player's kick is also reported to the
 * input timer.
 */
using UnityEngine;

public class CornerKickAI : PassActionAI
{
	protected override void DoControlledPlayerAction ()
	{
		base.DoControlledPlayerAction ();
		
		PlayerController.Instance.InputTimer.CornerKickPerformed ();
	}
	
	protected override void DoAIPlayerAction ()
	{
		base.DoAIPlayerAction ();
	}
}
