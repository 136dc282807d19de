/// <summary>
/// The headline of the week just played (WeekSummary); its text is complete.
/// </summary>
public class WeekSummaryIncident : Incident
{
	public WeekSummaryIncident()
	{
	}

	protected override string[] GetStringArgs()
	{
		// No arguments; the headline is used whole.
		return new string[0];
	}
}
