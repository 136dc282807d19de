/*
 * Keeps the two match teams and the match-wide settings in one instance that survives scene loads.
 * A match goes through Setup, which picks the AI settings and fills both teams; then
 * PrepareForGame, which gives each team a formation; then StartGame, which raises
 * EventTeamsLoaded; and finally EndGame. While play runs, Update gives the offense role to the
 * team whose nearest player is closer to a loose ball. The kit methods get sprite kits and colours
 * from the SpriteKitManager and switch a team to a plain shirt when its colours clash with the
 * opponent's.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeamManager : MonoBehaviour
{
	public bool m_inactivateAITeam = true;
	public bool m_matchSkip;
	public bool m_penaltyTest;
	public bool m_overwriteStats;
	public bool m_useCurvedShots = true;
	public bool m_applyNoise = true;
	public bool m_shotNoiseForceOnly = true;
	public bool m_dribbleTowardsGoal;
	public bool m_showGoalKeeperBox;
	public bool m_ignoreBehindDribble;
	public bool m_tutorialGoalKeeper;

	public bool m_playerStatsAffectShots;

	public bool m_useStadiumOverrides;

	public PitchBuilder.EPitchType m_pitchType;
	public int m_stadiumHeight = 2;
	public float m_crowdFullness = 0.5f;
	public float m_bannerFullness = 1.0f;

	/// <summary>
	/// Team 1 is always the home team and team 2 the away team; pitch side is tracked separately
	/// through IsLeftSide.
	/// </summary>
	public Team m_team1;
	public Team m_team2;

	public SpriteKitManager m_spriteKitManager;

	private List<TeamData> m_teamInfos;

	private FormationMappings m_formationMappings;


	protected static TeamManager s_instance = null;
	/// <summary>
	/// Throws if no instance exists yet; use HasInstance to check first.
	/// </summary>
	public static TeamManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				throw new UnityEngine.UnityException("TeamManager: Missing instance!");
			}
			return s_instance;
		}
	}

	public static bool HasInstance
	{
		get
		{
			return (s_instance != null);
		}
	}


	//added so that things can be reset when quit to menu.
	public static void Destroy()
	{
		if (s_instance != null) {
			GameObject.Destroy(s_instance.gameObject);
		}
		s_instance = null;
	}


	protected virtual void Awake()
	{
		// The first instance to wake is kept; any later one destroys its own object.
		if (s_instance != null)
		{
			Debug.LogWarning("Got multiple team managers....");
			GameObject.Destroy(gameObject);
			return;
		}
		s_instance = this;

		DontDestroyOnLoad(gameObject);
	}

	public bool InactivateAITeam {
		get { return m_inactivateAITeam; }
	}
	public bool MatchSkip {
		get { return m_matchSkip; }
	}
	public bool OverwriteStats {
		get { return m_overwriteStats; }
	}
	public bool PenaltyTest {
		get { return m_penaltyTest; }
	}
	public bool UseCurvedShots {
		get { return m_useCurvedShots; }
	}
	public bool DribbleTowardsGoal {
		get { return m_dribbleTowardsGoal; }
	}
	public bool ShowGoalKeeperBox {
		get { return m_showGoalKeeperBox;}
	}
	public bool IgnoreBehindDribble {
		get { return m_ignoreBehindDribble; }
	}
	public bool TutorialGoalKeeper {
		get { return m_tutorialGoalKeeper; }
	}
	public bool PlayerStatsAffectShots {
		get { return m_playerStatsAffectShots; }
	}
	public PitchBuilder.EPitchType PitchType {
		get { return m_pitchType; }
	}
	public int StadiumHeight {
		get { return m_stadiumHeight; }
	}
	public float CrowdFullness {
		get { return m_crowdFullness; }
	}
	public float BannerFullness {
		get { return m_bannerFullness; }
	}
	public bool PlayerTeamUnderAIControl {
		get;
		set;
	}
	public List<TeamData> TeamInfos {
		get { return m_teamInfos; }
	}
	public FormationMappings FormationMappings {
		get { return m_formationMappings; }
	}

	public static event System.Action<Team, Team> EventTeamsLoaded;
	
	public Team HomeTeam
	{
		get { return this.m_team1; }
	}
	public Team AwayTeam
	{
		get{ return this.m_team2; }
	}
	public Team PlayerControlledTeam
	{
		// If team 1 is not player controlled, team 2 is returned whether or not it is.
		get { return (this.m_team1.IsPlayerControlled ? m_team1 : m_team2); }
	}
	public Team OpponentControlledTeam
	{
		get { return (this.m_team1.IsPlayerControlled ? m_team2 : m_team1); }
	}
	public CompetitionAISettings AISettings
	{
		get;
		set;
	}

	private void Start()
	{
		LoadFormations();
		LoadTeams(1);
	}
	public void LoadTeams(int leagueRank) {
		// Only the first call loads; later calls keep that list whatever rank they pass.
		if (this.m_teamInfos == null)
		{
			m_teamInfos = CareerTeamDataManager.GetTeamsByLeagueRank( 1, leagueRank );
		}
	}
	public void LoadFormations() {	
		// The mappings object stays assigned even when populating fails, so later calls do not
		// retry.
		if (this.m_formationMappings == null)
		{
			m_formationMappings = new FormationMappings();
			bool isSuccessFull = m_formationMappings.Populate();
			
			if (!isSuccessFull)
			{
				Debug.LogError("Failed to populate formation mappings!");
				return;
			}
		}
	}
	public EFormationType[] GetAvailableFormations() {
		return m_formationMappings.GetAvailableFormations();
	}

	public void Setup( TeamData homeTeam, TeamData awayTeam )
	{
		FullTeamData homeFullData = homeTeam.GetFullTeamData();
		FullTeamData awayFullData = awayTeam.GetFullTeamData();
		bool homeIsPlayerTeam = homeTeam.IsPlayerTeam;
		// Replacement data is applied to the side that is not the player's: the away team when
		// home is the player team, otherwise the home team.
		ReplacementPlayerManager.UpdateWithReplacementData( homeIsPlayerTeam ? awayTeam.id : homeTeam.id, homeIsPlayerTeam ? awayFullData.Players : homeFullData.Players );
		this.Setup( homeFullData, awayFullData );
	}
	public void Setup( FullTeamData homeTeam, FullTeamData awayTeam )
	{
		// Both teams are reset before they are set up again, so nothing from a previous match
		// remains.
		m_team1.Reset();
		m_team2.Reset();
		m_team1.Setup( homeTeam, homeTeam.IsPlayerTeam, false );
		m_team2.Setup( awayTeam, awayTeam.IsPlayerTeam, false );
		
		var aiTeam = this.OpponentControlledTeam;
		// The AI team's default formation comes from its own players, and team 1 then starts on
		// the left.
		var defaultFormation = Formation.GenerateFormationFromTeam( aiTeam );
		if( defaultFormation != null )
		{
			aiTeam.Info.defaultFormation = defaultFormation.Type;
		}
		else
		{
			Debug.LogError("Failed to set correct formation type!");			
		}
		m_team1.IsLeftSide = true;
	}

	public void Setup( MatchUp matchUp )
	{
		// The AI settings come from the side the computer plays: the away team's when the home
		// team is player controlled, otherwise the home team's.
		if( matchUp.MatchUpType == MatchUp.EMatchUpType.HomeTeamPC )
		{
			AISettings = matchUp.AwayTeam.AISettings;
		}
		else
		{
			AISettings = matchUp.HomeTeam.AISettings;
		}
		this.Setup( matchUp.HomeTeam, matchUp.AwayTeam );
	}
	public void Setup( FullTeamData homeTeam, FullTeamData awayTeam, bool forcePlayerTeam )
	{
		if( forcePlayerTeam )
		{
			// When neither team is a player team, the home team is forced to be the player team.
			// This branch does not reset the teams.
			bool error = (!homeTeam.IsPlayerTeam && !awayTeam.IsPlayerTeam);
			
			m_team1.Setup( homeTeam, ( error ? true : homeTeam.IsPlayerTeam), true);
			m_team2.Setup( awayTeam, ( error ? false : awayTeam.IsPlayerTeam), true);
			
			m_team1.IsLeftSide = true;
		}
		else
		{
			this.Setup( homeTeam, awayTeam );
		}
	}
	public void PrepareForGame( EFormationType pcFormation, bool forcePrepare = false )
	{
		// Falls back to default AI settings so both teams always have some.
		if( AISettings == null )
		{
			Debug.LogWarning( "Trying to start game without AI settings" );
			AISettings = CompetitionAISettings.GetDefaultSettings();
		}
		//handling PC manager tactics
		//	first the 'normal'
		Formation formation = 	m_team1.IsPlayerControlled ? LoadTactic( pcFormation ) :
													Formation.GenerateFormationFromTeam( m_team1 );
		m_team1.PrepareForGame( formation, forcePrepare );
		
		// need to create deep copies otherwise formation will be shared 
		// and we won't be able to see developments in the formation dots
		formation = 	m_team2.IsPlayerControlled ? LoadTactic( pcFormation ) :
													Formation.GenerateFormationFromTeam( m_team2 );
		
		m_team2.PrepareForGame( formation, forcePrepare );
	}

	public void UpdatePlayerTeamFormation(EFormationType formationType)
	{
		this.PlayerControlledTeam.PrepareForGame(LoadTactic(formationType), false);
	}
	private Formation LoadTactic( EFormationType formationType )
	{
		return this.FormationMappings.GetFormation(formationType);
	}

	/// <summary>
	/// Should run after Setup and PrepareForGame. Listeners such as the bench setup expect both
	/// teams to be started when EventTeamsLoaded fires.
	/// </summary>
	public void StartGame(Transform teamObjectsParent, bool forceAllBenched = false)
	{
		if( CareerManager.InCareer && CareerManager.PlayerData.seasonNumber == 1 )
		{

			Competition comp = CareerManager.ActiveCompetition;

			if( comp is PreseasonCompetition )
			{
				// In this special case (first competition in preseason) always adjust according to round 
				// since in this case the round will be 1 while skillModifier can be higher. Due to 
				// being the second round.
				int round = 3 + CareerManager.CurrentRoundNum;
				if( !m_team1.IsPlayerControlled )
				{
					m_team1.Info.skillModifier = GameSettings.Current.GetSkillModifierForRound( round );
				}
				else if( !m_team2.IsPlayerControlled )
				{
					
					m_team2.Info.skillModifier = GameSettings.Current.GetSkillModifierForRound( round );
				}
				else
				{
					Debug.LogError("All teams are player controlled!");
				}
			}
		}
		m_team1.StartGame(forceAllBenched);
		m_team2.StartGame(forceAllBenched);
		if( GameManager.HasInstance )
		{
			// This handler is added on every StartGame and removed in EndGame, so the two calls
			// must come in pairs.
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated += OnSequenceActivate;
		}
		if( EventTeamsLoaded != null )
		{
			EventTeamsLoaded( m_team1, m_team2 );
		}
	}

	public void EndGame()
	{
		if( GameManager.HasInstance )
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated -= OnSequenceActivate;
		}
		m_team1.EndGame();
		m_team2.EndGame();
	}

	// Update is called once per frame
	private bool m_useAutoOffenseDefense = true;
	/// <summary>
	/// No roles change while a sequence is active. After a PC corner or throw-in, automatic roles
	/// stay off until some player has the ball.
	/// </summary>
	private void Update()
	{
		if (this.m_team1 == null || this.m_team2 == null || !Ball.HasInstance || !GameManager.HasInstance || GameManager.Instance.GetSequenceOverseer.ActiveSequence != null)
		{
			return;
		}
		var ball = Ball.Instance;

		if (!m_useAutoOffenseDefense)
		{
			if (ball.PlayerInPossession != null)
			{
				m_useAutoOffenseDefense = true;
			}
			else
			{
				return;
			}

		}
		
		if (ball.IsLoose)
		{
			Vector2 b = ball.Position;
			Player team1Closest = m_team1.FindClosestPlayer(b, false, null, false,false);
			Player team2Closest = m_team2.FindClosestPlayer(b, false, null, false,false);

			if(team1Closest != null && team2Closest != null)
			{
				// Squared distances are compared, e.g. 3 and 4 give 9 < 16, so team 1 attacks. On
				// a tie team 2 attacks, and the two teams always get opposite roles.
				Vector2 pos1VecToDir = b-team1Closest.Physics.Position;
				Vector2 pos2VecToDir = b-team2Closest.Physics.Position;
				m_team1.SetIsOffense(pos1VecToDir.sqrMagnitude < pos2VecToDir.sqrMagnitude);

				//OBS: this way we are garanteed differing teams.
				m_team2.SetIsOffense(!m_team1.IsOffense);
			}
		}
	}

	public void SwitchSides()
	{
		bool isTeam1Left = m_team1.IsLeftSide;
		
		m_team1.IsLeftSide = m_team2.IsLeftSide;
		m_team2.IsLeftSide = isTeam1Left;
	}
	
	/// <summary>
	/// Returns the team whose IsLeftSide matches the requested side.
	/// </summary>
	public Team GetTeam( bool leftTeam )
	{
		if( leftTeam )
		{
			if( m_team1.IsLeftSide )
			{
				return m_team1;
			}
			else
			{
				return m_team2;
			}
		}
		
		if( !m_team1.IsLeftSide )
		{
			return m_team1;
		}
		else
		{
			return m_team2;
		}
	}

	public Team GetOpposingTeam( Team team )
	{
		return team == m_team1 ? m_team2 : m_team1;
	}
	
	public bool IsMemberOfTeam( Player player, Team team )
	{
		if( team != null )
		{
			return team.IsMemberOfTeam( player );
		}
		return false;
	}
	
	/// <summary>
	/// Any player not in team 1 gives team 2, even one in neither team.
	/// </summary>
	public Team TeamMembership( Player player )
	{
		if( m_team1.IsMemberOfTeam( player ) )
		{
			return m_team1;
		}
		return m_team2;
	}
	
	/// <summary>
	/// Both teams must have a TeamAI component. Forced updates need a ball, because desired
	/// positions come from its current cell.
	/// </summary>
	public void ActivateTeamAIs( bool forceUpdateDesiredPositions = false )
	{
		TeamAI ai1 = m_team1.GetComponent< TeamAI >();
		TeamAI ai2 = m_team2.GetComponent< TeamAI >();
		ai1.enabled = true;
		ai2.enabled = true;
		if( forceUpdateDesiredPositions )
		{
			if( Ball.HasInstance )
			{
				ai1.UpdatePlayersDesiredPosition( Ball.Instance.BallCell );
				ai2.UpdatePlayersDesiredPosition( Ball.Instance.BallCell );
			}
			else
			{
				Debug.LogError("ActivateTeamAIs :: NO BALL INSTANCE!");
			}
		}
	}
	
	public void DeactivateTeamAIs()
	{
		TeamAI ai1 = m_team1.GetComponent< TeamAI >();
		TeamAI ai2 = m_team2.GetComponent< TeamAI >();
		ai1.enabled = false;
		ai2.enabled = false;
	}

	[ConsiderRemovingMethod]
	public SpriteKit GetSpriteKitData( TeamInfo teamInfo )
	{
		if( m_spriteKitManager == null )
		{
			Debug.LogError("ERROR! No spritekitmanager is set!");
			return null;
		}
		return m_spriteKitManager.GetSpriteKit( teamInfo.SpriteKitKey );
	}
	
	public SpriteKit GetSpriteKitData( FullTeamData teamData, bool isHomeTeam )
	{
		string kitKey = isHomeTeam ? teamData.homeKit : teamData.awayKit;
		// In career mode the player's own team always wears the plain kit, whatever the match
		// side.
		if( CareerManager.InCareer && CareerManager.PlayerTeamId == teamData.id )
		{
			kitKey = "plain";
		}
		return GetSpriteKitData( kitKey );
	}

	public SpriteKit GetSpriteKitData(string spriteKitKey)
	{
		if (m_spriteKitManager == null)
		{
			Debug.LogError("ERROR! No spritekitmanager is set!");
			return null;
		}
		// Keys are lowercased before lookup.
		return m_spriteKitManager.GetSpriteKit(spriteKitKey.ToLower());
	}

	public Material GetSpriteKitMaterialSource()
	{
		if( m_spriteKitManager == null )
		{
			Debug.LogError("ERROR! No spritekitmanager is set!");
			return null;
		}
		return m_spriteKitManager.KitMaterial;
	}

	/// <summary>
	/// Fills colorDictionary with this team's kit colours. With changeIfSimilar, the opponent is
	/// read from HomeTeam or AwayTeam, so Setup must have run first.
	/// </summary>
	public void GetSpriteKitTeamColors( FullTeamData teamData, bool isHomeTeam, bool changeIfSimilar, Dictionary<ESpriteKitColorType, ColorDefinition> colorDictionary )
	{
		if( m_spriteKitManager == null )
		{
			Debug.LogError("ERROR! No spritekitmanager is set!");
			return;
		}
		
		m_spriteKitManager.GetTeamColors( teamData, isHomeTeam, colorDictionary );
		
		if( changeIfSimilar )
		{
			Dictionary<ESpriteKitColorType, ColorDefinition> otherKitColors = new Dictionary<ESpriteKitColorType, ColorDefinition>();
			m_spriteKitManager.GetTeamColors( teamData, !isHomeTeam, otherKitColors );

			FullTeamData homeTeamData = isHomeTeam ? teamData : HomeTeam.Info;
			FullTeamData awayTeamData = !isHomeTeam ? teamData : AwayTeam.Info;

			ColorDefinition colA = null;
			ColorDefinition colB = null;
			bool foundSimilarColor = false;
			// A plain kit counts its shirt colour only, any other kit counts the shirt and the
			// shirt addition, so up to four pairs are compared.
			int noOfHomeTeamKits = homeTeamData.homeKit.ToLower() == "plain" ? 1 : 2;
			int noOfAwayTeamKits = awayTeamData.awayKit.ToLower() == "plain" ? 1 : 2;
			for( int i = 0; i < noOfHomeTeamKits; ++i )
			{
				ESpriteKitColorType partA = i == 0 ? ESpriteKitColorType.Shirt : ESpriteKitColorType.Shirt2;
				for( int j = 0; j < noOfAwayTeamKits; ++j )
				{
					ESpriteKitColorType partB = j == 0 ? ESpriteKitColorType.Shirt : ESpriteKitColorType.Shirt2;
					colA = partA == ESpriteKitColorType.Shirt ? 
						ColorSettings.Current.GetShirtColor( homeTeamData.homeKitShirt ) :
						ColorSettings.Current.GetShirtAdditionsColor( homeTeamData.homeKitShirtAddition );
					
					colB = partB == ESpriteKitColorType.Shirt ? 
						ColorSettings.Current.GetShirtColor( awayTeamData.awayKitShirt ) :
						ColorSettings.Current.GetShirtAdditionsColor( awayTeamData.awayKitShirtAddition );
					
					if( m_spriteKitManager.DoesColorMatch( colA, colB ) )
					{
						foundSimilarColor = true;
						break;
					}
				}
			}
			
			if( foundSimilarColor )
			{
				// uh oh! they are wearing similar colors!
				if( m_spriteKitManager.ReplaceColor( ESpriteKitColorType.Shirt, isHomeTeam ? ColorSettings.Current.GetShirtColor( awayTeamData.awayKitShirt ) : ColorSettings.Current.GetShirtColor( homeTeamData.homeKitShirt ), ref colorDictionary ) )
				{
					string newShirtColorName = colorDictionary[ESpriteKitColorType.Shirt].name;
					if( isHomeTeam )
					{
						teamData.homeKit = "plain";
						Debug.Log("Home shirt - Color change from: " + teamData.homeKitShirt + " to " + newShirtColorName );
					}
					else
					{
						teamData.awayKit = "plain";
						Debug.Log("Home shirt - Color change from: " + teamData.awayKitShirt + " to " + newShirtColorName );
					}
					
					if( isHomeTeam )
					{
						teamData.homeKitShirt = newShirtColorName;
					}
					else
					{
						teamData.awayKitShirt = newShirtColorName;
					}
				}
				else
				{
					Debug.LogError("FAILED TO CHANGE COLOR");
				}
			}
		}
	}

	public bool IsPlayerUnderAIControl()
	{
		// True when the match flag is set or career mode has the player under AI control.
		return PlayerTeamUnderAIControl || ( CareerManager.InCareer && CareerManager.IsUnderAIControl );
	}

	private void OnSequenceActivate( ESequenceType type )
	{
		if( Ball.Instance.LastPlayerInPossession != null && Ball.Instance.LastPlayerInPossession.IsPCPlayer && (type == ESequenceType.CornerKick || type == ESequenceType.ThrowIn ))
		{
			m_useAutoOffenseDefense = false;
		}
	}
}
