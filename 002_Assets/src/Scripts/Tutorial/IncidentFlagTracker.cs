/*
 * Tracks the conditions that incident checks test. A losing-streak count and a count of rounds
 * since a coach was bought are kept in PlayerPrefs, so they last across sessions. Player and coach
 * purchase checks are remembered by the presence of PlayerPrefs keys. The menu and AI-control
 * flags live only in memory and are reset each round. The Test methods compare current values
 * against thresholds from GameSettings.Current.
 */
using UnityEngine;

public class IncidentFlagTracker
	{
		public int LosingStreak
		{
			get;
			private set;
		}

		public int TimeSinceLastCoach
		{
			get;
			private set;
		}

		public bool HaveCheckedPlayerPurchase
		{
			get;
			private set;
		}

		public bool HaveCheckedCoachPurchase
		{
			get;
			private set;
		}

		public bool PlayerShopOpen
		{
			get;
			set;
		}

		public bool SquadMenuOpen
		{
			get;
			set;
		}

		public bool ManagerViewOpen
		{
			get;
			set;
		}

		public bool AIControlledMatches
		{
			get;
			set;
		}

		public IncidentFlagTracker()
		{
			// The menu flags start open and AI control starts off. NextRoundReset restores these
			// same values.
			SquadMenuOpen = ManagerViewOpen = PlayerShopOpen = true;
			AIControlledMatches = false;

			// Each counter falls back to 0 when nothing has been stored yet.
			LosingStreak = PlayerPrefs.GetInt("tracker_losingstreak", 0);
			TimeSinceLastCoach = PlayerPrefs.GetInt("tracker_timesincelastcoach", 0);

			// Only the key's presence counts, so any stored value reads as checked.
			HaveCheckedPlayerPurchase = PlayerPrefs.HasKey("tracker_checkedplayers");
			HaveCheckedCoachPurchase = PlayerPrefs.HasKey("tracker_checkedcoach");
		}

		public void IncreaseLosingStreak()
		{
			LosingStreak++;
			// Every change is written to PlayerPrefs straight away, so the in-memory value and the
			// stored value stay equal.
			PlayerPrefs.SetInt("tracker_losingstreak", LosingStreak);
		}

		public void ResetLosingStreak()
		{
			LosingStreak = 0;
			PlayerPrefs.SetInt("tracker_losingstreak", LosingStreak);
		}

		public void IncreaseTimeSinceLastCoach()
		{
			TimeSinceLastCoach++;
			PlayerPrefs.SetInt("tracker_timesincelastcoach", TimeSinceLastCoach);
		}

		public void ResetTimeSinceLastCoach()
		{
			TimeSinceLastCoach = 0;
			PlayerPrefs.SetInt("tracker_timesincelastcoach", TimeSinceLastCoach);
		}

		public void NextRoundReset()
		{
			SquadMenuOpen = ManagerViewOpen = PlayerShopOpen = true;
			AIControlledMatches = false;
		}

		public void MarkHaveCheckedPlayers()
		{
			HaveCheckedPlayerPurchase = true;
			PlayerPrefs.SetInt("tracker_checkedplayers", 1);
		}

		public void MarkHaveCheckedCoach()
		{
			HaveCheckedCoachPurchase = true;
			PlayerPrefs.SetInt("tracker_checkedcoach", 1);
		}

		public bool TestLowMoney(int currentMoney)
		{
			// The comparison is strictly below, so money equal to lowMoney does not count as low.
			return currentMoney < GameSettings.Current.lowMoney;
		}

		public bool TestLowEnergyPrematch(float energyPercentage)
		{
			return energyPercentage < GameSettings.Current.lowEnergyPercentage;
		}

		public bool TestLowEnergyPostMatch(float energyPercentage)
		{
			// Uses the same threshold as the pre-match test.
			return energyPercentage < GameSettings.Current.lowEnergyPercentage;
		}

		public bool TestSlowEnergyRegain()
		{
			// Returns false when no player data is loaded.
			if (CareerManager.PlayerData == null)
				return false;
			// True when no fitness coach is set and the counter has reached the threshold. With
			// noCoachBoughtTime set to 5, a count of 5 passes and a count of 4 does not.
			return CareerManager.PlayerData.FitnessCoach == null && !(TimeSinceLastCoach < GameSettings.Current.noCoachBoughtTime);
		}
	}
