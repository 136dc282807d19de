/// <summary>
/// News from the club shop; nothing to apply.
/// </summary>
public class ShopInformationIncident : Incident
{
	public ShopInformationIncident()
	{
	}

	protected override string[] GetStringArgs()
	{
		// No arguments: the text shows as written.
		return new string[0];
	}
}
