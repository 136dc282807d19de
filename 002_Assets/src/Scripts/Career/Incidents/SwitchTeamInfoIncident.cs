/// <summary>
/// On a Yes response, opens the career menu with true before passing the response on to the base
/// class.
/// </summary>
public class SwitchTeamInfoIncident : Incident
{
	public SwitchTeamInfoIncident()
	{
	}

	public override void GotResponse(IncidentData.EIncidentResponse response)
	{
		if (response == IncidentData.EIncidentResponse.Yes) {
			// Jump to team change menu
			MenuHandler.Instance.GotoCareerMenuNew(true);
		}
		base.GotResponse(response);
	}
}
