/*
 * Runs the pause after a goal. The scorer sprints toward one side edge of the pitch and reverses
 * each time its run toward the target ends, while a random number of nearby teammates trail behind
 * it. This lasts until m_celebrationRunDelay seconds pass or a tap ends it. Activate picks the
 * characters, stores each with a run vector in m_celebratoryCharacters and hooks their animation
 * override, then Run moves them every frame and returns false once the state is Done.
 * OnOverridePlayerAnimation turns each facing direction into a north or south goal-run animation.
 * Postponing stops and unhooks the runners but keeps the list so ResumeSequence can hook them
 * again, while Deactivate unhooks and empties it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalCelebrationSequence : PostponableSequence
{
    private float m_celebrationCounter;
    private EState m_state;
    private GoalCelebrationParams m_params;
    private CameraFollowTarget m_cameraFollowScript;
    /// <summary>
    /// Activate adds the scorer first, so it sits at index 0 and its teammates start at index 1,
    /// which Run uses as the multiplier for their trailing offsets.
    /// </summary>
    private List<KeyValuePair<Player, Vector4>> m_celebratoryCharacters = new List<KeyValuePair<Player, Vector4>>();
    public float m_celebrationRunDelay = 10;
    public int m_teamMatesMin = 1;
    public int m_teamMatesMax = 5;
    public int m_minMatchesPlayedForAds = 6;
    /// <summary>
    /// Holds the last goal-run animation chosen for each character, reused for directions that face
    /// neither north nor south; cleared on every Activate.
    /// </summary>
    private Dictionary<UIPlayer, UIPlayer.EAnimation> m_lastValidAnimation = new Dictionary<UIPlayer, UIPlayer.EAnimation>();

    private enum EState
    {
        WaitForCelebrationRun,
        WaitForCelebrationDelay,
        Done
    }

    public override void Activate(bool wasReactivated, SequenceParams data)
    {
        m_postponable = true;
        m_params = data as GoalCelebrationParams;
        // The celebrating side is the team opposite m_params.Team. When the recorded shooter
        // belongs to m_params.Team itself, the opposing player nearest that spot takes the
        // scorer's role, so the camera and the run follow a player of the other side.
        if (m_params.GoalShooter.Team == m_params.Team)
        {
            m_params.GoalShooter = TeamManager.Instance.GetOpposingTeam(m_params.Team).FindClosestPlayer(m_params.GoalShooter.Physics.Position, false);
        }

        MainGUI.Instance.DisableIndicators();
        DeactivateControl();
        m_celebrationCounter = 0;
        // Both teams get desired positions for a ball at the centre spot, but
        // SetCelebratoryCharacter then overwrites the desired position of every runner, so only
        // the remaining players keep these.
        m_params.Team.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(PitchPositionHelper.GetBallCell(GameGlobals.Pitch.CenterPoint));
        m_params.GoalShooter.Team.GetComponent<TeamAI>().UpdatePlayersDesiredPosition(PitchPositionHelper.GetBallCell(GameGlobals.Pitch.CenterPoint));
        m_lastValidAnimation.Clear();

        SetCelebratoryCharacter(m_params.GoalShooter);
        List<Player> closestPlayers = m_params.GoalShooter.Team.GetClosestPlayers(m_params.GoalShooter);
        // Unity's integer Random.Range excludes its maximum, so with the defaults 1 and 5 this
        // picks 1 to 4 teammates, capped by how many players GetClosestPlayers returned.
        int playersToSet = Mathf.Min(Random.Range(m_teamMatesMin, m_teamMatesMax), closestPlayers.Count);
        for (int i = 0; i < playersToSet; ++i)
        {
            SetCelebratoryCharacter(closestPlayers[i]);
        }

        EasyTouch.On_SimpleTap += OnSimpleTap;
        GameManager.Instance.GameTimePaused = true;
        m_state = EState.WaitForCelebrationRun;
        // The camera component is looked up once and reused by later activations.
        if (!m_cameraFollowScript)
        {
            m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();
        }

        m_cameraFollowScript.SetStateToGoalView();
        m_cameraFollowScript.TargetTransform = m_params.GoalShooter.transform;
    }

    public override void Deactivate()
    {
        ActivateControl();
        GameGlobals.ResetTimeScale();
        // Each runner is unhooked before UpdateAnimation(true), so the refresh picks its animation
        // without the goal-run override.
        foreach (KeyValuePair<Player, Vector4> charPair in m_celebratoryCharacters)
        {
            UIPlayer uiPlayer = charPair.Key.GetComponent<UIPlayer>();
            uiPlayer.EventAnimationOverride -= OnOverridePlayerAnimation;
            uiPlayer.UpdateAnimation(true);
        }

        m_celebratoryCharacters.Clear();
        EasyTouch.On_SimpleTap -= OnSimpleTap;
    }

    public override PostponedSequenceState PostponeSequence()
    {
        // The list is kept rather than cleared so that ResumeSequence can hook the same characters
        // again.
        foreach (KeyValuePair<Player, Vector4> charPair in m_celebratoryCharacters)
        {
            charPair.Key.Stop(false);
            UIPlayer uiPlayer = charPair.Key.GetComponent<UIPlayer>();
            uiPlayer.EventAnimationOverride -= OnOverridePlayerAnimation;
            uiPlayer.UpdateAnimation(true);
        }

        return base.PostponeSequence();
    }

    public override void ResumeSequence()
    {
        foreach (KeyValuePair<Player, Vector4> charPair in m_celebratoryCharacters)
        {
            UIPlayer uiPlayer = charPair.Key.GetComponent<UIPlayer>();
            uiPlayer.EventAnimationOverride += OnOverridePlayerAnimation;
            uiPlayer.UpdateAnimation(true);
        }

        base.ResumeSequence();
    }

    /// <summary>
    /// Randomizes run direction and sets a desired position, storing
    /// the run direction in X and Y and random follow offsets in Z and W.
    /// </summary>
    /// <param name="player">The player</param>
    private void SetCelebratoryCharacter(Player player)
    {
        Vector4 runDirection = new Vector4(1.0f, 0.0f, 0.0f, 0.0f);
        // Random.Range(0, 100) yields 0 to 99, so 49 of the 100 values flip the run to negative x.
        if (Random.Range(0, 100) > 50)
        {
            runDirection = -runDirection;
        }

        Vector2 desiredPosition = CalculateDesiredCelebrationPosition(player, runDirection);
        player.Physics.SetDesiredPosition(desiredPosition, false);
        UIPlayer uiPlayer = player.GetComponent<UIPlayer>();
        uiPlayer.EventAnimationOverride += OnOverridePlayerAnimation;
        uiPlayer.UpdateAnimation(true);
        // Run multiplies Z by the list index for the trailing y offset and W by the index for the
        // x offset.
        runDirection = new Vector4(runDirection.x, runDirection.y, Random.Range(-1.5f, 1.5f), Random.Range(1.0f, 2.0f));
        m_celebratoryCharacters.Add(new KeyValuePair<Player, Vector4>(player, runDirection));
    }

    /// <summary>
    /// Only the x and y of a Vector4 argument reach this method. It measures the distance from the
    /// player to the pitch edge in the run direction and goes 50 to 70 percent of it. With xMax 50,
    /// the player at x 10 and a factor of 0.6, the target is 10 + 40 × 0.6 = 34.
    /// </summary>
    private Vector2 CalculateDesiredCelebrationPosition(Player player, Vector2 runDirection)
    {
        float runOffsetFromBall = 0.0f;
        if (runDirection.x > 0)
        {
            runOffsetFromBall = GameGlobals.Pitch.Bounds.xMax - player.Physics.Position.x;
        }
        else
        {
            runOffsetFromBall = player.Physics.Position.x - GameGlobals.Pitch.Bounds.xMin;
        }

        runOffsetFromBall *= Random.Range(0.5f, 0.7f);
        Vector2 desiredPosition = player.Physics.Position + (runDirection * runOffsetFromBall);
        // Run vectors point purely along x, so y only changes here, by clamping into the band from
        // yMin × 1.05 to yMax × 0.95.
        desiredPosition.y = Mathf.Clamp(desiredPosition.y, GameGlobals.Pitch.Bounds.yMin * 1.05f, GameGlobals.Pitch.Bounds.yMax * 0.95f);
        return desiredPosition;
    }

    /// <summary>
    /// Running animation along designated run direction gotten in SetCelebratoryCharacter.
    /// </summary>
    /// <returns><c>True</c> if still running; otherwise, <c>false</c>.</returns>
    public override bool Run()
    {
        if (m_state == EState.WaitForCelebrationRun)
        {
            m_celebrationCounter += Time.deltaTime;
            Vector2 offsetPosition = Vector2.zero;
            for (int i = 0; i < m_celebratoryCharacters.Count; ++i)
            {
                KeyValuePair<Player, Vector4> celeb = m_celebratoryCharacters[i];
                PlayerMovement playerMovement = celeb.Key.Physics;

                // Teammates aim at a point opposite the scorer's facing direction, shifted by
                // their index times their random offsets. For example, index 2 with z 0.5 and w
                // 1.5 adds 3 along x and 1 along y.
                if (celeb.Key != m_params.GoalShooter)
                {
                    offsetPosition.y = i * celeb.Value.z;
                    offsetPosition.x = i * celeb.Value.w;
                    Vector2 desiredPosition = -m_params.GoalShooter.FacingDirection + offsetPosition + m_params.GoalShooter.Physics.Position;
                    playerMovement.SetDesiredPosition(desiredPosition, false);
                }
                
                // RunTowardsDesiredPosition is evaluated first, so every character moves each
                // frame. Only when it returns false for the scorer is the run vector negated and a
                // new target computed, which sends the scorer back across the pitch.
                if (!playerMovement.RunTowardsDesiredPosition() && celeb.Key == m_params.GoalShooter)
                {
                    m_celebratoryCharacters[i] = new KeyValuePair<Player, Vector4>(celeb.Key, new Vector4(-celeb.Value.x, -celeb.Value.y, celeb.Value.z, celeb.Value.w));
                    celeb = m_celebratoryCharacters[i];
                    celeb.Key.Physics.SetDesiredPosition(CalculateDesiredCelebrationPosition(celeb.Key, celeb.Value), false);
                }
            }

            // The delay is measured in accumulated deltaTime, 10 seconds by default, after which
            // every runner is stopped.
            if (m_celebrationCounter >= m_celebrationRunDelay)
            {
                foreach (KeyValuePair<Player, Vector4> celeb in m_celebratoryCharacters)
                {
                    celeb.Key.Stop(false);
                }

                m_state = EState.Done;
                m_celebrationCounter = 0;
            }
        }

        return m_state != EState.Done;
    }

    /// <summary>
    /// North-facing directions give GoalRunNorth and south-facing ones GoalRunSouth. Any other
    /// direction reuses the character's stored animation, or GoalRunNorth if none is stored yet.
    /// The choice is recorded, and true is returned in every case.
    /// </summary>
    protected virtual bool OnOverridePlayerAnimation(UIPlayer.EDirection direction, UIPlayer uiPlayer, out UIPlayer.EAnimation animation)
    {
        animation = UIPlayer.EAnimation.GoalRunNorth;
        if (direction == UIPlayer.EDirection.North || direction == UIPlayer.EDirection.NorthEast || direction == UIPlayer.EDirection.NorthWest)
        {
            animation = UIPlayer.EAnimation.GoalRunNorth;
        }
        else if (direction == UIPlayer.EDirection.South || direction == UIPlayer.EDirection.SouthEast || direction == UIPlayer.EDirection.SouthWest)
        {
            animation = UIPlayer.EAnimation.GoalRunSouth;
        }
        else if (m_lastValidAnimation.ContainsKey(uiPlayer))
        {
            animation = m_lastValidAnimation[uiPlayer];
        }

        if (m_lastValidAnimation.ContainsKey(uiPlayer))
        {
            m_lastValidAnimation[uiPlayer] = animation;
        }
        else
        {
            m_lastValidAnimation.Add(uiPlayer, animation);
        }

        return true;
    }

    private void OnSimpleTap(Gesture gesture)
    {
        // Taps over a UI element or during a pause are ignored. Any other tap clears the runners'
        // forbidden areas, stops them and ends the celebration, so the next Run returns false.
        if (UICamera.hoveredObject != null || Pause.IsGamePaused())
        {
            return;
        }

        foreach (KeyValuePair<Player, Vector4> celeb in m_celebratoryCharacters)
        {
            celeb.Key.Physics.SetForbiddenArea(null);
            celeb.Key.Stop(false);
        }

        m_state = EState.Done;
    }
}
