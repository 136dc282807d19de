/*
 * Models a career incident: a message or event backed by an IncidentData row and created through a
 * factory that picks a subclass by incident type. A player's response runs through GotResponse.
 * That may trigger the event, register the incident as active for its duration, chain a follow-up
 * incident by chance and notify OnIncidentTriggered, and then the response is stored. Subclasses
 * can override setup, responses, description arguments and display strings, whose base versions
 * return neutral defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Incident
{
	/// <summary>
	/// Static hook raised with the incident type each time an incident's event triggers; it stays
	/// null until a listener is set.
	/// </summary>
	public static Action<IncidentData.EIncidentType> OnIncidentTriggered = null;

	public Incident() {}

	public IncidentData IncidentData { get; protected set; }

	public int IncidentDuration 
	{ 
		get { return IncidentData.incidentDuration; }
	}

	/// <summary>
	/// Reads and writes straight through to IncidentData, so IncidentData must be set before this
	/// is used.
	/// </summary>
	public int RelevantCompetitionId
	{
		get{ return IncidentData.relevateCompetitionId; }
		set{ IncidentData.relevateCompetitionId = value; }
	}

	#region IncidentCreation

	// With Save
	public static Incident CreateIncident(IncidentData.EIncidentType type, IncidentData.EVisualStyle style,
											  string header, string body, int relevantCompetition = -1, bool save = false)
	{
		// Builds a new IncidentData from the type, style and texts; relevantCompetition defaults
		// to -1.
		return CreateIncident(new IncidentData()
		{
			incidentType = type,
			visualStyle = style,
			headerText = header,
			description = body
		}, relevantCompetition, save);
	}

	public static Incident CreateIncident(int incidentId, int relevantCompetition, bool save = false)
	{
		// Loads the stored incident data by id before creating the incident.
		return CreateIncident(DatabaseManager.Instance.GetIncident(incidentId), relevantCompetition, save);
	}

	public static Incident CreateIncident( IncidentData data, int relevantCompetition, bool save = false)
	{
		// The literal 0 is an int, so this call binds to the private overload below rather than
		// recursing into this one with a bool.
		Incident inc = CreateIncident(data, relevantCompetition, 0);
		if (save && inc != null)
		{
			inc.SaveIncident();
		}

		return inc;
	}

	/// <summary>
	/// Maps the incident type to its subclass. In each initializer, IncidentData is assigned before
	/// RelevantCompetitionId because that setter writes into IncidentData. Types not listed yield a
	/// plain Incident, and TaskResult throws instead.
	/// </summary>
	private static Incident CreateIncident(IncidentData data, int relevantCompetition, int unused)
	{
		switch (data.incidentType)
		{
			case IncidentData.EIncidentType.GenericTextInfo:
			case IncidentData.EIncidentType.PreseasonEndInfo:
			case IncidentData.EIncidentType.SeasonSummary:
				return new GenericTextInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.ChangeTeamName:
				return new ChangeTeamNameIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.ChangeTeamColor:
				return new ChangeColorIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.MatchResultBonus:
				return new MatchResultBonusIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.GoalBonus:
				return new GoalBonusIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.PlayerShopBan:
				return new PlayerShopBanIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.SquadChangeBan:
				return new SquadBanIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.AIControl:
				return new AIControlIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.RewardPlayer:
				return new RewardPlayerIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LosePlayer:
				return new LosePlayerIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.SellPlayers:
				return new SellPlayersIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LowMoneyInfo:
				return new LowMoneyInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LowEnergyPreMatch:
				return new LowEnergyPreMatchInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LowEnergyPostMatch:
				return new LowEnergyPostMatchInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.NeverBoughtPlayersInfo:
				return new NeverBoughtPlayersInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.NeverBoughtCoach:
				return new NeverBoughtCoachIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.SlowEnergyRegain:
				return new SlowEnergyRegainInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.Injury:
				return new InjuryIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.CashEvent:
				return new CashEventIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.ManagerExpEvent:
				return new ManagerExpEventIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.EnergyEvent:
				return new EnergyEventIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.PlayerSkillEvent:
				return new PlayerSkillEventIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.ShopInformation:
				return new ShopInformationIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.PlayerBan:
				return new PlayerBanIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LeagueStartInfo:
				return new LeagueStartInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LeaguePromotionInfo:
				return new LeaguePromotionInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LeagueRelegationInfo:
				return new LeagueRelegationInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			
			case IncidentData.EIncidentType.LeagueEndInfo:
				LeagueEndInfoIncident leagueEndInfoIncident = new LeagueEndInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
				// Prepare runs on this type before the incident is handed out.
				leagueEndInfoIncident.Prepare();
				return leagueEndInfoIncident;
			
			case IncidentData.EIncidentType.SwitchTeam:
				return new SwitchTeamInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.CupStartInfo:
				return new CupStartInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.CupWonInfo:
				return new CupWonInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.CupKnockedOutInfo:
				return new CupKnockedOutInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.CupEndInfo:
				return new CupEndInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.PreseasonInfo:
				return new PreseasonInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LosingStreakInfo:
				return new LosingStreakInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.LevelUpInfo:
				return new LevelUpInfoIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
			case IncidentData.EIncidentType.WeekSummary:
				return new WeekSummaryIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
            case IncidentData.EIncidentType.TaskResult:
                throw new UnityException("Can not be created through this system!");
            case IncidentData.EIncidentType.TriggerIncident:
                return new TriggerIncident { IncidentData = data, RelevantCompetitionId = relevantCompetition };
		}

		return new Incident() { IncidentData = data, RelevantCompetitionId = relevantCompetition };
	}

	#endregion

	/// <summary>
	/// Fires the event for incidents without a yes/no prompt, or for a Yes answer. The response is
	/// recorded and saved in every case.
	/// </summary>
	public virtual void GotResponse(IncidentData.EIncidentResponse response)
	{
	    if (!IncidentData.yesNoPrompt || response == IncidentData.EIncidentResponse.Yes)
	    {
	        TriggerEvent(response);
	    }
	    IncidentData.SetResponse(response);
		SaveIncident();
	}

	public virtual void SubResponse(int identifier, bool response)
	{
	}

    public virtual Dictionary<int, string> GetSubResponseData(out string trueText, out string falseText)
    {
        trueText = falseText = string.Empty;

        return null;
    }


	protected virtual void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		// Only incidents with a positive duration are registered as active.
		if (IncidentDuration > 0)
		{
			CareerManager.AddActiveIncident(this);
		}

		// chainIncidentChance is a percentage: 25 becomes 0.25, so about one roll in four chains.
		float incidentChance = IncidentData.chainIncidentChance * 0.01f;

		// A chainIncidentType of -1 or lower disables chaining. The chained incident is created
		// with this incident's competition and its match delay.
		if (IncidentData.chainIncidentType > -1 && UnityEngine.Random.Range(0f, 1f) <= incidentChance)
		{
            TriggerIncident.Create((IncidentData.EIncidentType)IncidentData.chainIncidentType, RelevantCompetitionId, IncidentData.chainIncidentMatchDelay);
		}

		if (OnIncidentTriggered != null)
		{
			OnIncidentTriggered(IncidentData.incidentType);
		}
	}

	/// <summary>
	/// When decrementDuration is set, the base version lowers the remaining duration by one and
	/// stores it.
	/// </summary>
	public virtual void UpdateActiveIncident(Fixtures lastPlayedPlayerRound, bool decrementDuration)
	{
		if (decrementDuration)
		{
			IncidentData.incidentDuration--;
			DatabaseManager.Instance.UpdateObject(IncidentData);
		}
	}

	public virtual bool Setup()
	{
		return true;
	}

	/// <summary>
	/// Uses the translated text when a translation key is set, otherwise the raw description;
	/// returns empty when both are empty.
	/// </summary>
	public virtual string GetParsedDescriptionString()
	{
		if (string.IsNullOrEmpty(IncidentData.description) && string.IsNullOrEmpty(IncidentData.descTranslationKey))
		{
			return string.Empty;
		}

		string[] args = GetStringArgs();
		
		var description = string.IsNullOrEmpty(IncidentData.descTranslationKey) ? IncidentData.description : DatabaseTranslation.GetIncidentTranslation(IncidentData.descTranslationKey);
		
		try
		{
			// Turns the stored escape sequence into a real line break.
			description = description.Replace("\\\\n", "\n");
			// The arguments fill placeholders such as {0}; without arguments the text is returned
			// unformatted.
			if (args.Length > 0)
				return string.Format(description, args);
			else
				return description;
		}
		catch // Failsafe
		{
			// Any failure, such as a format mismatch, falls back to the untranslated description,
			// which may be empty when only a translation key was set.
			return IncidentData.description;
		}

	}

	/// <summary>
	/// The base argument list is just the relevant competition's name, or an error placeholder when
	/// the competition is not found.
	/// </summary>
	protected virtual string[] GetStringArgs()
	{
		CompetitionData competition = CareerDataManager.GetCompetition(RelevantCompetitionId);

		return new string[] { competition != null ? competition.name : "Unkown (error)" };
	}

	public virtual string GetInfoRowString()
    {
        return string.Empty;
    }

    public virtual string GetIconSpriteName()
    {
        return null;
    }

	/// <summary>
	/// InsertOrReplace writes the data row whether or not it was stored before.
	/// </summary>
	public void SaveIncident()
	{
		DatabaseManager.Instance.InsertOrReplace(IncidentData);
	}
}
