/*
 * Handles an offside stoppage. Once the flagged player has settled, it is frozen facing the
 * pitch's right edge, and the ball is kept free until a flag timer runs out and the ball is still.
 * Activate pauses game time, removes control and points the camera at this object placed over the
 * player. Run steps through WaitForSettle, WaitForFlag and Done, and Deactivate clears the camera
 * target.
 */
using UnityEngine;

public class OffsideSequenceParams : SequenceParams
{
    public OffsideSequenceParams(Player offsidePlayer, Vector2 offensePosition)
    {
        OffsidePlayer = offsidePlayer;
        OffensePosition = offensePosition;
    }

    public Player OffsidePlayer { get; private set; }

    public Vector2 OffensePosition { get; private set; }
}

public class OffsideSequence : PostponableSequence
{
    public enum EState
    {
        WaitForSettle,
        WaitForFlag,
        Done,
    }

    EState m_state;

    OffsideSequenceParams m_params;

    Player m_player;
    
    /// <summary>
    /// Seconds to wait before play may continue. Copied into m_flagTimer in Activate.
    /// </summary>
    public float m_flagWaitTime;
    float m_flagTimer;

    CameraFollowTarget m_cameraFollowScript = null;

    public override void Activate(bool wasReactivated, SequenceParams sequenceParams = null)
    {
        m_postponable = true;
        // Requires an OffsideSequenceParams, since the player is read from it straight away.
        m_params = sequenceParams as OffsideSequenceParams;
        m_player = m_params.OffsidePlayer;

        m_flagTimer = m_flagWaitTime;

        Ball.Instance.ReleaseBall();
        DeactivateControl();
        MainGUI.Instance.DisableIndicators();
        GameManager.Instance.GameTimePaused = true;

        GameGlobals.ResetTimeScale();
        TimeHandler.UsePlayerMaxSpeed = false;

        m_state = EState.WaitForSettle;

        m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();

        if ( m_cameraFollowScript != null  )
        {
            // The camera follows this object, placed at the player's screen position, rather than
            // the player.
            transform.localPosition = MathHelper.ConvertWorldPosToScreen(m_player.Physics.Position);
            m_cameraFollowScript.TargetTransform = transform;
        }

    }

    void SetupPlayer()
    {
        m_player.GetComponent<Player>().enabled = false;
        m_player.GetComponent<PlayerAI>().enabled = false;
        m_player.Stop(true);
        m_player.Physics.UpdateFacingDirection(new Vector2(GameGlobals.Pitch.Bounds.xMax, m_player.Physics.CollisionPoint.y));
        m_player.GetComponent<UIPlayer>().UpdateAnimation(true);
    }

    public override bool Run()
    {
        if (m_state == EState.WaitForSettle)
        {
            // The player is set up only once it is interactable and not sliding.
            if (m_player.Physics.NotInteractable == false && m_player.IsSliding == false)
            {
                SetupPlayer();
                m_state = EState.WaitForFlag;
            }
        }
        else if (m_state == EState.WaitForFlag)
        {
            m_flagTimer -= Time.deltaTime;

            // Any player who gains the ball during the wait has it stopped and released, every
            // frame.
            if (Ball.Instance.PlayerInPossession != null)
            {
                Ball.Instance.StopBall(Ball.Instance.PlayerInPossession);
                Ball.Instance.ReleaseBall();
            }

            if (m_flagTimer < 0.0f && Ball.Instance.IsStill3D)
            {
                // Re-enables the two components that SetupPlayer switched off.
                m_player.GetComponent<Player>().enabled = true;
                m_player.GetComponent<PlayerAI>().enabled = true;

                m_state = EState.Done;
            }
            
        }

        return (m_state != EState.Done);
    }

    public override void Deactivate()
    {
        DeactivateControl();

        if( m_cameraFollowScript != null )
        {
            m_cameraFollowScript.TargetTransform = null;
        }
    }
}
