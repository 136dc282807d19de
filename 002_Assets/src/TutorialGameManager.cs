using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tutorial on the menu's pitch: sets up both teams with all players benched, brings players on and off,
/// and runs the tutorial steps one after the other through its SequenceOverseer. Once the tutorial was
/// completed, only its free play runs.
/// </summary>
[RequireComponent(typeof(SequenceOverseer))]
public class TutorialGameManager : MonoBehaviour
{
	public GameSettings m_gameSettings;
	public Transform m_teamParent;
	public TutorialSequenceBase[] m_steps;
	public GameObject[] m_buttons;
	public GameObject m_tutorialButton;
	public float m_buttonFadeTime = 0.5f;

	SequenceOverseer m_sequenceOverseer;
	CameraFollowTarget m_cameraFollowTarget;
	TutorialSequenceBase m_ballOutStep;
	int m_nextStep = 0;
	bool m_isRunning = false;

	static TutorialGameManager s_instance = null;

	#region Properties
	/// <summary>
	/// Throws instead of returning null, so callers fail at once when no instance is awake.
	/// </summary>
	public static TutorialGameManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				throw new UnityException("TutorialGameManager: Missing instance!");
			}

			return s_instance;
		}
	}

	public SequenceOverseer SequenceOverseer
	{
		get { return m_sequenceOverseer; }
	}

	public Team PlayerTeam
	{
		get { return TeamManager.Instance.PlayerControlledTeam; }
	}

	public CameraFollowTarget CameraFollowTarget
	{
		get
		{
			if (m_cameraFollowTarget == null)
			{
				// Looked up on the main camera and cached. A missing component stays null and is
				// looked up again on the next call.
				m_cameraFollowTarget = Camera.main.GetComponent<CameraFollowTarget>();
			}

			return m_cameraFollowTarget;
		}
	}
	#endregion

	#region MonoBehaviour methods
	void Awake ()
	{
		// A second manager throws here, and s_instance keeps the first one.
		if (s_instance != null)
		{
			throw new UnityException("TutorialGameManager: Only one instance allowed!");
		}

		s_instance = this;

		m_sequenceOverseer = GetComponent<SequenceOverseer>();
		m_sequenceOverseer.Setup();
	}

	void OnDestroy ()
	{
		// Cleared only if it is this one, so destroying a rejected duplicate leaves the first in
		// place.
		if (s_instance == this)
		{
			s_instance = null;
		}

		if (GameGlobals.BallOut != null)
		{
			GameGlobals.BallOut.EventBallOut -= OnBallOut;
			GameGlobals.BallOut.EventGoalMade -= OnGoalMade;
		}

		// The training's players go with it (a match's teams bring their own; the career's took them already).
		if (TeamManager.HasInstance && PlayerTeam.AllFieldPlayers != null)
		{
			foreach (Team team in new Team[] { PlayerTeam, TeamManager.Instance.OpponentControlledTeam })
			{
				team.AllFieldPlayers.ForEach(player => Destroy(player.gameObject));
				team.BenchedPlayers.ForEach(player => Destroy(player.gameObject));
			}
		}
	}

	void Start ()
	{
		// Everything else waits for the settings callback, and Update does nothing until then.
		m_gameSettings.LoadSettings(OnSettingsLoaded);
	}

	// With the game's settings: both teams on the bench, then the steps.
	void OnSettingsLoaded (bool done)
	{
		TeamManager teams = TeamManager.Instance;
		teams.LoadFormations();
		teams.LoadTeams(1);
		// The first two team infos become the two sides.
		teams.Setup(teams.TeamInfos[0].GetFullTeamData(), teams.TeamInfos[1].GetFullTeamData(), true);
		teams.PrepareForGame(EFormationType.T442, true);
		teams.StartGame(m_teamParent, true);
		teams.ActivateTeamAIs();

		GameGlobals.BallOut.EventBallOut += OnBallOut;
		GameGlobals.BallOut.EventGoalMade += OnGoalMade;

		HideAllInstructions();

		if (m_nextStep == m_steps.Length)
		{
			// Closed before the settings came.
		}
		else if (PlayerPrefs.GetInt(TutorialCompleted.TutorialCompleteKey, 0) == 1)
		{
			// Only the free play, the last step.
			m_nextStep = m_steps.Length - 1;
			ShowTutorialButton();
		}
		else
		{
			// On a first run, the menu buttons fade out while the steps teach.
			FadeButtons(true);
		}

		// Set last, so Update starts steps only after the teams and ball-out handlers exist.
		m_isRunning = true;
	}

	void Update ()
	{
		if (!m_isRunning)
		{
			return;
		}

		// A step whose ball went out, and that the ball out did not complete, starts again.
		if (m_ballOutStep != null)
		{
			TutorialSequenceBase step = m_ballOutStep;
			// Cleared before the check, so each ball out restarts the step at most once.
			m_ballOutStep = null;

			if (m_sequenceOverseer.ActiveSequence == step && !step.IsStepCompleted)
			{
				GameGlobals.BallOut.TurnChecksOnOff(true);

				step.Deactivate();
				step.Activate(true, null);
			}
		}

		// One step at a time: the next starts only when no sequence runs. Once m_nextStep equals
		// the length, no more steps start.
		if (!m_sequenceOverseer.IsRunningAnySequence && m_nextStep < m_steps.Length)
		{
			m_sequenceOverseer.StartSequence(m_steps[m_nextStep++]);
		}
	}
	#endregion

	#region Players
	/// <summary>
	/// Brings a benched player of the player's team (run by his TutorialTeammateAI, off until a step turns it on)
	/// or of the opponents (run by his PlayerAI) onto the field.
	/// </summary>
	public Player GetNewPlayer (bool playerTeam = true, bool resetSkill = false)
	{
		Team team = playerTeam ? PlayerTeam : TeamManager.Instance.OpponentControlledTeam;

		// Not the keeper (first on the bench by his shirt number): the formations give his pitch index no cells.
		Player player = team.BenchedPlayers.Find(benched => !benched.IsGoalKeeper);

		if (player == null)
		{
			Debug.LogError("TutorialGameManager: No more benched players!");
			return null;
		}

		team.BenchedPlayers.Remove(player);
		team.FieldPlayers.Add(player);
		team.AllFieldPlayers.Add(player);

		player.UnbenchPlayer();
		player.PlayerAI.enabled = !playerTeam;

		if (resetSkill)
		{
			player.ResetTutorialSkillChange();
		}

		if (playerTeam)
		{
			TutorialTeammateAI teammateAI = player.GetComponent<TutorialTeammateAI>();

			if (teammateAI == null)
			{
				teammateAI = player.gameObject.AddComponent<TutorialTeammateAI>();
			}

			teammateAI.enabled = false;
		}

		return player;
	}

	/// <summary>
	/// Takes the player off the field, back onto the bench.
	/// </summary>
	public void ReturnFieldPlayer (Player player)
	{
		Team team = player.Team;

		// Controls and ball are released first, so neither the controller nor the ball keeps a
		// benched player.
		if (PlayerController.Instance.ControlledPlayer == player)
		{
			PlayerController.Instance.ReleaseControls();
		}

		if (Ball.Instance.PlayerInPossession == player)
		{
			Ball.Instance.ReleaseBall();
		}

		team.FieldPlayers.Remove(player);
		team.AllFieldPlayers.Remove(player);

		// Guarded so that a player returned twice is listed on the bench once.
		if (!team.BenchedPlayers.Contains(player))
		{
			team.BenchedPlayers.Add(player);
		}

		player.Stop(true);
		player.BenchPlayer();
	}

	/// <summary>
	/// Runs the player from where he is (or from beside the pitch) to the point, then calls onDone.
	/// </summary>
	public void MovePlayerFromTo (Player player, Vector2? from, Vector2 to, System.Action<Player> onDone)
	{
		MovePlayerFromTo(player, from, new Vector2[] { to }, onDone);
	}

	public void MovePlayerFromTo (Player player, Vector2? from, Vector2[] waypoints, System.Action<Player> onDone)
	{
		if (from == null)
		{
			// The default start is 5 units left of the pitch's left edge, level with the first
			// waypoint. waypoints needs at least one point.
			from = new Vector2(GameGlobals.Pitch.Bounds.xMin - 5, waypoints[0].y);
		}

		player.Physics.Teleport(from.Value);

		StartCoroutine(MovePlayerRoutine(player, waypoints, onDone));
	}

	IEnumerator MovePlayerRoutine (Player player, Vector2[] waypoints, System.Action<Player> onDone)
	{
		foreach (Vector2 waypoint in waypoints)
		{
			// Set again each frame: the team's AI moves the desired positions with the ball.
			while (player != null)
			{
				player.Physics.SetDesiredPosition(waypoint, true);

				if (!player.Physics.RunTowardsDesiredPosition())
				{
					break;
				}

				yield return null;
			}
		}

		// onDone runs only if the player still exists after the last waypoint.
		if (player != null)
		{
			player.Stop(true);

			if (onDone != null)
			{
				onDone(player);
			}
		}
	}

	/// <summary>
	/// The player's team's field player closest to the point.
	/// </summary>
	public Player FindClosestFieldPlayer (Vector2 point)
	{
		// Returns null when the team has no field players; on a tie the first one found is kept.
		Player closest = null;
		float closestDistanceSqr = float.MaxValue;

		foreach (Player player in PlayerTeam.AllFieldPlayers)
		{
			float distanceSqr = (player.Physics.Position - point).sqrMagnitude;

			if (distanceSqr < closestDistanceSqr)
			{
				closest = player;
				closestDistanceSqr = distanceSqr;
			}
		}

		return closest;
	}

	public Player FindClosestFieldPlayer (Player player)
	{
		return FindClosestFieldPlayer(player.Physics.Position);
	}

	public void ResetSkillOnAllFieldPlayers ()
	{
		foreach (Player player in PlayerTeam.AllFieldPlayers)
		{
			player.ResetTutorialSkillChange();
		}
	}
	#endregion

	#region Ball out
	// Checked the next frame, once the goal's handlers have run.
	void OnBallOut (BallOut.EBallOutType type)
	{
		// Holds null when the active sequence is not a tutorial step.
		m_ballOutStep = m_sequenceOverseer.ActiveSequence as TutorialSequenceBase;
	}

	void OnGoalMade (Team team, Player player)
	{
		// Only a goal by a PC player counts for the training achievement.
		if (player != null && player.IsPCPlayer)
		{
			AchievementHandler.RegisterTrainingScore();
		}
	}
	#endregion

	#region Menu
	public void HideAllInstructions ()
	{
		foreach (TutorialSequenceBase step in m_steps)
		{
			step.ActivateVisuals(false);
		}
	}

	/// <summary>
	/// Fades the menu's buttons out (while the tutorial teaches) or back in.
	/// </summary>
	public void FadeButtons (bool fadeOut)
	{
		foreach (GameObject button in m_buttons)
		{
			TweenAlpha.Begin(button, m_buttonFadeTime, fadeOut ? 0.0f : 1.0f);

			// Colliders are turned off with the fade, so faded buttons take no taps.
			Collider buttonCollider = button.GetComponent<Collider>();

			if (buttonCollider != null)
			{
				buttonCollider.enabled = !fadeOut;
			}
		}
	}

	public void ShowTutorialButton ()
	{
		if (m_tutorialButton != null)
		{
			NGUITools.SetActive(m_tutorialButton, true);
		}
	}

	/// <summary>
	/// Ends whatever step runs and starts no more (the career menu takes over the screen).
	/// </summary>
	public void CloseTutorial ()
	{
		// With m_nextStep at the length, Update starts no step, and a later OnSettingsLoaded keeps
		// it so.
		m_nextStep = m_steps.Length;
		StopAllCoroutines();   // no runner reaches its point to start a step again

		if (m_sequenceOverseer.IsRunningAnySequence)
		{
			m_sequenceOverseer.DeactivateActiveSequence();
		}

		HideAllInstructions();

		// The training is over: the career's teams take the pitch's players, no collisions are checked.
		CollisionChecker.Release();
	}
	#endregion
}
