/*
 * Drives substitutions while game time is paused. SubstitutionManager reports each chosen field
 * player through EventSubstitutionReady, which attaches a StepwiseRunAI that walks the player off
 * past the pitch's xMin edge. When a run-off finishes, the player is swapped for the benched
 * player that DoSubstitution returns, and that player gets a run-in AI toward their desired
 * position. Run ticks both lists of AIs, stays in WaitForDonePressed while a substitution is still
 * requested, then waits for all run-offs and run-ins before destroying the run-in AIs and
 * returning false. Deactivate restores control and team AIs and unsubscribes the handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubstitutionSequence : Sequence
{
	private enum EState
	{
		WaitForDonePressed,
		WaitForFieldPlayerRunOut,
		WaitForBenchedPlayerRunOut,
		Done
	}

	private TeamAndPositionParams m_params;
	private EState m_state = EState.WaitForFieldPlayerRunOut;
	private List<StepwiseRunAI> m_runOutAIs;
	private List<StepwiseRunAI> m_benchedAIs;

	public SubstitutionSequence() : base()
	{
	}

	public override void Activate(bool wasReactivated, SequenceParams sequenceParams)
	{
        // An open pause is resumed, and game time is paused again at the end of Activate.
        if(Pause.IsGamePaused())
        {
            Pause.ResumeGame();
        }

        MainGUI.Instance.ShowOrHideTimeAndControlledPlayer(false);

		m_params = sequenceParams as TeamAndPositionParams;
		Ball.Instance.ReleaseBall();
		DeactivateControl();

		m_runOutAIs = new List<StepwiseRunAI>();
		m_benchedAIs = new List<StepwiseRunAI>();

		// Subscribed before StartSubstitution is called, and removed in Deactivate.
		SubstitutionManager.EventSubstitutionReady += OnSubstitutionReady;

		m_state = EState.WaitForDonePressed;

		SubstitutionManager.StartSubstitution(false);

        GameManager.Instance.GameTimePaused = true;
    }

	public override void Deactivate()
	{
		ActivateControl();

		if (TeamManager.HasInstance) {
			TeamManager.Instance.ActivateTeamAIs(true);
		}		

		SubstitutionManager.EventSubstitutionReady -= OnSubstitutionReady;
		m_runOutAIs = null;
	}

	void OnSubstitutionReady(Player fieldPlayerKey) {
		InitiateSubstitution(fieldPlayerKey);
	}


	public override bool Run()
	{
		if (m_state == EState.WaitForDonePressed)
		{
			// Benched run-ins advance only on ticks where no run-off AI remains.
			if (RunOutDone())
			{
				BenchedAIDoneRunning();
			}

            // The state moves on once the manager no longer reports a pending request.
            if(!SubstitutionManager.IsSubstitutionRequested)
            {
                m_state = EState.WaitForFieldPlayerRunOut;
            }
		}
		else if (m_state == EState.WaitForFieldPlayerRunOut)
		{
			if (RunOutDone())
			{
				m_state = EState.WaitForBenchedPlayerRunOut;
			}
		}
		else if (m_state == EState.WaitForBenchedPlayerRunOut)
		{
			if (BenchedAIDoneRunning())
			{
				m_state = EState.Done;

				// Run-in AIs are kept until all have finished, then destroyed together here.
				for (int i = m_benchedAIs.Count-1; i >= 0; i--) {
					Destroy (m_benchedAIs[i]);
				}
			m_benchedAIs.Clear ();
			}
		}
		return m_state != EState.Done;
	}

	private bool RunOutDone()
	{
		bool runOutSequenceDone = true;

		// Finished run-offs are destroyed in SubstitutePlayer. Unity applies Destroy at frame end,
		// so an entry compares equal to null only from the next tick, and this returns true once
		// every entry does.
		foreach (TemporaryPlayerAI runOutAI in m_runOutAIs) {
			if (runOutAI != null) {
				runOutSequenceDone = false;
				if (!runOutAI.Run ()) {
					SubstitutePlayer (runOutAI);
					continue;
				}
			}
		}
		return runOutSequenceDone;
	}

	private bool BenchedAIDoneRunning() {
		bool runOutSequenceDone = true;

		foreach (TemporaryPlayerAI runOutAI in m_benchedAIs) {
			if (runOutAI != null) {
				// True from Run means still running; finished run-ins stay in the list and keep
				// being called.
				if (runOutAI.Run ()) {
					runOutSequenceDone = false;
				}
			}
		}
		return runOutSequenceDone;
	}

	private Player FetchRandomBenchedPlayer()
	{
		return m_params.Team.BenchedPlayers[Random.Range(0, m_params.Team.BenchedPlayers.Count)];
	}

	private void InitiateSubstitution(Player fieldPlayer)
	{
		StepwiseRunAI newRunOutAI = fieldPlayer.gameObject.AddComponent<StepwiseRunAI>() as StepwiseRunAI;
		Vector2[] path = new Vector2[2];
		// Run-off path goes to the xMin edge at the pitch's centre height, then 10 units further
		// out.
		path[0] = new Vector2(GameGlobals.Pitch.Bounds.xMin, GameGlobals.Pitch.Bounds.center.y);
		path[1] = new Vector2(GameGlobals.Pitch.Bounds.xMin - 10.0f, GameGlobals.Pitch.Bounds.center.y);
		newRunOutAI.Setup(fieldPlayer, path, fieldPlayer.Team == TeamManager.Instance.PlayerControlledTeam, false, false);

		m_runOutAIs.Add(newRunOutAI);
	}

	private void InitiateSubstitutionBenched(Player benchedPlayer)
	{
		StepwiseRunAI newBenchedPlayerAI = benchedPlayer.gameObject.AddComponent<StepwiseRunAI>() as StepwiseRunAI;

		Vector2[] path = new Vector2[2];
		// The bench player's transform position is converted from screen to world space, and the
		// run-in starts from that point.
		Vector2 position = MathHelper.ConvertScreenPosToWorld(benchedPlayer.transform.position);
		benchedPlayer.Physics.Teleport(position, true);
		path[0] = position;
		path[1] = benchedPlayer.Physics.TrueDesiredPosition;
        newBenchedPlayerAI.Setup(benchedPlayer, path, benchedPlayer.Team == TeamManager.Instance.PlayerControlledTeam, false, false);

		m_benchedAIs.Add(newBenchedPlayerAI);
	}

	private void SubstitutePlayer(TemporaryPlayerAI runOutPlayer)
	{				
		Player fieldPlayer = runOutPlayer.Player;
		// The run-off AI is removed before DoSubstitution. A null result logs an error and starts
		// no run-in for this player.
		Destroy (runOutPlayer);

		fieldPlayer.Stop(false);
		Player benchedPlayer = SubstitutionManager.DoSubstitution (fieldPlayer);

		if (benchedPlayer == null)
		{
			Debug.LogError ("DoSubstitution - something went wrong");
			return;
		}

		UIPlayer uiPlayer = benchedPlayer.GetComponent<UIPlayer>();
		if (uiPlayer != null) {
			uiPlayer.UpdateAnimation(true);
		}
		else {
			Debug.LogError("Substituted player, but new player does not have UIPlayer component");
		}

		if (SubstitutionManager.IsSubstitutionRequested) {
			MainGUI.Instance.SubstitutionWasMade ();
		}		

		InitiateSubstitutionBenched(benchedPlayer);
	}
}
