/*
 * Stops play for a card and writes it into the player's record. After m_showCardTime a yellow card
 * ends the sequence. A red card removes the player from his team's field lists and walks him
 * beyond the nearer touchline with a temporary AI, then benches him. Deactivate removes that AI
 * and gives control and game time back.
 */
using UnityEngine;

/// <summary>
/// The referee shows a card: play stops, the card goes into the player's record and a red card sends him off
/// the pitch (he leaves his team's field players).
/// </summary>
public class CardSequence : Sequence
{
    /// <summary>
    /// A yellow card goes ShowCard then Done. A red card goes ShowCard, WalkOff, Done.
    /// </summary>
    private enum EState
    {
        ShowCard,
        WalkOff,
        Done,
    }

    public float m_showCardTime = 2.0f;
    public float m_sidelineDistance = 3.0f;

    private EState m_state;
    private CardSequenceParams m_params;
    private float m_timer;
    private TemporaryPlayerAI m_walkOffAI;

    public override void Activate(bool wasReactivated, SequenceParams sequenceParams)
    {
        // The params must be CardSequenceParams, since Player is read straight away.
        m_params = sequenceParams as CardSequenceParams;
        Player player = m_params.Player;

        // The ball is released, control taken and game time paused before the card is given, so
        // nothing moves meanwhile.
        Ball.Instance.ReleaseBall();
        DeactivateControl();
        MainGUI.Instance.DisableIndicators();
        GameManager.Instance.GameTimePaused = true;

        player.Stop(true);
        // The card is tied to the current round in career, and to 0 outside it.
        player.ReceivedCard(m_params.CardType, CareerManager.InCareer ? CareerManager.CurrentRoundNum : 0);

        m_timer = m_showCardTime;
        m_state = EState.ShowCard;
    }

    public override bool Run()
    {
        if (m_state == EState.ShowCard)
        {
            m_timer -= Time.deltaTime;
            if (m_timer <= 0.0f)
            {
                if (m_params.CardType == FoulCheck.ECardType.RedCard)
                {
                    SendOff(m_params.Player);
                }
                else
                {
                    m_state = EState.Done;
                }
            }
        }
        else if (m_state == EState.WalkOff)
        {
            // The walk-off AI returns false once the player has reached his target, and he is then
            // benched.
            if (!m_walkOffAI.Run())
            {
                m_params.Player.BenchPlayer();
                m_state = EState.Done;
            }
        }

        // Returns true until Done, so the sequence runs every frame until then.
        return m_state != EState.Done;
    }

    public override void Deactivate()
    {
        // The temporary AI component is removed so it does not stay on the player.
        if (m_walkOffAI != null)
        {
            Destroy(m_walkOffAI);
            m_walkOffAI = null;
        }

        ActivateControl();

        // The GameManager may already be gone, for example when the match is closing.
        if (GameManager.HasInstance)
        {
            GameManager.Instance.GameTimePaused = false;
        }
    }

    private void SendOff(Player player)
    {
        // The player is taken off both field lists, so his team no longer counts him.
        player.Team.FieldPlayers.Remove(player);
        player.Team.AllFieldPlayers.Remove(player);

        Rect bounds = GameGlobals.Pitch.Bounds;
        // With bounds yMin 0, yMax 60 and the player at y 20, which is below the centre of 30, the
        // target is y = 0 - 3 = -3 at his current x.
        float y = (player.Physics.Position.y < bounds.center.y) ? bounds.yMin - m_sidelineDistance : bounds.yMax + m_sidelineDistance;

        m_walkOffAI = player.gameObject.AddComponent<TemporaryPlayerAI>();
        m_walkOffAI.Setup(player, new Vector2(player.Physics.Position.x, y));
        m_state = EState.WalkOff;
    }
}
