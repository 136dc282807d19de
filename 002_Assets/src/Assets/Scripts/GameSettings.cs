/*
 * Holds named sets of gameplay tuning values, loads them from the local database or a remote
 * server, and exposes the active set through the static Current property. Each Settings row
 * arrives as flat values plus several comma-separated strings, and LoadDone turns those strings
 * into sorted lists, a dictionary and a squared distance that the lookup helpers depend on. Loaded
 * sets are cached by name in m_settings. The callback passed to LoadSettings is kept in m_onDone
 * so the local and remote paths can report back when they finish. Until a load completes, Current
 * is the empty placeholder made in Awake, whose IsValid is false.
 */
using UnityEngine;
using Velverix.Utilities;
using System.Collections.Generic;
using DataFiller = Velverix.Utilities.DataFiller;
using Velverix.Utilities.MiniJSON;
using System;

public class GameSettings : MonoBehaviour
{
	public class CameraZoom
	{
		public float zoom;
		public string key = string.Empty;

		/// <summary>
		/// Parses one "key=zoom" entry of cameraZoomData. A row without '=' throws
		/// IndexOutOfRangeException, which LoadDone catches and logs before skipping the entry.
		/// </summary>
		public CameraZoom(string dataRow)
		{
			string[] data = dataRow.Split('=');
			key = data[0];
			zoom = (float)Convert.ToDouble(data[1]);
		}
	}

	public class EnergyChange
	{
		public float    percentage;
		public int      change;

		public EnergyChange() { }

		/// <summary>
		/// Parses "percent=change" or "percent=min-max". The integer percent is divided by 100, so
		/// "40=..." gives 0.4. A range is rolled once here with the int overload of Random.Range,
		/// whose upper bound is exclusive: "40=2-5" yields 2, 3 or 4, and that value stays fixed
		/// for the life of this object.
		/// </summary>
		public EnergyChange(string dataRow)
		{
			string[] data = dataRow.Split('=');
			string[] changeData = data[1].Split('-');
			percentage = Convert.ToInt32(data[0]) / 100.0f;
			change = changeData.Length > 1 ? UnityEngine.Random.Range(Convert.ToInt32(changeData[0]), Convert.ToInt32(changeData[1])) 
									       : Convert.ToInt32(changeData[0]);
		}
	}

	public class EnergyIncident
	{
		public float    percentage;
		public int      numRolls;
		public int      riskMin;
		public int      riskMax;
		public int      lengthMin;
		public int      lengthMax;

		public EnergyIncident() { }

		/// <summary>
		/// Parses "percent=[risk][rolls][length]", where each bracket holds one number or
		/// "min-max". For example "30=[5-10][1-3][2]" gives percentage 0.3, riskMin 5, riskMax 10,
		/// numRolls 1 or 2, and lengthMin = lengthMax = 2.
		/// </summary>
		public EnergyIncident(string dataRow)
		{
			string[] data = dataRow.Split('=');
			string[] incidentData = data[1].Split(']');
			percentage = Convert.ToInt32(data[0]) / 100.0f;
			for (int i = 0; i < incidentData.Length; ++i)
			{
				// Splitting on ']' leaves an empty segment after the last bracket, at index 3 in
				// the example above. No branch reads that index, so it is ignored.
				string[] incSubData = incidentData[i].Replace("[", string.Empty).Split('-');
				if (i == 0)
				{
					// A single risk value is treated as the maximum, with the minimum fixed at 0.
					if (incSubData.Length > 1) 
					{
						riskMin = Convert.ToInt32(incSubData[0]);
						riskMax = Convert.ToInt32(incSubData[1]);
					}
					else
					{
						riskMin = 0;
						riskMax = Convert.ToInt32(incSubData[0]);
					}
				}
				else if (i == 1)
				{
					// A roll range is resolved once at parse time, and its upper bound is
					// exclusive.
					numRolls = incSubData.Length > 1 ? UnityEngine.Random.Range(Convert.ToInt32(incSubData[0]), Convert.ToInt32(incSubData[1])) 
									                 : Convert.ToInt32(incSubData[0]);
				}
				else if (i == 2)
				{
					if (incSubData.Length > 1)
					{
						lengthMin = Convert.ToInt32(incSubData[0]);
						lengthMax = Convert.ToInt32(incSubData[1]);
					}
					else
					{
						// A single length value pins both bounds to the same number.
						lengthMin = lengthMax = Convert.ToInt32(incSubData[0]);
					}
				}
			}
		}
	}

	public class SupportRunLevelMapping
	{
		public int      level = 0;
		public int      numRuns  = 0;

		public SupportRunLevelMapping() { }

		/// <summary>
		/// Expects "level=numRuns" with two integers. A malformed row throws, and LoadDone logs it
		/// and skips it.
		/// </summary>
		public SupportRunLevelMapping(string dataRow)
		{
			string[] data = dataRow.Split('=');
			level = Convert.ToInt32(data[0]);
			numRuns = Convert.ToInt32(data[1]);
		}
	}

	public class Settings
	{
		/// <summary>
		/// The placeholder created in Awake leaves cameraZoom null, so it reports false. The value
		/// becomes true once LoadDone has built the zoom list.
		/// </summary>
		[DataFiller.Ignore]
		public bool IsValid
		{
			get { return cameraZoom != null; }
		}
		public int id
		{
			get;
			set;
		}

		public string name
		{
			get;
			set;
		}

		public int playerStats
		{
			get;
			set;
		}
		public int aiStats
		{
			get;
			set;
		}
		public float gameTimeScale
		{
			get;
			set;
		}
		
		/* Start Shots, Passes & Air Physics */
		public float playerFriction
		{
			get;
			set;
		}
		public float maxShootForce
		{
			get;
			set;
		}
		public float minShootRange
		{
			get;
			set;
		}
		public float maxShootRange
		{
			get;
			set;
		}
		public float minCurveAngleLimit
		{
			get;
			set;
		}
		public float maxShotCurveAngleLimit
		{
			get;
			set;
		}
		public float spinBoost
		{
			get;
			set;
		}
		public float maxPassForce
		{
			get;
			set;
		}
		public float extraPassForceFactor
		{
			get;
			set;
		}
		public float maxThrowinDistance
		{
			get;
			set;
		}
		public float maxHeadingDistance
		{
			get;
			set;
		}
		public float midLongPassDistance
		{
			get;
			set;
		}

		/// <summary>
		/// Set by LoadDone to midLongPassDistance squared; for example, 20 becomes 400.
		/// </summary>
		[DataFiller.Ignore]
		public float midLongPassDistanceSqr
		{
			get;
			set;
		}
		public float longPassDistance
		{
			get;
			set;
		}
		public float longPassHeight
		{
			get;
			set;
		}
		/* End Shots, Passes & Air Physics */
		
		/* Start Movement */
		public float minMoveSpeed
		{
			get;
			set;
		}
		public float maxMoveSpeed
		{
			get;
			set;
		}
		public float gkMoveSpeedScale
		{
			get;
			set;
		}
		public float dribblingSlowdown
		{
			get;
			set;
		}
		public float minNudgeForce
		{
			get;
			set;
		}
		public float maxNudgeForce
		{
			get;
			set;
		}
		public float minSlideForce
		{
			get;
			set;
		}
		public float maxSlideForce
		{
			get;
			set;
		}
		public int minSwipeSpeed
		{
			get;
			set;
		}
		public int maxSwipeSpeed
		{
			get;
			set;
		}
		public float minNeutralSelectPlayerRange
		{
			get;
			set;
		}
		/* End Movement */

		/* Start RNG */
		public float shootForceNoise
		{
			get;
			set;
		}
		public float shootAngleNoise
		{
			get;
			set;
		}
		public float shootPenaltyForceNoise
		{
			get;
			set;
		}
		public float shootPenaltyAngleNoise
		{
			get;
			set;
		}
		public float aiShootNoiseFactor
		{
			get;
			set;
		}
		public float passForceNoise
		{
			get;
			set;
		}
		public float passAngleNoise
		{
			get;
			set;
		}
		public float passLongLengthMin
		{
			get;
			set;
		}
		public float passLongLengthMax
		{
			get;
			set;
		}
		public float passLongNoiseFactorMin
		{
			get;
			set;
		}
		public float passLongNoiseFactorMax
		{
			get;
			set;
		}
		public float aiPassNoiseFactor
		{
			get;
			set;
		}
		public float gkTendGoalPatrolWidthMax
		{
			get;
			set;
		}
		public float gkTendGoalPatrolDepthMin
		{
			get;
			set;
		}
		public float gkTendGoalPatrolDepthMax
		{
			get;
			set;
		}
		/* End RNG */

		/* Start Goal Kicks */
		public float goalKickMinRange
		{
			get;
			set;
		}
		public float goalKickMaxRange
		{
			get;
			set;
		}
		public float goalKickHeightScale
		{
			get;
			set;
		}
		/* End Goal Kicks */
		
		/* Start Bounces */
		public float bounceThresholdPlayerMin
		{
			get;
			set;
		}
		public float bounceThresholdPlayerMax
		{
			get;
			set;
		}
		public float bounceThresholdGKMin
		{
			get;
			set;
		}
		public float bounceThresholdGKMax
		{
			get;
			set;
		}
		public float bounceDampeningPlayer
		{
			get;
			set;
		}
		public float bounceDampeningGK
		{
			get;
			set;
		}
		public int bounceGKAngleMin
		{
			get;
			set;
		}
		public int bounceGKAngleMax
		{
			get;
			set;
		}
		public float bounceGKBounceUpChance
		{
			get;
			set;
		}
		/* End Bounces */

		public float shadowDistScale
		{
			get;
			set;
		}
		public float longTapTime
		{
			get;
			set;
		}
		
		/* Start AI */
		public float aiAdvancedPassMinDistance
		{
			get;
			set;
		}
		public float aiAdvancedPassMaxDistance
		{
			get;
			set;
		}
		public float aiPassToPointChance
		{
			get;
			set;
		}
		public float aiOneTwoPassChance
		{
			get;
			set;
		}
		public float aiZoneRadius
		{
			get;
			set;
		}
		public float aiPlayerZoneRadius
		{
			get;
			set;
		}
		public int aiZoneMaxDefenders
		{
			get;
			set;
		}
		public int aiPlayerZoneMaxDefenders
		{
			get;
			set;
		}
		public int aiDefensePassCandidates
		{
			get;
			set;
		}
		public int aiMidfieldPassCandidates
		{
			get;
			set;
		}
		public int aiOffensePassCandidates
		{
			get;
			set;
		}
		public float aiBestCandidateChance
		{
			get;
			set;
		}
		public float aiNoThreatPassFactor
		{
			get;
			set;
		}
		public float aiBigPassMinLength
		{
			get;
			set;
		}
		public float aiBigPassIgnoreChance
		{
			get;
			set;
		}
		/// <summary>
		/// Holds comma-separated integers, one per round, which LoadDone parses into
		/// seasonSkillModifierList in the same order.
		/// </summary>
		public string seasonSkillModifier
		{
			get;
			set;
		}

		[DataFiller.Ignore]
		public List<int> seasonSkillModifierList
		{
			get;
			set;
		}
		public float slideTackleInjuryRisk
		{
			get;
			set;
		}
		public float aiSlideTackleChanceOverride
		{
			get;
			set;
		}
		/* End AI */

		/* Start Simulator */
		public int simulatorBaseRollValue
		{
			get;
			set;
		}
		public int simulatorGoalChanceMin
		{
			get;
			set;
		}
		public int simulatorGoalChanceMax
		{
			get;
			set;
		}
		public int simulatorInstantWinDiff
		{
			get;
			set;
		}
		public float simulatorInstantWinPercentage
		{
			get;
			set;
		}
		public int simulatorOffenseGoalBonus
		{
			get;
			set;
		}
		public int simulatorDrawRollSkillDiffMax
		{
			get;
			set;
		}
		public float simulatorDrawRollPercentage
		{
			get;
			set;
		}
		/* End Simulator */

		/* Start Zoom */
		[DataFiller.Ignore]
		public List<CameraZoom> cameraZoom
		{
			get;
			set;
		}
		/// <summary>
		/// Mirrors the "camera_zoom_index" PlayerPrefs value. GetCameraZoom reloads it on every
		/// call, and SetSelectedCameraZoom writes both the field and the pref.
		/// </summary>
		[DataFiller.Ignore]
		public int cameraSelectedZoomIndex
		{
			get;
			set;
		}
		/// <summary>
		/// Holds comma-separated "key=zoom" entries. LoadDone keeps them in data order without
		/// sorting, so a saved zoom index refers to this order.
		/// </summary>
		public string cameraZoomData
		{
			get;
			set;
		}
		public float cameraBallFocusZoomScale
		{
			get;
			set;
		}
		public float cameraShotOnGoalZoomScale
		{
			get;
			set;
		}
		public float cameraGoalCelebrationZoomScale
		{
			get;
			set;
		}
		public float cameraPhoneZoomScale
		{
			get;
			set;
		}
		public float cameraZoomSpeed
		{
			get;
			set;
		}
		public float cameraSmoothSpeed
		{
			get;
			set;
		}
		public float cameraMaxDistanceToAction
		{
			get;
			set;
		}
		/* End Zoom */
		
		/* Start Energy */
		public string energyPercentData
		{
			get;
			set;
		}
		/// <summary>
		/// Holds comma-separated EnergyIncident rows in the "percent=[..][..][..]" format.
		/// </summary>
		public string energyIncidentData
		{
			get;
			set;
		}
		public float energyGameLossScaleLevelMin
		{
			get;
			set;
		}
		public float energyGameLossScaleLevelMax
		{
			get;
			set;
		}
		/// <summary>
		/// Built by LoadDone from the comma-separated EnergyChange rows in energyPercentData, then
		/// sorted ascending by percentage. GetEnergyBasedChange and GetFirstEnergyChangePercentage
		/// rely on that order.
		/// </summary>
		[DataFiller.Ignore]
		public List<EnergyChange> energyChanges
		{
			get;
			set;
		}
		/// <summary>
		/// Built from energyIncidentData and sorted ascending by percentage, so
		/// GetEnergyBasedIncident returns the lowest threshold that covers the given value.
		/// </summary>
		[DataFiller.Ignore]
		public List<EnergyIncident> energyIncidents
		{
			get;
			set;
		}
		/* End Energy */

		/* Start Goalie Dives */
		public float diveOntoBallMinRange
		{
			get;
			set;
		}
		public float diveOntoBallMaxRange
		{
			get;
			set;
		}
		public float diveOntoBallMinSpeedFactor
		{
			get;
			set;
		}
		public float diveOntoBallMaxSpeedFactor
		{
			get;
			set;
		}
		public float diveMinRange
		{
			get;
			set;
		}
		public float diveMaxRange
		{
			get;
			set;
		}
		public float diveMinSpeedFactor
		{
			get;
			set;
		}
		public float diveMaxSpeedFactor
		{
			get;
			set;
		}
		public float diveRadiusMin
		{
			get;
			set;
		}
		public float diveRadiusMax
		{
			get;
			set;
		}
		public float diveHeightNoiseMin
		{
			get;
			set;
		}
		public float diveHeightNoiseMax
		{
			get;
			set;
		}
		public float diveStayTimeMin
		{
			get;
			set;
		}
		public float diveStayTimeMax
		{
			get;
			set;
		}
		/* End Goalie Dives */

		/* Start Misc */
		public bool displayFormationCircles
		{
			get;
			set;
		}
		/* End Misc */
		
		/* Start Incident */
		public int incidentCooldown
		{
			get;
			set;
		}
		public int maxIncidents
		{
			get;
			set;
		}
		public int incidentChance
		{
			get;
			set;
		}
		public int lowMoney
		{
			get;
			set;
		}
		public int lowEnergyPercentage
		{
			get;
			set;
		}
		public int noPlayersBoughtTime
		{
			get;
			set;
		}
		public int noCoachBoughtTime
		{
			get;
			set;
		}
		public int badLosingStreak
		{
			get;
			set;
		}
		/* End Incident */

		/* Start Support Run */
		[DataFiller.Ignore]
		public List<SupportRunLevelMapping> supportRunLevelMappings
		{
			get;
			set;
		}
		/// <summary>
		/// Holds comma-separated "level=numRuns" pairs. LoadDone turns them into
		/// supportRunLevelMappings sorted by level.
		/// </summary>
		public string supportRunLevelRuns
		{
			get;
			set;
		}
		public float supportRunInitialDelay
		{
			get;
			set;
		}
		public float supportRunSkillRollMin
		{
			get;
			set;
		}
		public float supportRunSlotCooldown
		{
			get;
			set;
		}
		public float supportRunMinDistanceToRunners
		{
			get;
			set;
		}
		public float supportRunSlotUpdateInterval
		{
			get;
			set;
		}
		public float supportRunMaxScanDistanceForward
		{
			get;
			set;
		}
		public float supportRunMaxScanDistanceBackward
		{
			get;
			set;
		}
		public float supportRunMinRunnerDistance
		{
			get;
			set;
		}
		public float supportRunMaxRunnerDistance
		{
			get;
			set;
		}
		public float supportRunMaxTargetOffset
		{
			get;
			set;
		}
		public float supportRunDirectionAngleDefault
		{
			get;
			set;
		}
		/// <summary>
		/// Holds comma-separated "Position=angle" pairs. Position must match an EFormationPosition
		/// name exactly, and when a position is repeated the later entry wins.
		/// </summary>
		public string supportRunDirectionAngles
		{
			get;
			set;
		}

		[DataFiller.Ignore]
		public Dictionary<EFormationPosition, float> supportRunAngles
		{
			get;
			set;
		}
		/* End Support Run */

		/* Staff progression */
		public int levelUpBase
		{
			get;
			set;
		}
		public int levelUpAdd
		{
			get;
			set;
		}
		public bool levelUpIsExponential
		{
			get;
			set;
		}
		public int ageingStartLoseStats
		{
			get;
			set;
		}
		public int ageingRetireMin
		{
			get;
			set;
		}
		public int ageingRetireMax
		{
			get;
			set;
		}
		public float ageingRetireRisk
		{
			get;
			set;
		}
		public int ageingRetireMaxPlayers
		{
			get;
			set;
		}
		public int ageingStartGainStats
		{
			get;
			set;
		}
		public int ageingEndGainStats
		{
			get;
			set;
		}
		public int ageingGainMinGames
		{
			get;
			set;
		}
		public int ageingGainMaxPlayers
		{
			get;
			set;
		}

		public string	twitterConsumerKey
		{
			get;
			set;
		}
		public string	twitterConsumerSecret
		{
			get;
			set;
		}
		public string	facebookPageURL
		{
			get;
			set;
		}
		public string	androidAppPageID
		{
			get;
			set;
		}
		public string	androidPublicShopKey
		{
			get;
			set;
		}
		public string	itunesAppID
		{
			get;
			set;
		}
		/// <summary>
		/// When true, the shot-noise getters return the penalty noise values for non-AI shots.
		/// </summary>
		[DataFiller.Ignore]
		public bool		usePenaltyNoise = false;
		public int		reviewPromtLaunchCount
		{
			get;
			set;
		}
		public int		reviewPromtHoursInbetween
		{
			get;
			set;
		}
		public string	reviewPromtTitle
		{
			get;
			set;
		}
		public string	reviewPromtMessage
		{
			get;
			set;
		}
		public bool		reviewPromtShowInstant
		{
			get;
			set;
		}
		public float	watchAdShopPercentage
		{
			get;
			set;
		}
		public float	watchAdNewsPercentage
		{
			get;
			set;
		}

		/// <summary>
		/// Walks the ascending list and returns the change of the first entry whose threshold is at
		/// or above the given value. With entries 0.25→-2, 0.5→-1 and 1.0→0, an input of 0.4
		/// returns -1. An input above every threshold, or a null list, returns 0.
		/// </summary>
		public int GetEnergyBasedChange(float percentage)
		{
			if (energyChanges == null)
			{
				return 0;
			}

			foreach (var energyChange in energyChanges)
			{
				if (percentage <= energyChange.percentage)
				{
					return energyChange.change;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns the highest energy percentage reached before the first entry without a change.
		/// </summary>
		/// <returns>The first energy change percentage.</returns>
		public float GetFirstEnergyChangePercentage()
		{
			if (energyChanges == null || energyChanges.Count == 0)
			{
				return 0.0f;
			}

			// With the sample entries 0.25→-2, 0.5→-1 and 1.0→0, the loop records 0.25 and then
			// 0.5, and stops at the zero change, so it returns 0.5. If the first entry already has
			// a zero change, the result is 0.
			float percentage = 0.0f;
			foreach (var energyChange in energyChanges)
			{
				if (energyChange.change == 0)
				{
					break;
				}
				if (percentage <= energyChange.percentage)
				{
					percentage = energyChange.percentage;
				}
			}
			return percentage;
		}

		/// <summary>
		/// Returns the first incident whose threshold is at or above the given value. It returns
		/// null when no list was built or when the value is above every threshold.
		/// </summary>
		public EnergyIncident GetEnergyBasedIncident(float percentage)
		{
			if (energyIncidents == null)
			{
				return null;
			}

			foreach (var incidents in energyIncidents)
			{
				if (percentage <= incidents.percentage)
				{
					return incidents;
				}
			}
			return null;
		}

		/// <summary>
		/// Requires the list built by LoadDone. Rounds past the end return 0, and a negative round
		/// throws.
		/// </summary>
		public int GetSkillModifierForRound(int roundNumber)
		{
			if (roundNumber >= seasonSkillModifierList.Count)
			{
				return 0;
			}
			return seasonSkillModifierList[roundNumber];
		}

		/// <summary>
		/// Returns numRuns of the last mapping whose level is at or below the given level. A level
		/// below the first mapping uses that first mapping's numRuns. With 1=1, 5=2 and 10=3, level
		/// 7 gives 2, level 0 gives 1 and level 12 gives 3. An empty or missing list gives 1.
		/// </summary>
		public int GetNumSupportSlots(int level)
		{
			if (supportRunLevelMappings == null)
			{
				return 1;
			}

			SupportRunLevelMapping prevMapping = null;
			foreach (var mapping in supportRunLevelMappings)
			{
				if (level < mapping.level)
				{
					if (prevMapping != null)
					{
						return prevMapping.numRuns;
					}
					return mapping.numRuns;
				}
				else
				{
					prevMapping = mapping;
				}
			}
			return prevMapping != null ? prevMapping.numRuns : 1;
		}

		/// <summary>
		/// A valid overrideIndex returns that entry without touching the saved choice. An
		/// out-of-range override logs an error and falls through to the saved selection.
		/// </summary>
		public CameraZoom GetCameraZoom(int overrideIndex = -1)
		{
			if (overrideIndex > -1)
			{
				if (overrideIndex >= cameraZoom.Count)
				{
					Debug.LogError("Invalid index!");
				}
				else
				{
					return cameraZoom[overrideIndex];
				}
			}

			// The index is read from PlayerPrefs on each call, so a change made through
			// SetSelectedCameraZoom takes effect on the next call.
			cameraSelectedZoomIndex = UnityEngine.PlayerPrefs.GetInt("camera_zoom_index", 0);
			// A stale saved index is reset to 0 and persisted; for example, a saved 3 with only
			// two entries becomes 0. An empty list still fails on the indexer below, so at least
			// one zoom entry is required.
			if (cameraSelectedZoomIndex < 0 || cameraSelectedZoomIndex >= cameraZoom.Count)
			{
				SetSelectedCameraZoom(0);
			}

			return cameraZoom[cameraSelectedZoomIndex];
		}

		/// <summary>
		/// Stores the index without a range check. GetCameraZoom resets it later if the index does
		/// not fit the list.
		/// </summary>
		public void SetSelectedCameraZoom(int index)
		{
			cameraSelectedZoomIndex   = index;
			UnityEngine.PlayerPrefs.SetInt("camera_zoom_index", index);			
		}

		/// <summary>
		/// Positions missing from the data fall back to supportRunDirectionAngleDefault. The
		/// dictionary must already have been built by LoadDone.
		/// </summary>
		public float GetSupportRunAngle(EFormationPosition pos)
		{
			if (supportRunAngles.ContainsKey(pos))
			{
				return supportRunAngles[pos];
			}
			return supportRunDirectionAngleDefault;
		}

		/// <summary>
		/// A player shot with usePenaltyNoise set returns the penalty noise unscaled. AI shots
		/// ignore usePenaltyNoise and are scaled instead; for example, 0.2 times an
		/// aiShootNoiseFactor of 0.5 gives 0.1.
		/// </summary>
		public float GetShootForceNoise(bool ai)
		{
			if (!ai && usePenaltyNoise)
			{
				return shootPenaltyForceNoise;
			}
			return shootForceNoise * (ai ? aiShootNoiseFactor : 1f);
		}

		public float GetShootAngleNoise(bool ai)
		{
			if (!ai && usePenaltyNoise)
			{
				return shootPenaltyAngleNoise;
			}
			return shootAngleNoise * (ai ? aiShootNoiseFactor : 1f);
		}
	}

	/// <summary>
	/// Shared by every GameSettings instance. It is replaced by whichever load finishes last, and
	/// by SetCurrentSettings.
	/// </summary>
	public static Settings Current
	{
		get;
		private set;
	}

	public bool						m_downloadSettings = true;
	/// <summary>
	/// Caches loaded sets keyed by their name field.
	/// </summary>
	private Dictionary<string, Settings>	m_settings = new Dictionary<string, Settings>();
	/// <summary>
	/// Stores the callback given to the last LoadSettings call. LoadFromDB and OnData invoke it
	/// when they finish.
	/// </summary>
	private Action<bool>			m_onDone;
	
	/// <summary>
	/// Supplies a non-null but unparsed Settings so that code reading Current before a load does
	/// not hit null.
	/// </summary>
	void Awake()
	{
		if (GameSettings.Current == null)
		{
			GameSettings.Current = new Settings();
		}
	}

	/// <summary>
	/// Derives the parsed members from the raw string fields. Each entry that fails to parse is
	/// logged and skipped, so one bad entry does not discard the rest. A null string field throws
	/// here instead, because Split is called on it directly.
	/// </summary>
	private void LoadDone(Settings settings)
	{
		settings.midLongPassDistanceSqr = settings.midLongPassDistance * settings.midLongPassDistance;
		
		var seasonSkillModifierData	= settings.seasonSkillModifier.Split(',');
		// string.Split always returns at least one element, so this check always passes. An empty
		// string yields one empty entry, which fails to convert and is logged, leaving the list
		// empty.
		if (seasonSkillModifierData.Length > 0)
		{
			settings.seasonSkillModifierList = new List<int>();
			foreach (var seasonSkillModifier in seasonSkillModifierData)
			{
				try
				{
					int modifier = Convert.ToInt32(seasonSkillModifier);
					settings.seasonSkillModifierList.Add(modifier);
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to parse skill modifier! Error: " + e.Message);
				}				
			}
		}

		var energyChangeData = settings.energyPercentData.Split(',');
		if (energyChangeData.Length > 0)
		{
			settings.energyChanges = new List<EnergyChange>();
			foreach (var energyChange in energyChangeData)
			{
				try
				{
					EnergyChange change = new EnergyChange(energyChange);
					settings.energyChanges.Add(change);
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to create EnergyChange data! Error: " + e.Message);
				}
			}
			// The list is sorted ascending so that the first-match loops in the energy lookups
			// pick the lowest threshold covering a value.
			settings.energyChanges.Sort((EnergyChange e1, EnergyChange e2) => { return e1.percentage.CompareTo(e2.percentage); } );
		}

		var energyIncidentData = settings.energyIncidentData.Split(',');
		if (energyIncidentData.Length > 0)
		{
			settings.energyIncidents = new List<EnergyIncident>();
			foreach (var incident in energyIncidentData)
			{
				try
				{
					EnergyIncident incidentInfo = new EnergyIncident(incident);
					settings.energyIncidents.Add(incidentInfo);
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to create EnergyIncident data! Error: " + e.Message);
				}
			}
			settings.energyIncidents.Sort((EnergyIncident e1, EnergyIncident e2) => { return e1.percentage.CompareTo(e2.percentage); } );
		}

		var supportRunLevelRuns = settings.supportRunLevelRuns.Split(',');
		if (supportRunLevelRuns.Length > 0)
		{
			settings.supportRunLevelMappings = new List<SupportRunLevelMapping>();
			foreach (var supportRunLevelRun in supportRunLevelRuns)
			{
				try
				{
					SupportRunLevelMapping levelMapping = new SupportRunLevelMapping(supportRunLevelRun);
					settings.supportRunLevelMappings.Add(levelMapping);
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to create SupportRunLevelMapping data! Error: " + e.Message);
				}
			}
			// Sorting by level is what lets GetNumSupportSlots treat the previous mapping as the
			// active one.
			settings.supportRunLevelMappings.Sort((SupportRunLevelMapping s1, SupportRunLevelMapping s2) => { return s1.level.CompareTo(s2.level); } );
		}

		var runAngles = settings.supportRunDirectionAngles.Split(',');
		if (runAngles.Length > 0)
		{
			settings.supportRunAngles = new Dictionary<EFormationPosition, float>();
			foreach (var runAngle in runAngles)
			{
				try
				{
					var split = runAngle.Split('=');
					EFormationPosition pos = (EFormationPosition)Enum.Parse(typeof(EFormationPosition), split[0]);
					// Assigning through the indexer rather than Add lets a repeated position
					// overwrite the earlier one instead of throwing.
					settings.supportRunAngles[pos] = (float)Convert.ToDouble(split[1]);
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to get support run angle from: " + runAngle + " Error: " + e.ToString());
				}				
			}
		}

		var cameraZoomData = settings.cameraZoomData.Split(',');
		if (cameraZoomData.Length > 0)
		{
			// The zoom list is deliberately left unsorted, because saved zoom indices refer to the
			// data order.
			settings.cameraZoom = new List<CameraZoom>();
			foreach (var zoom in cameraZoomData)
			{
				try
				{
					CameraZoom camZoom = new CameraZoom(zoom);						
					settings.cameraZoom.Add(camZoom);
				}
				catch (Exception e)
				{
					Debug.LogError("Failed to create CameraZoom data! Error: " + e.Message);
				}
			}
		}
	}

	/// <summary>
	/// Returns null, with a warning, for an unknown name, so callers must check the result.
	/// </summary>
	public Settings GetSettings(string name = "default")
	{
		if (!m_settings.ContainsKey(name))
		{
			Debug.LogWarning("No settings found for key: " + name);
			return null;
		}

		return m_settings[name];
	}

	/// <summary>
	/// On an unknown name this returns false and leaves Current unchanged.
	/// </summary>
	public bool SetCurrentSettings(string name)
	{
		Settings settings = GetSettings(name);
		if (settings == null)
		{
			return false;
		}

		GameSettings.Current = settings;
		return true;
	}
	
	/// <summary>
	/// When sets are already cached and no reload is forced, the callback fires synchronously with
	/// true and nothing is reloaded.
	/// </summary>
	public void LoadSettings(Action<bool> onDone, bool forceClean = false)
	{	
		m_onDone = onDone;

		if (forceClean)
		{
			// The cache must be cleared before reloading because LoadFromDB uses Dictionary.Add,
			// which throws on a name that is already present.
			m_settings.Clear();
		}
		else if (m_settings.Count > 0)
		{
			onDone(true);
			return;
		}
		
		LoadFromDB();
	}

	/// <summary>
	/// Coroutine that asks the server for settings and falls back to the local database on an error
	/// or after about five seconds of frame time. The loadedFromLocal flag keeps the fallback from
	/// running twice when both the error callback and the timeout fire.
	/// </summary>
	private System.Collections.IEnumerator LoadFromRemoteDB()
	{		
		float maxWait = 5.0f;
		bool loadedFromLocal = false;
		bool loadingSettings = true;
		// On success, the data goes through OnData, which parses it and reports the result to
		// m_onDone.
		Velverix.Utilities.AskServer.GetGameSettings((List<object> dataList) => {loadingSettings = false; OnData(dataList);}, (string error) => 
		{
			if (!loadedFromLocal)
			{		
				Debug.LogWarning("Failed to download remote game settings, loading from local DB. Error: " + error);
				LoadFromDB();
				loadingSettings = false;		
				loadedFromLocal = true;
			}
		});

		// The loop ends when either callback clears loadingSettings, or when the wait budget runs
		// out.
		while (loadingSettings)
		{
			if (maxWait <= 0)
			{
				if (!loadedFromLocal)
				{
					LoadFromDB();
					Debug.LogWarning("Failed to download remote game settings, loading from local DB. Error: Timeout");
					loadedFromLocal = true;
				}
				break;
			}

			// The budget is reduced by each frame's deltaTime, so the timeout follows game time
			// rather than wall-clock time.
			maxWait -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Loads every row from the local database, parses each one and makes "default" current. It
	/// always reports success, even when "default" is missing and Current becomes null.
	/// </summary>
	private void LoadFromDB()
	{
		List<Settings> gameSettings = DatabaseManager.Instance.GetGameSettings();
		foreach (var settings in gameSettings)
		{
			// Dictionary.Add throws on duplicate names, so this path requires an empty cache and
			// unique names in the database.
			m_settings.Add(settings.name, settings);
			LoadDone(settings);
		}

		GameSettings.Current = GetSettings("default");
		m_onDone(true);
	}

	private bool LoadSettings(string json)
	{
		// The JSON must have an array at the top level. A null result passes through the cast and
		// is rejected by the overload below.
		return LoadSettings((List<object>)Json.Deserialize(json));
	}

	/// <summary>
	/// Each list element must be a Dictionary&lt;string, object&gt; describing one set, or the cast
	/// throws.
	/// </summary>
	private bool LoadSettings(List<object> dataList)
	{
		if (dataList == null)
		{
			Debug.LogError("Can not load settings from null!");
		    return false;
		}

		for (int i=0; i < dataList.Count; i++)
		{
			Settings settings = new Settings();
			Dictionary<string, object> data = (Dictionary<string, object>)dataList[i];
				
			if (DataFiller.Fill(settings, data))
			{
				// When names repeat, the first set wins and later ones are dropped without a log.
				if (!m_settings.ContainsKey(settings.name))
				{
					m_settings.Add(settings.name, settings);
					LoadDone(settings);
				}
			}
			else
			{
				Debug.LogError("Failed to load GameSettings from json!");
			}			
		}

		GameSettings.Current = GetSettings("default");
		// Reports success only when every row was added. For example, three rows with one
		// duplicate name give a count of 2, so the method returns false.
		return m_settings.Count == dataList.Count;
	}

	/// <summary>
	/// Forwards the remote parse result to the stored callback.
	/// </summary>
	private void OnData(List<object> dataList)
	{
		m_onDone(LoadSettings(dataList));
	}
}
