/*
 * Runs normal open play. Setup caches the TeamAI of both teams, and it must run before Activate or
 * Deactivate, which enable or disable those AIs and the PlayerController together. Run never
 * finishes on its own. Destroying this object also destroys both TeamAI components.
 */
using UnityEngine;

public class GameSequence : Sequence
{
	private TeamAI[] m_teamAIs = new TeamAI[2];

    public override bool Setup()
    {
		m_teamAIs[0] = TeamManager.Instance.PlayerControlledTeam.gameObject.GetComponent<TeamAI>();
		m_teamAIs[1] = TeamManager.Instance.OpponentControlledTeam.gameObject.GetComponent<TeamAI>();
        return true;
    }

    private void OnDestroy()
    {
		foreach(var teamAI in m_teamAIs)
		{
			Destroy(teamAI);
		}
    }

    public override void Activate(bool wasReactivated, SequenceParams data)
    {
        EnableComponents(true);
    }

    public override void Deactivate()
    {
        EnableComponents(false);
    }

    private void EnableComponents(bool enable)
    {
		foreach(var teamAI in m_teamAIs)
		{
        	teamAI.enabled = enable;
		}
        PlayerController.Instance.enabled = enable;
    }

    public override bool Run()
    {
        return true;
    }

}
