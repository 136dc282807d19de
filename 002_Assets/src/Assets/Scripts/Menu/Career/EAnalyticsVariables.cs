/// <summary>
/// Names of the analytics events' variables
/// </summary>
public enum EAnalyticsVariables
{
	MATCHES_PLAYED,
	CASH_BALANCE,
	LOSE_DRAW_WIN,
	GOALS_SCORED,
	GOALS_CONCEDED
}
