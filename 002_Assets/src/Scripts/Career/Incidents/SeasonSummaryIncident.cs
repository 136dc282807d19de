public class SeasonSummaryIncident : Incident
{
	public SeasonSummaryIncident()
	{
	}

	/// <summary>
	/// Skips the base setup and always reports success.
	/// </summary>
	public override bool Setup()
	{
		// This incident is set up when played
		return true;
	}
}
