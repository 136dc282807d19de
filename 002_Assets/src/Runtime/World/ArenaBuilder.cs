/*
 * Builds the arena when it wakes. It chooses stadium settings from team overrides, else the
 * current competition, else a default object. It builds every stadium piece with one tier count
 * and merges their bounds into an arena rectangle that sizes the ground sprite and the pitch UI.
 * It then fills the collected sections with crowds, billboards, stretched pavement and colour.
 * Reduced graphics skip tiers and crowds and remove the billboards, and crowd placement runs
 * inside a callback that the crowd generator calls, which also sets the spectator count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArenaBuilder : MonoBehaviour {

	/// <summary>
	/// Set in the crowd callback as the number of seat sections times the spectators per crowd;
	/// stays 0 when no crowd is generated.
	/// </summary>
	public int NumSpectators { get; private set; }
	public List<StadiumBuilder> m_stadiumBuilders = new List<StadiumBuilder>();
	public Bounds m_arenaBounds;
	public StadiumCrowdGenerator m_crowdGenerator;
	public bool m_generateCrowd = true;
	public UIPitch m_uiPitch;
	public tk2dTiledSprite m_groundSprite;

	public List<string> m_smallBillboards = new List<string>();
	public List <string> m_mediumBillboards = new List<string>();

	public int m_numCrowdsPerTeam = 2;

	//Unity methods
	void Awake()
	{
		StadiumData stadiumData = null;

		if (TeamManager.HasInstance && TeamManager.Instance.m_useStadiumOverrides)
		{
			stadiumData = new StadiumData() 
			{
				bannerAmount = TeamManager.Instance.BannerFullness, 
				crowdFullnessMin = TeamManager.Instance.CrowdFullness, 
				crowdFullnessMax = TeamManager.Instance.CrowdFullness, 
				tierMin = TeamManager.Instance.StadiumHeight
			};
		}
		else
		{
			if (DatabaseManager.HasInstance)
			{
				Competition currentCompetition = CareerManager.GetCurrentCompetition();
				if (currentCompetition != null)
				{
					stadiumData = currentCompetition.StadiumData;
				}
			}

			//Something went wrong, setup a default
			if (stadiumData == null)
			{
				stadiumData = new StadiumData();
			}
		}

		Color stadiumColor = Color.white;
		Color seatColor = Color.white;
		bool useDyedStadiums = (stadiumData.visualChanges == StadiumData.EVisualChanges.StadiumColor || stadiumData.visualChanges == StadiumData.EVisualChanges.StadiumColorAndSeatColor);
		//Color the stadiums based on first teams shirt color
		if (useDyedStadiums)
		{
			// Any exception while reading the home team's colours is caught and logged, and the
			// stadium and seat colours then stay white.
			try
			{
				// The palette's base shirt colour is shifted by the home team's shirt offset, so
				// the stadium hue follows that team's shirt.
				HSBColor col = PaletteColorizer.GetColorFromType(ESpriteKitColorType.Shirt);
				Dictionary<ESpriteKitColorType, ColorDefinition> colors = new Dictionary<ESpriteKitColorType, ColorDefinition>();
				TeamManager.Instance.GetSpriteKitTeamColors(TeamManager.Instance.HomeTeam.Info, true, false, colors);
				colors[ESpriteKitColorType.Shirt].colorOffset.OffsetHSBColor(ref col);
				stadiumColor = col.ToColor();
				seatColor = Color.white;
			}
			catch
			{
				Debug.LogWarning("Failed to get correct colors for stadium!");
			}
		}

		// The bounds start as a unit box at the origin, so the merged arena bounds always contain
		// it, even when no builder is listed.
		m_arenaBounds = new Bounds(Vector3.zero, Vector3.one);

		int numberOfTiers = 0;

		List<StadiumSection> seatSections = new List<StadiumSection>();
		List<StadiumBillboardSection> billboardSections = new List<StadiumBillboardSection>();
		List<StadiumPavement> pavementSections = new List<StadiumPavement>();
		List<StadiumColoredSection> coloredSections = new List<StadiumColoredSection>();
		bool useReducedVisuals = (UIGraphicsFXSpinSelect.SelectedType == UIGraphicsFXSpinSelect.EType.Reduced);

		if(!useReducedVisuals)
		{
			// A positive size override on the home team wins; zero or less falls back to the
			// stadium data, and under reduced visuals the count stays 0.
			numberOfTiers = TeamManager.Instance.HomeTeam.Info.stadiumSizeOverride;
			if (numberOfTiers <= 0)
			{
				numberOfTiers = stadiumData.GetNumTiers();
			}
		}

		// Every builder is rebuilt with the same tier count, and its sections are gathered only
		// after Build, since they come from the tiers it just created.
		foreach(StadiumBuilder stadiumBuilder in m_stadiumBuilders)
		{
			stadiumBuilder.Build(numberOfTiers);
			m_arenaBounds.Encapsulate(stadiumBuilder.Bounds);
			//Collect seating sections
			seatSections.AddRange(stadiumBuilder.GetSeatSections());
			billboardSections.AddRange(stadiumBuilder.GetBillboardSections());
			pavementSections.AddRange(stadiumBuilder.GetPavementSections());
			coloredSections.AddRange(stadiumBuilder.GetColoredSections());
		}

		Rect arenaRect = Rect.MinMaxRect(m_arenaBounds.min.x, m_arenaBounds.min.y, m_arenaBounds.max.x, m_arenaBounds.max.y);
		//Stretch grass and let UI follow
		if (m_uiPitch != null)
		{
			m_uiPitch.SetArenaBounds(arenaRect);
		}
		
		this.m_groundSprite.gameObject.transform.position = new Vector3(m_arenaBounds.center.x, m_arenaBounds.center.y, m_groundSprite.gameObject.transform.position.z);
		// The arena rectangle is in world space; rotating it by the inverse of this object's
		// rotation gives its width and height along this object's local axes before they become
		// the tiled sprite size.
		Quaternion inverseRotation = Quaternion.Inverse(this.transform.rotation);
		Rect rotatedRect = arenaRect.Rotate(inverseRotation);
		m_groundSprite.dimensions = new Vector2(rotatedRect.width, rotatedRect.height);
		

		//Generate crowd
		if(!useReducedVisuals)
		{
			if (this.m_generateCrowd)
			{
				GenerateCrowd(seatSections, stadiumData.GetCrowdFullness(), useDyedStadiums && stadiumData.visualChanges == StadiumData.EVisualChanges.StadiumColorAndSeatColor ? seatColor : Color.white);
			}
			RandomizeBillboards(billboardSections, stadiumData.GetBannerAmount());
		}
		else
		{
			RemoveBillboards(billboardSections);
		}

		if (m_uiPitch != null)
		{
			// Pavements are stretched to the pitch's complete bounds, not to the arena rectangle.
			StretchPavements(pavementSections, m_uiPitch.CompleteBounds);
		}

		if (useDyedStadiums)
		{
			SetColor(coloredSections, stadiumColor);
		}
	}

	/// <summary>
	/// Streches all pavements to go from top to bottom of grass.
	/// </summary>
	/// <param name="pavements"></param>
	/// <param name="arenaRect"></param>
	private void StretchPavements(List<StadiumPavement> pavements, Rect arenaRect)
	{
		foreach(StadiumPavement pavement in pavements)
		{
			pavement.Stretch(arenaRect);
		}
	}

	/// <summary>
	/// Randomizes displayed banners and removed sections at random.
	/// </summary>
	/// <param name="billboardSections"></param>
	/// <param name="bannerFullness"></param>
	private void RandomizeBillboards(List<StadiumBillboardSection> billboardSections, float bannerFullness)
	{
		foreach(StadiumBillboardSection billboardSection in billboardSections)
		{
			// A float roll from 0 to 1 is compared with the fullness: a fullness of 0 disables
			// every section, and 0.3 fills about three sections in ten.
			if(UnityEngine.Random.Range(0f, 1f) < bannerFullness)
			{
				//Setup with banners
				billboardSection.SetupBillboards(
					GetRandomSmallBillboard(),
					GetRandomMediumBillboard(),
					GetRandomSmallBillboard());
			}
			else
			{
				//Disable
				billboardSection.Disable();
			}
		}
	}

	private void RemoveBillboards(List<StadiumBillboardSection> billboardSections)
	{
		foreach (StadiumBillboardSection billboardSection in billboardSections)
		{
			billboardSection.Remove();
		}
	}

	private string GetRandomMediumBillboard()
	{
		if(m_mediumBillboards.Count > 0)
		{
			return m_mediumBillboards[UnityEngine.Random.Range(0, m_mediumBillboards.Count)];
		}
		return null;
	}

	private string GetRandomSmallBillboard()
	{
		if (m_smallBillboards.Count > 0)
		{
			return m_smallBillboards[UnityEngine.Random.Range(0, m_smallBillboards.Count)];
		}
		return null;
	}

	/// <summary>
	/// Generates the crowds within the stadiums.
	/// </summary>
	/// <param name="seatSections"></param>
	/// <param name="crowdFullness"></param>
	/// <param name="seatColor"></param>
	private void GenerateCrowd(List<StadiumSection> seatSections, float crowdFullness, Color seatColor)
	{
		// The generator object is switched on and reset to the origin with identity scale and
		// rotation before generating; the callback switches it off again when it is done.
		m_crowdGenerator.gameObject.SetActive(true);
		m_crowdGenerator.transform.position = Vector3.zero;
		m_crowdGenerator.transform.localScale = Vector3.one;
		m_crowdGenerator.transform.rotation = Quaternion.identity;
		m_crowdGenerator.Generate(TeamManager.Instance.HomeTeam.Info, 
			TeamManager.Instance.AwayTeam.Info, 
			this.m_numCrowdsPerTeam,
			8,
			15,
			true,
			10,
			crowdFullness,
			true,
			seatColor,
			new int[] { 0, 2, 6, 8 },
			(Texture2D tex, int rows, int columns, int numHomeSections) =>
		{
			StadiumCrowdBuilder crowdBuilder = m_crowdGenerator.GetComponent<StadiumCrowdBuilder>();
			//Build the crowds into sections
			crowdBuilder.BuildCollection(tex, m_numCrowdsPerTeam + numHomeSections, rows, columns, numHomeSections);
			//Crowd generation is done, release it back to the GC
			m_crowdGenerator.DoneWithGeneration();

			//Calculate num spectators
			int spectatorsPerCrowd = Mathf.RoundToInt(120f * crowdFullness);

			// Recounted from zero on each callback, adding the per-crowd figure once per seat
			// section, entry sections included: a fullness of 0.5 gives 60 per section, so 10
			// sections count 600.
			this.NumSpectators = 0;
			//Assign crowds to seats
			bool indicesOrder = UnityEngine.Random.Range(1, 100) > 50;
			// A coin flip decides which end holds the away fans: Range(1, 100) yields 1 to 99, so
			// values 51 to 99 put away crowds on the West side and the rest put them on the East
			// side.
			foreach(StadiumSection seatSection in seatSections)
			{
				if(seatSection.IsEntry)
				{
					//Use center crowd on center entry
					seatSection.AddCrowdSeatSprite(crowdBuilder.GetCenterCrowd());
				}
				else
				{
					// Sections on any side other than the chosen away side get a random home
					// crowd.
					tk2dSprite crowd = (seatSection.Side == StadiumSection.ESide.West && indicesOrder) || (seatSection.Side == StadiumSection.ESide.East && !indicesOrder) ? crowdBuilder.GetRandomAwayCrowd() : crowdBuilder.GetRandomHomeCrowd();
					seatSection.AddCrowdSeatSprite(crowd);
				}
				
				this.NumSpectators += spectatorsPerCrowd;
			}
			m_crowdGenerator.gameObject.SetActive(false);
		});
	}

	private void SetColor(List<StadiumColoredSection> sections, Color color)
	{
		foreach(StadiumColoredSection section in sections)
		{
			section.SetColor(color);
		}
	}
}
