/*
 * Runs the open practice phase after the taught steps. Activate either adopts the team's current
 * field players (when the previous sequence was TutorialCompleted) or resets the ball, and while
 * fewer than m_numPlayers are tracked it spawns teammates in a coroutine at double speed.
 * Possession events bring the game back to normal speed. Run registers a one-two or through-ball
 * training achievement at most once per possession. ReturnPlayers walks every tracked player off
 * the left edge at 4x speed, with input, control and collisions off, and restores them when the
 * last one arrives. Deactivate unsubscribes and hands the remaining players back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FreePlay : TutorialSequenceBase
{
	/// <summary>
	/// Target team size. Activate spawns teammates only while m_players holds fewer than this.
	/// </summary>
	public int m_numPlayers = 3;

	/// <summary>
	/// Set after an achievement is registered so Run does not register it again every frame. It is
	/// cleared whenever a player gains the ball, which lets the next pass count.
	/// </summary>
	bool m_achievementReporting = false;

	/// <summary>
	/// Players this sequence owns. Deactivate and ReturnPlayers hand each one back through
	/// ReturnFieldPlayer.
	/// </summary>
	List<Player> m_players = new List<Player>();

	public override void Activate (bool wasReactivated, SequenceParams data)
	{
		base.Activate(wasReactivated, data);

		TimeHandler.SetTimeScale(1.0f);
		EasyTouch.instance.enable = true;

		Ball.Instance.AssignPlayerInPossession(null);

		Ball.EventBallPossessionChanged += OnBallPossessionChanged;
		TeamAI.OnPrePossessionChangedClear += OnPreTeamPossessionClear;

		// True when TutorialCompleted was the last sequence deactivated. In that case the team's
		// field players are adopted and the ball is left where it is.
		bool firstTime = TutorialGameManager.Instance.SequenceOverseer.LastDeactivatedSequence is TutorialCompleted;

		if (wasReactivated || (!firstTime))
		{
			ResetBall();
			Ball.Instance.Height = 5;
			PlayerController.Instance.ReleaseControls();
		}

		if (firstTime)
		{
			m_players.AddRange(TutorialGameManager.Instance.PlayerTeam.FieldPlayers);
		}

		if (m_players.Count < m_numPlayers)
		{
			// Spawning runs at double speed, and OnBallPossessionChanged drops it back to 1 once
			// any player takes the ball.
			TimeHandler.SetTimeScale(2.0f);

			StartCoroutine(SpawnPlayersRoutine(delegate
				{
					TutorialGameManager.Instance.CameraFollowTarget.SetStateToNormalView();
					TutorialGameManager.Instance.CameraFollowTarget.SetTarget(null);
				}));
		}
	}

	public override void Deactivate ()
	{
		base.Deactivate();
		EasyTouch.instance.enable = true;

		Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
		TeamAI.OnPrePossessionChangedClear -= OnPreTeamPossessionClear;

		foreach (Player player in m_players)
		{
			TutorialGameManager.Instance.ReturnFieldPlayer(player);
		}

		PlayerController.Instance.ReleaseControls();
		m_players.Clear();
	}

	public override bool Setup()
	{
		return true;
	}

	public override void ResetBall ()
	{
		// Puts the ball 10 units from the nearest field player, on the side toward pitch center.
		// For example, with center (0,0) and the player at (30,40), the ball lands at (24,32).
		// With no field player, the base reset is used.
		Player closest = TutorialGameManager.Instance.FindClosestFieldPlayer(Ball.Instance.Position);

		if (closest == null)
		{
			base.ResetBall();
			return;
		}

		Vector2 awayFromCenter = closest.Physics.Position - GameGlobals.Pitch.CenterPoint;
		Ball.Instance.SetPosition(closest.Physics.Position - awayFromCenter.normalized*10.0f);
	}

	void OnBallPossessionChanged (Player player, Player previousPlayer)
	{
		if (player != null && Time.timeScale > 1.0f)
		{
			TimeHandler.SetTimeScale(1.0f);
		}

		if (player != null)
		{
			m_achievementReporting = false;
		}
	}

	void OnPreTeamPossessionClear(Player player, Team team)
	{

	}

	IEnumerator SpawnPlayersRoutine(System.Action onDone)
	{
		int numDone = 0;
		// Counted against the team's FieldPlayers, not m_players. For example, with 3 wanted and 1
		// on the field, 2 are spawned and onDone runs when the second arrives.
		int numPlayersToSpawn = m_numPlayers - TutorialGameManager.Instance.PlayerTeam.FieldPlayers.Count;

		for (int i = 0; i < numPlayersToSpawn; i++)
		{
			Player player = TutorialGameManager.Instance.GetNewPlayer(true, true);
			m_players.Add(player);

			TutorialGameManager.Instance.MovePlayerFromTo(player, null, new Vector2(GameGlobals.Pitch.Bounds.xMin + 5, GameGlobals.Pitch.Bounds.center.y), delegate(Player runner)
			{
				runner.gameObject.GetComponent<TutorialTeammateAI>().enabled = true;

				numDone ++;
				if (numDone >= numPlayersToSpawn) onDone();
			});

			// Staggers spawns by 0.5 to 1 second so the runners do not enter together.
			yield return new WaitForSeconds(Random.Range(0.5f, 1.0f));
		}
	}

	public void ReturnPlayers(System.Action onDone)
	{
		PlayerController.Instance.ReleaseControls();
		PlayerController.Instance.enabled = false;
		EasyTouch.instance.enable = false;
		CollisionChecker.Instance.enabled = false;

		// Stops any spawn routine still in progress before the players are sent off.
		StopAllCoroutines();

		TutorialGameManager.Instance.CameraFollowTarget.SetStateToArenaView(false, GameGlobals.Pitch.GetComponent<UIPitch>().CompleteBounds.center);

		TimeHandler.SetTimeScale(4.0f);

		PlayerController.Instance.ReleaseControls();

		Vector2 pos1 = new Vector2(GameGlobals.Pitch.Bounds.xMin, GameGlobals.Pitch.Bounds.center.y);
		Vector2 pos2 = pos1 - new Vector2(10, 0);

		int count = TutorialGameManager.Instance.PlayerTeam.AllFieldPlayers.Count;

		// Iterates a copy because each arrival callback removes its runner from m_players.
		List<Player> all = new List<Player>(m_players);

		foreach (Player p in all)
		{
			p.Stop();
			p.enabled = false;

			p.gameObject.GetComponent<TutorialTeammateAI>().enabled = false;
			p.Physics.enabled = true;

			TutorialGameManager.Instance.MovePlayerFromTo(p, p.Physics.Position, new Vector2[] { pos1, pos2 }, delegate(Player runner) {

				EasyTouch.instance.enable = true;

				m_players.Remove(runner);
				TutorialGameManager.Instance.ReturnFieldPlayer(runner);
				TimeHandler.SetTimeScale(4.0f);

				// Only the last runner to arrive restores normal speed, collisions, control and
				// input, and then calls onDone.
				if (m_players.Count == 0)
				{
					TimeHandler.SetTimeScale(1.0f);
					CollisionChecker.Instance.enabled = true;
					PlayerController.Instance.enabled = true;
					EasyTouch.instance.enable = true;
					onDone();
				}
			});
		}
	}

	public override bool Run ()
	{
		if (m_achievementReporting == false)
		{
			if (m_players.Count > 0)
			{
				Player passer = Ball.Instance.LastPassingPlayer;

				if (passer != null)
				{
					// A pass by the team's OneTwoPasser counts as a one-two. Otherwise an active
					// pass-to-point counts as a through ball.
					if (passer.Team.OneTwoPasser == passer)
					{
						AchievementHandler.RegisterTrainingOneTwo();
						m_achievementReporting = true;
					}
					else if (passer.Team.PassToPointActive == true)
					{
						AchievementHandler.RegisterTrainingThroughBall();
						m_achievementReporting = true;
					}
				}
			}
		}

		// The sequence keeps running while it owns any player.
		return (m_players.Count > 0);
	}
}
