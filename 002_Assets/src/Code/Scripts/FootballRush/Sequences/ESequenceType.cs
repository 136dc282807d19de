/// <summary>
/// The sequences of a match, one SequenceOverseer sequence each (the goal celebrations share one).
/// </summary>
public enum ESequenceType
{
    Intro,
    KickOff,
    /// <summary>
    /// Goal maps to GoalCelebrationSequence as well; Goal and GoalCelebration are followed by a
    /// kick-off, the end-of-half variants are not.
    /// </summary>
    Goal,
    GoalCelebration,
    HalfEndGoalCelebration,
    GameEndGoalCelebration,
    DrawGameEndGoalCelebration,
    HalfTime,
    CornerKick,
    GoalKick,
    ThrowIn,
    FreeKick,
    Offside,
    Card,
    PenaltyShot,
    PenaltyShootout,
    GKPossessionSequence,
    Substitution,
    Outro,
}
