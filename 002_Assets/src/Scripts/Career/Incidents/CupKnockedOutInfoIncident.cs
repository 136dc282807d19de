/// <summary>
/// An informational incident that uses the base Incident behaviour unchanged.
/// </summary>
public class CupKnockedOutInfoIncident : Incident
{
	public CupKnockedOutInfoIncident()
	{
	}
}
