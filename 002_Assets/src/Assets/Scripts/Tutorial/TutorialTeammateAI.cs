using UnityEngine;

/*
 * You won't find any config data for a tutorial teammate's behavior in the DB.
 * The reason for this is that the tutorial teammate's behaviour is factored out
 * into this script class instead.
 */

[RequireComponent(typeof(Player))]
public class TutorialTeammateAI : MonoBehaviour
{
    public int PlayerIndex { get; set; }

    private Player m_player = null;

    private bool m_hasReachedOneTwoTarget = false;

    private void Awake()
    {
        m_player = gameObject.GetComponent<Player>();

        // Subscribed in Awake and removed in OnDestroy rather than OnEnable/OnDisable, because
        // OnBallPossessionChanged toggles enabled and must still fire while this component is
        // disabled.
        Ball.EventBallPossessionChanged += OnBallPossessionChanged;
        Ball.EventBallPositionChanged += OnBallPositionChanged;
    }

    private void Start()
    {
        UpdateDesiredPosition();
    }

    private void OnEnable()
    {

    }

    private void OnDestroy()
    {
        Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
        Ball.EventBallPositionChanged -= OnBallPositionChanged;
    }

    /// <summary>
    /// Runs each frame. The controlled or possessing player updates its own behaviour only when
    /// defending. The one-two passer runs to its spot and then waits for the ball. Others receive a
    /// pass, chase a loose ball, or hold their position.
    /// </summary>
    private void Update()
    {
        // Regardless of the player's role, he needs to run towards taking the ball if he's the controlled player

        if(Ball.Instance.PlayerInPossession == m_player || PlayerController.Instance.ControlledPlayer == m_player)
        {
            // If player has possession or is the controlled player, he determines his own behaviour

            if(m_player.IsDefending)
            {
                m_player.UpdateControlledPlayerBehavior();
            }
        }
        else
        {
            if(m_player == m_player.Team.OneTwoPasser)
            {
                // One-two passer

                if(m_hasReachedOneTwoTarget)
                {
                    m_player.Physics.ReceiveBall();
                }
                else
                {
                    if(!m_player.Physics.RunTowardsDesiredPosition())
                    {
                        // A false return from RunTowardsDesiredPosition counts as arrival; after
                        // that the passer only tries to receive the ball.
                        m_hasReachedOneTwoTarget = true;
                    }
                }
            }
            else
            {
                // Normal AI

                if(m_player.IsReceivingPass)
                {
                    m_player.Physics.ReceiveBall();
                }
                else
                if(Ball.HasInstance && Ball.Instance.IsLoose && m_player.Team.Receiver == null && m_player.IsBestPositionedPlayer)
                {
                    m_player.Physics.ChaseBall();
                }
                else
                {
                    m_player.Physics.RunTowardsDesiredPosition();
                }
            }
        }
    }

    private void OnBallPossessionChanged(Player playerInPossession, Player previousPlayerInPossession)
    {
        // Disables itself while holding the ball and resets the one-two flag on every change of
        // possession.
        enabled = playerInPossession != m_player;
        m_hasReachedOneTwoTarget = false;
    }

    private void OnBallPositionChanged(Vector3 position, Cell ballCell)
    {
    }

    private void UpdateDesiredPosition()
    {
        int ballCellId = PitchPositionHelper.GetBallCellId(Ball.Instance.BallCell);

        Cell cell = GetPlayerCell(ballCellId, (int)m_player.PitchIndex);
        Vector3 playerDesiredCellPosition = PitchPositionHelper.GetPlayerCellPosition(cell, m_player.Team.IsLeftSide);

        // Set desired position

        m_player.Physics.SetDesiredPosition(playerDesiredCellPosition);
    }

    private Cell GetPlayerCell(int ballCellId, int playerPitchIndex)
    {
        if(!m_player.Team.IsLeftSide)
        {
            // Mirrors the ball cell id for a right-side team, so a 4x3 ball grid maps id 0 to 11.
            // The left-side mapping is then used and its cell flipped on the player grid.
            ballCellId = GameGlobals.Pitch.BallGrid.GetLength(0) * GameGlobals.Pitch.BallGrid.GetLength(1) - 1 - ballCellId;

            Cell cell = m_player.Team.Formation.CellMapping[ballCellId][playerPitchIndex];

            // Flip the cell in all directions

            cell.X = GameGlobals.Pitch.PlayerGrid.GetLength(0) - 1 - cell.X;
            cell.Y = GameGlobals.Pitch.PlayerGrid.GetLength(1) - 1 - cell.Y;

            return cell;
        }

        // An out-of-range lookup logs the pitch index and falls back to default(Cell).
        try
        {
            return m_player.Team.Formation.CellMapping[ballCellId][playerPitchIndex];
        }
        catch
        {
            Debug.LogError("Failed to find pitch index: " + playerPitchIndex);
        }

        return default(Cell);
    }
}
