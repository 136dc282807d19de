/*
 * Tracks the per-player state that changes between games: energy, cards and bans, injury recovery,
 * pending news messages and temporary stat modifications. The constructor copies identity from the
 * player data, overwrites the persisted fields from save data when given, loads modifications from
 * the database and then rebuilds StatsMods from them. After each game, UpdateStatusAndClearNews
 * advances injury, card and modification counters in that order and hands back the news gathered
 * since the last call. CreateSaveData and LoadSaveData round-trip the energy, card and injury
 * fields, while modifications are persisted separately through DatabaseManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerDynamicInfo
{
	/// <summary>
	/// Flat set of stat offsets, zeroed and rebuilt by ResetStatsModifiers from the active
	/// modifications.
	/// </summary>
	public class PlayerStatModifications
	{
		public int speedMod {get;set;}
		public int techniqueMod {get;set;}
		public int passingMod {get;set;}
		public int shootingMod {get;set;}
		public int strengthMod {get;set;}
		public int tacklingMod {get;set;}
		public int headingMod {get;set;}
		public int mentalityMod {get;set;}
	}
	
	#region STORED DATA
	public int id;
	private int teamId;
	private EPitchIndex pitchIndex = EPitchIndex.Benched;
	private EFormationPosition currentPosition;
	public PlayerStatModifications StatsMods = new PlayerStatModifications();

	// Energy
	private float energy = 100f;
	/// <summary>
	/// Floor for every energy clamp, and the value Energy reports while the player is injured.
	/// </summary>
	private int m_minEnergy = 5;
	private int m_maxEnergy = 100;
	private EEnergyStatus m_energyStatus = EEnergyStatus.HIGH;
	private float m_energyEffect = 1.0f;
	/// <summary>
	/// Snapshot taken by SetStartingEnergy so RevertToStartingEnergy can undo energy changes.
	/// </summary>
	private float m_startingEnergy = 100f;

	// Card
	private FoulCheck.ECardType m_card;
	private int m_cardRounds;
	private int m_yellowCardCount;
	/// <summary>
	/// Set once the five-yellow ban has been given, so the same yellow count does not trigger it
	/// again.
	/// </summary>
	private bool m_yellowCardToRed;

	// Injury status
	private int m_injuryLength;
	/// <summary>
	/// Float so a recovery rate can add fractional rounds; the player is injured while this is
	/// below m_injuryLength.
	/// </summary>
	private float m_injuredRounds;

	// News
	private List<TeamNews> m_playerNews = new List<TeamNews>();
	
	// Models and records
	private PlayerDynamicSaveData m_saveData;
	private PlayerData m_data;
	private PlayerRecordData m_records;
	private List<PlayerModification> m_activeModifications;
	#endregion

	#region INIT
	/// <summary>
	/// Order matters: ResetStatsModifiers iterates m_activeModifications, which
	/// LoadActiveModifications guarantees is non-null.
	/// </summary>
	public PlayerDynamicInfo(PlayerData info, PlayerDynamicSaveData saveData, bool useRecordData)
	{
		id = info.id;
		teamId = info.teamId;

		m_data = info;

		// Save data overwrites id and teamId as well as energy, card and injury state.
		if (saveData != null) {
			LoadSaveData(saveData);
		}

		if (m_records == null && useRecordData) {
			m_records = PlayerRecordData.LoadOrCreate(id, true);
		}
		
		LoadActiveModifications();
		ResetStatsModifiers();
	}
	#endregion
	
	#region GETTERS AND SETTERS
	public EPitchIndex PitchIndex
	{
		get { return pitchIndex; }
		set { pitchIndex = value; }
	}
	
	public int BenchedIndex { get; set; } // For ordering the benched
	
	public EFormationPosition CurrentPosition
	{
		get { return currentPosition; }
		set { currentPosition = value; }
	}
	
	public EEnergyStatus EnergyStatus
	{
		get { return m_energyStatus; }
	}

	public int MaxEnergy {
		get {
			return m_maxEnergy;
		}
	}

	public bool IsInjured
	{
		get { return (m_injuredRounds < m_injuryLength); }
	}

	/// <summary>
	/// Counts whole rounds left; for example, a length of 3 with 1.5 rounds served gives 3 - 1 = 2.
	/// </summary>
	public int InjuryRounds
	{
		get { return (m_injuryLength - Mathf.FloorToInt(m_injuredRounds)); }
	}

	public bool IsBanned
	{
		get { return (m_card == FoulCheck.ECardType.RedCard); }
	}

	public FoulCheck.ECardType Card
	{
		get { return m_card; }
	}

	public int CardRounds
	{
		get { return m_cardRounds; }
	}

	public int CardYellowCount
	{
		get { return m_yellowCardCount; }
	}
	/// <summary>
	/// Amount of energy player has or 5 if injured
	/// </summary>
	public float Energy
	{
		get {
			return (IsInjured ? m_minEnergy : energy);
		}
	}
	/// <summary>
	/// Amount of actual energy player has [no effect when injured]
	/// </summary>
	public float TrueEnergy
	{
		get { return energy; }
	}

	/// <summary>
	/// Returns the dynamic max energy for the player based on his current injury status
	/// </summary>
	private float DynamicMaxEnergy {
		get {
			return (IsInjured ? m_minEnergy : m_maxEnergy);
		}
	}
	
	public bool IsHappy {
		get { return CheckIfHappy(); }
	}

	public List<PlayerModification> ActiveModifications
	{
		get
		{
			if (m_activeModifications == null) {
				LoadActiveModifications();
			}
			return m_activeModifications;
		}
	}

	public PlayerRecordData Records
	{
		get { return m_records; }
	}
	#endregion
	
	#region Energy and Status Calculations
	public void IncreaseEnergy(float percentage) {
		// The percentage is of max energy, not of current energy: 50 energy plus 0.2 gives 50 + 20
		// = 70, always kept within 5 to 100.
		energy = Mathf.Clamp(energy + (m_maxEnergy * percentage), m_minEnergy, m_maxEnergy);
		this.CalculateEnergyStatus();
	}
	
	public void DecreaseEnergy (float percentage) {
		energy = Mathf.Clamp(energy - (m_maxEnergy * percentage), m_minEnergy, m_maxEnergy);
		this.CalculateEnergyStatus();
	}
	
	/// <summary>
	/// Sets the energy of the player as a percentage value (0 - 1)
	/// </summary>
	/// <param name='percentage'>
	/// 0.0f to 1.0f
	/// </param>
	public void SetEnergy(float percentage) {
		// The result is truncated to a whole number before clamping, so 0.333 gives 33 rather than
		// 33.3.
		energy = (int)((float)m_maxEnergy * percentage);
		energy = Mathf.Clamp(energy, m_minEnergy, m_maxEnergy);
		this.CalculateEnergyStatus();
	}

	/// <summary>
	/// Sets the energy of the player to a explicit value
	/// This bypasses the max value that can be set
	/// </summary>
	/// <param name='value'>
	/// 0 to 100
	/// </param>
	public void SetEnergyValue(float value) {
		// The value is clamped to the 5 to 100 range like the other setters.
		energy = Mathf.Clamp(value, m_minEnergy, m_maxEnergy);
		this.CalculateEnergyStatus();
	}

	/// <summary>
	/// Sets energy as starting value. Can reset to this starting value.
	/// </summary>
	public void SetStartingEnergy() {
		m_startingEnergy = energy;
	}

	/// <summary>
	/// Resets energy to starting energy
	/// </summary>
	public void RevertToStartingEnergy() {
		energy = m_startingEnergy;
		this.CalculateEnergyStatus();
	}
	
	public void CalculateEnergyStatus() {
		// Reads Energy rather than the stored value, so an injured player always rates LOW; a
		// value above 100 leaves the previous status unchanged.
		if (this.Energy <= 25) {
			m_energyStatus = EEnergyStatus.LOW;
		} else if (this.Energy <= 50) {
			m_energyStatus = EEnergyStatus.MID;
		} else if (this.Energy <= 100) {
			m_energyStatus = EEnergyStatus.HIGH;
		}
		
		// Cached ratio used by GetEnergyAffectedValue; for example, 40 energy gives 0.4 until the
		// next recalculation.
		m_energyEffect = Energy / m_maxEnergy;
	}
	
	public float GetEnergyPercentage() {
		return Energy / m_maxEnergy;
	}
	
	public int GetEnergyAffectedValue(int statValue, int minValue = 0) {
		// Subtracts a settings-defined penalty for the cached energy ratio, never returning less
		// than minValue.
		return Mathf.Max(minValue, statValue - GameSettings.Current.GetEnergyBasedChange(m_energyEffect));
	}
	
	public bool CheckIfHappy() {
		// A player with no assigned position counts as happy; otherwise only a position in the
		// same category as the best one does.
		if (this.CurrentPosition == EFormationPosition.NONE) {
			return true;
		}
		
		if (!FormationPositionHelper.IsPositionsInSameCategory(m_data.BestPosition, CurrentPosition)) {
			return false;
		}
		
		return true;
	}
	
	// Based on position the stats of a player affected by 50%
	public int GetStatsModification(int statsValue) {
		if (this.CurrentPosition == EFormationPosition.NONE) {
			return statsValue;
		}
		
		// Goalkeeping is all-or-nothing: a keeper outside goal, or an outfield player in goal,
		// drops to 1.
		if (this.CurrentPosition == EFormationPosition.GK ||
		    m_data.BestPosition == EFormationPosition.GK) {
			if (this.CurrentPosition != m_data.BestPosition) {
				return 1;
			}
			return statsValue;
		}
		
		if (FormationPositionHelper.IsPositionAttacking(m_data.BestPosition)) {
			if (FormationPositionHelper.IsPositionDefending(CurrentPosition, false)) {
				return 1;
			}
			
			if (FormationPositionHelper.IsPositionMidfield(CurrentPosition)) {
				// Partial fits halve the stat, rounding down, so 75 becomes 37; a full mismatch
				// between attack and defence drops to 1.
				return (Mathf.FloorToInt((float)statsValue * 0.5f));
			}
		}
		else if (FormationPositionHelper.IsPositionMidfield(m_data.BestPosition)) {
			if (!FormationPositionHelper.IsPositionMidfield(CurrentPosition)) {
				return (Mathf.FloorToInt((float)statsValue * 0.5f));
			}
		}
		else if (FormationPositionHelper.IsPositionDefending(m_data.BestPosition, false)) {
			if (FormationPositionHelper.IsPositionMidfield(CurrentPosition)) {
				return (Mathf.FloorToInt((float)statsValue * 0.5f));
			}
			
			if (FormationPositionHelper.IsPositionAttacking(CurrentPosition)) {
				return 1;
			}
		}
		return statsValue;
	}
	#endregion
	
	#region Cards, Fines and Injuries
	public void ReceivedCard(FoulCheck.ECardType cardType, int roundNum = 0, int banLength = 3, bool dueToYellow = false) {
		// Only an existing red card makes the new ban extend the old one: 2 rounds left plus a new
		// 3-round ban gives 5.
		bool cardAlreadyExists = (m_card == FoulCheck.ECardType.RedCard);

		m_card = cardType;

		if (cardAlreadyExists) {
			m_cardRounds += banLength;
		}
		else {
			m_cardRounds = banLength;
		}
		
		if (m_card == FoulCheck.ECardType.RedCard) {
			if (!dueToYellow) {
				string newsMessageFormat = LanguageManager.Instance.GetTextValue("TeamNews.PlayerSuspendedFormat");
				m_playerNews.Add (new TeamNews(string.Format(newsMessageFormat, m_data.GetFullName(true, false), banLength)));
			}
			else {
				string newsMessageFormat = LanguageManager.Instance.GetTextValue("TeamNews.PlayerSuspendedFormatDueToYellow");
				m_playerNews.Add (new TeamNews(string.Format(newsMessageFormat, m_data.GetFullName(true, false), banLength, m_yellowCardCount)));
			}
		}
		else {
			// Only non-red cards count toward the yellow total checked by CheckYellowCardCount.
			m_yellowCardCount++;
		}
	}

	public void CheckYellowCardCount(int roundNum) {
		// Reaching 5 yellows gives a 2-round ban once; the 9-yellow branch is only reached after
		// that flag is set, and it resets both the count and the flag with a 4-round ban.
		if (!m_yellowCardToRed && m_yellowCardCount >= 5) {
			m_yellowCardToRed = true;
			ReceivedCard (FoulCheck.ECardType.RedCard, roundNum, 2, false);
		}
		else if (m_yellowCardCount >= 9) {
			m_yellowCardCount = 0;
			m_yellowCardToRed = false;
			ReceivedCard (FoulCheck.ECardType.RedCard, roundNum, 4, false);
		}
	}
	
	/// <summary>
	/// Update to be done after game is finished done: card, injuries, energy and modifications
	/// </summary>
	/// <returns>Returns player news if to display</returns>
	public List<TeamNews> UpdateStatusAndClearNews(int currentRoundNumber, float injuryReductionRate = 0) {
		UpdateInjuryStatus(injuryReductionRate);
		UpdateCardStatus();
		UpdateModifications();
		
		// The caller gets a copy and the internal list is emptied, so each message is returned
		// once; null means there is no news.
		if (m_playerNews.Count > 0) {
			List<TeamNews> copyList = new List<TeamNews>(m_playerNews);
			m_playerNews.Clear();
			return copyList;
		}
		
		return null;
	}
	
	// Cards are clear after game is done
	private void UpdateCardStatus() {
		if (m_card == FoulCheck.ECardType.None) {
			return;
		}

		// remove yellow card
		if (m_card == FoulCheck.ECardType.YellowCard) {
			// A yellow card lasts for one game, regardless of m_cardRounds.
			m_card = FoulCheck.ECardType.None;
		}
		// check for red card removal
		else if (m_card == FoulCheck.ECardType.RedCard) {
			// Each game served counts down the ban; the return-from-suspension news is added when
			// it reaches zero.
			m_cardRounds--;
			if (m_cardRounds <= 0) {
				m_card = FoulCheck.ECardType.None;
				
				string newsMessageFormat = LanguageManager.Instance.GetTextValue("TeamNews.ReturnFromSuspensionFormat");
				m_playerNews.Add (
					new TeamNews(string.Format(newsMessageFormat, m_data.GetFullName(true, false)))
				);
			}
		}
	}
	
	// Update injuries
	private void UpdateInjuryStatus(float injuryReductionRate = 0) {
		if (!IsInjured) {
			return;
		}

		// With a rate of 0.5 and a length of 3, this adds 1.5 per game, so the player recovers
		// after two games.
		m_injuredRounds += 1f + injuryReductionRate;
		if (m_injuredRounds >= m_injuryLength) {
			// Recovery restores full energy directly.
			energy = m_maxEnergy;
			string newsMessageFormat = LanguageManager.Instance.GetTextValue("TeamNews.ReturnFromInjuryFormat");
			m_playerNews.Add (new TeamNews(string.Format(newsMessageFormat, m_data.GetFullName(true, false))));
		}
	}
	
	/// <summary>
	/// Use to set player as injured, such as from an injury from the match.
	/// </summary>
	public void SetInjured(int injuryLength, bool addToNews = true) {
		// Restarts recovery from zero, so a new injury replaces any remaining one; a length of 0
		// leaves the player uninjured.
		m_injuredRounds = 0f;
		m_injuryLength = injuryLength;
		
		energy = m_minEnergy;
		// Goes through SetEnergyValue so the energy status is recalculated.
		SetEnergyValue(m_minEnergy);

		if (addToNews) {
			string newsMessageFormat = LanguageManager.Instance.GetTextValue("TeamNews.WasInjuredFormat");
			m_playerNews.Add (new TeamNews(string.Format(newsMessageFormat, m_data.GetFullName(true, false), injuryLength)));
		}
	}
	#endregion
	
	#region Modifications
	public void ResetStatsModifiers() {
		// Zeroing first and then reapplying every boost makes repeated calls idempotent, with no
		// stacking.
		StatsMods.mentalityMod = StatsMods.headingMod = StatsMods.tacklingMod = StatsMods.strengthMod = StatsMods.shootingMod = StatsMods.passingMod = StatsMods.techniqueMod = StatsMods.speedMod = 0;
		
		foreach (PlayerModification mod in m_activeModifications) {
			mod.ApplyBoost(this);
		}
	}

	public void AddModification(PlayerModification srcModification)
	{
		// The copy is bound to this player's id before it is stored and persisted.
		PlayerModification newModification = PlayerModification.Copy(srcModification, id);
		m_activeModifications.Add(newModification);
		DatabaseManager.Instance.AddPlayerModification(newModification);
		ResetStatsModifiers(); // Must ensure stat mods and buffs are added.
	}

	public void AddModification(List<PlayerSkillModifierData> modifiers, int duration)
	{
		PlayerModification mod = new PlayerModification();
		// When setup reports failure, nothing is added or persisted and only an error is logged.
		if (mod.SetupFromSkillModifierData(id, modifiers, duration)) {
			m_activeModifications.Add(mod);
			DatabaseManager.Instance.AddPlayerModification(mod);
			ResetStatsModifiers(); // Must ensure stat mods and buffs are added.
		}
		else {
			Debug.LogError("Failed to add modification!");
		}
	}

	private void LoadActiveModifications()
	{
		// Each loaded modification gets Setup(); a null result from the database becomes an empty
		// list.
		m_activeModifications = DatabaseManager.Instance.LoadPlayerModifications(id);
		if (m_activeModifications != null) {
			foreach (PlayerModification mod in m_activeModifications) {
				mod.Setup();
			}
		}
		else {
			m_activeModifications = new List<PlayerModification>();
		}
	}

	private void SavePlayerModifications()
	{
		DatabaseManager.Instance.SavePlayerModifications(this.id, m_activeModifications);
	}

	// Update total rounds for each modification
	private void UpdateModifications()
	{
		List<PlayerModification> removeModifications = new List<PlayerModification>();
		foreach (PlayerModification mod in m_activeModifications) {
			// NewRound advances the modification and reports whether it is still active.
			bool isStillActive = mod.NewRound();
			if (!isStillActive) {
				removeModifications.Add(mod);
			}
		}

		// Removal happens after the loop because changing a List while it is being enumerated
		// throws.
		m_activeModifications.RemoveAll(b => removeModifications.Contains(b));
		SavePlayerModifications();
	}
	#endregion
	
	#region Save Data
	/// <summary>
	/// Stores TrueEnergy rather than the injury-clamped Energy; modifications and records are not
	/// included.
	/// </summary>
	public PlayerDynamicSaveData CreateSaveData() {
		m_saveData = new PlayerDynamicSaveData()
		{
			id = id,
			teamId = teamId,
			trueEnergy = this.TrueEnergy,
			cardType = Card,
			cardRounds = m_cardRounds,
			cardYellowCount = m_yellowCardCount,
			cardYellowToRed = m_yellowCardToRed,
			injuredRounds = m_injuredRounds,
			injuryLength = m_injuryLength
		};
		
		return m_saveData;
	}
	
	private void LoadSaveData(PlayerDynamicSaveData saveData) {
		id = saveData.id;
		teamId = saveData.teamId;
		energy = saveData.trueEnergy;
		m_card = saveData.cardType;
		m_cardRounds = saveData.cardRounds;
		m_yellowCardCount = saveData.cardYellowCount;
		m_yellowCardToRed = saveData.cardYellowToRed;
		m_injuredRounds = saveData.injuredRounds;
		m_injuryLength = saveData.injuryLength;
	}
	#endregion
	
	#region Enum
	
	/// <summary>
	/// Ordered by the CalculateEnergyStatus bands: LOW up to 25, MID up to 50, HIGH up to 100.
	/// </summary>
	public enum EEnergyStatus {
		LOW = 0, MID = 1, HIGH = 2
	}
	#endregion
}
