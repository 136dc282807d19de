/*
 * Plays the level-up sound on setup. On a Yes response, it opens the career shop menu with
 * argument 3 after the base trigger has run. The description gets the manager level, a localized
 * nickname and either the formation unlocked at that level or a generic line.
 */
using System.Linq;
using UnityEngine;

public class LevelUpInfoIncident : Incident
{
	public LevelUpInfoIncident()
	{
	}

	public override bool Setup()
	{
		MenuSounds.Play(MenuSounds.ESound.LevelUp);
		return base.Setup();
	}

	protected override void TriggerEvent(IncidentData.EIncidentResponse response)
	{
		base.TriggerEvent(response);
		if (response == IncidentData.EIncidentResponse.Yes)
			MenuHandler.Instance.GotoCareerShopMenu(3);
	}

	protected override string[] GetStringArgs()
	{
		int level = CareerManager.PlayerData.ManagerData.level;
		// A null result means no formation unlocks at this level, and the generic line is used
		// instead.
		FormationData unlockFormation = DatabaseManager.Instance.GetLevelUnlockFormation(level);

		string formationInfo = unlockFormation != null
			? string.Format(LanguageManager.Instance.GetTextValue("LevelUp.EarnedFormationInfo"), unlockFormation.name)
			: LanguageManager.Instance.GetTextValue("LevelUp.NormalInfo");

		// The level is capped at 25 when the nickname key is built, so level 30 reads the
		// Manager.NickName.Level25 text.
		string levelNickname = LanguageManager.Instance.GetTextValue(string.Format("Manager.NickName.Level{0}", Mathf.Min(level, 25)));

		return new string[] {level.ToString(), levelNickname, formationInfo};
	}
}
