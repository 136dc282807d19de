using System;
using UnityEngine;

/// <summary>
/// Judges the fouls of a match: a slide tackle that takes the man and not the ball is a foul, booked by how much
/// from behind it came; a free kick, or a penalty inside the fouling team's penalty area.
/// </summary>
public class FoulCheck : MonoBehaviour
{
    public enum EFoulType
    {
        None,
        FreeKick,
        PenaltyShot
    }

    //! Angles between the tackler's and the victim's facing: under these a foul is booked (from behind).
    private const float c_redCardAngle = 30f;
    /// <summary>
    /// For example, 20 degrees is red, 45 yellow, and 120 still a foul but without a card.
    /// </summary>
    private const float c_yellowCardAngle = 90f;

    /// <summary>
    /// Penalized player, victim, the foul's kind, its card and where it happened.
    /// </summary>
    public event Action<Player, Player, EFoulType, ECardType, Vector2> EventFoulOccurred;

    /// <summary>
    /// Stored in the save's PlayerDynamicSaveData table as numbers.
    /// </summary>
    public enum ECardType
    {
        None = 0,
        /// <summary>
        /// NoCard and None share 0. Saved numbers must not change meaning.
        /// </summary>
        NoCard = None,
        YellowCard = 1,
        RedCard = 2
    }

    private void Awake()
    {
        // The latest FoulCheck to wake is the global one. OnDestroy clears it only while it is
        // still this one.
        GameGlobals.FoulCheck = this;
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled FoulCheck calls no fouls.
        Player.EventTackleOccurred += OnTackleOccurred;
    }

    private void OnDisable()
    {
        Player.EventTackleOccurred -= OnTackleOccurred;
    }

    private void OnDestroy()
    {
        if (GameGlobals.FoulCheck == this)
        {
            GameGlobals.FoulCheck = null;
        }
    }

    private void OnTackleOccurred(Player tackler, Player victim, float angle, bool slideTackle)
    {
        //! A standing tackle only nudges; a slide that got the ball first is clean.
        if (!slideTackle || tackler.HasSlideTackledBall || tackler.Team == victim.Team
            || (GameGlobals.BallOut != null && GameGlobals.BallOut.BallIsOut))
        {
            // Same-team tackles and tackles while the ball is out are never fouls either.
            return;
        }

        ECardType card = angle < c_redCardAngle ? ECardType.RedCard : (angle < c_yellowCardAngle ? ECardType.YellowCard : ECardType.NoCard);
        Vector2 position = victim.Physics.Position;
        // A foul inside the tackler's own penalty area gives a penalty against his team.
        Goal ownGoal = tackler.IsOnLeftSide ? GameGlobals.Pitch.LeftGoal : GameGlobals.Pitch.RightGoal;
        EFoulType foul = ownGoal.PenaltyArea.Contains(position) ? EFoulType.PenaltyShot : EFoulType.FreeKick;

        if (EventFoulOccurred != null)
        {
            EventFoulOccurred(tackler, victim, foul, card, position);
        }
    }
}
