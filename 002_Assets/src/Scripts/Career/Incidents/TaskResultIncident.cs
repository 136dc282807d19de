using UnityEngine;

/// <summary>
/// The outcome of a task an incident set (a goal or win bonus): met or not, and the money at stake.
/// </summary>
public class TaskResultIncident : Incident
{
	public TaskResultIncident()
	{
	}

	public void Prepare(IncidentData.EIncidentType taskType, bool success, int required, int bonus)
	{
		// Replaces any earlier data with a TaskResult email; the task's own type is kept only by
		// name, in incidentTextValue.
		IncidentData = new IncidentData() {
			incidentType = IncidentData.EIncidentType.TaskResult,
			visualStyle = IncidentData.EVisualStyle.InternalTeamEmail,
			headerText = success ? "Task completed" : "Task failed",
			description = success ? "The team met the target ({0}) and earned {1}." : "The team missed the target ({0}); the {1} bonus is lost.",
			incidentNumValue1 = required,
			incidentNumValue2 = bonus,
			incidentTextValue = taskType.ToString()
		};
	}

	protected override string[] GetStringArgs()
	{
		// The target is truncated and the bonus rounded to whole currency.
		return new string[] {((int)IncidentData.incidentNumValue1).ToString(), IngameCurrencyEx.GetFormattedCurrency(Mathf.RoundToInt(IncidentData.incidentNumValue2), false)};
	}
}
