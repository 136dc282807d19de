using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class that represents one of the teams in the game.
/// </summary>
public class Team : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// The root node for the player game objects.
    /// </summary>
    public GameObject m_playerParent;
    /// <summary>
    /// Prefab for a player character.
    /// </summary>
    public GameObject m_playerPrefab;
    /// <summary>
    /// Stores the data for the team.
    /// </summary>
    private FullTeamData m_info = null;
    /// <summary>
    /// The formation for the team.
    /// </summary>
    private Formation m_formation = null;
    /// <summary>
    /// The list of players that are on the field, without the goal keeper.
    /// </summary>
    private List<Player> m_fieldPlayers = null;
    /// <summary>
    /// The list of players on the field, including the goal keeper.
    /// </summary>
    private List<Player> m_allFieldPlayers = null;
    /// <summary>
    /// The list of players that were brought into the game on the bench.
    /// </summary>
    private List<Player> m_benchedPlayers = null;
    /// <summary>
    /// The goal keeper of the team.
    /// </summary>
    private Player m_goalKeeper = null;
    /// <summary>
    /// The coach used by the player's team.
    /// </summary>
    private SkillsCoach m_skillsCoach = null;
    // Stat modifiers.
    private int m_passingModifier = 0;
    private int m_shootingModifier = 0;
    private int m_techniqueModifier = 0;
    private int m_tacklingModifier = 0;
    private int m_strengthModifier = 0;
    private int m_speedModifier = 0;
    /// <summary>
    /// True if the team is on offense, false otherwise.
    /// </summary>
    private bool m_isOffense = false;
    /// <summary>
    /// True if the team is controlled by a human player.
    /// </summary>
    private bool m_isPlayerControlled = false;
    /// <summary>
    /// The comparer to sort the player list based on distance to the point to look at.
    /// </summary>
    private ClosestPlayerComparer m_fieldPlayersComparer = new ClosestPlayerComparer();
    /// <summary>
    /// The list of players on the field that are best pocitioned to get the ball.
    /// </summary>
    private List<Player> m_bestPositionedPlayers = new List<Player>();
    /// <summary>
    /// True if the pass to point needs to be force changed to the current destination.
    /// </summary>
    private bool m_forceChangePitchIndex = false;
    /// <summary>
    /// The allowed skip magnitude to move when doing pass to point.
    /// </summary>
    private float m_passToPointSkipSqrMagnitude = 0f;
    /// <summary>
    /// The AI team marking defenders per AI player.
    /// </summary>
    private SupportRunners m_supportRunners = new SupportRunners();
    /// <summary>
    /// The maximum AI-controlled defenders that can go for an AI-controlled player at any single time.
    /// </summary>
    private int m_aiZoneMaxDefenders = 0;
    /// <summary>
    /// The AI player currently being marked by one or more opponents.
    /// </summary>
    private Player m_aiZoneTargetPlayer = null;
    /// <summary>
    /// The current defenders sent, if any, to get the target player as while the AI team is in control.
    /// </summary>
    private List<Player> m_aiZoneDefenders = new List<Player>();
    #endregion Fields

    #region Properties
    /// <summary>
    /// Gets the full team data object of this team.
    /// </summary>
    public FullTeamData Info { get { return m_info; } }
    /// <summary>
    /// Gets the team formation.
    /// </summary>
    public Formation Formation { get { return m_formation; } }
    /// <summary>
    /// Gets the team name.
    /// </summary>
    public string TeamName { get { return m_info.name; } }
    /// <summary>
    /// Gets the list of players on the field.
    /// </summary>
    public List<Player> FieldPlayers { get { return m_fieldPlayers; } }
    /// <summary>
    /// Gets the list of players on the field, including the goal keeper.
    /// </summary>
    public List<Player> AllFieldPlayers { get { return m_allFieldPlayers; } }
    /// <summary>
    /// Gets the list of players on the bench.
    /// </summary>
    public List<Player> BenchedPlayers { get { return m_benchedPlayers; } }
    /// <summary>
    /// Gets the goal keeper of the team.
    /// </summary>
    public Player GoalKeeper { get { return m_goalKeeper; } }
    /// <summary>
    /// Gets the player that is best positioned to get the ball on the field.
    /// </summary>
    public Player BestPositionedPlayer { 
        get { 
            if (m_bestPositionedPlayers == null) {
                return null;
            }
            // The list is null after Reset or EndGame until StartGame runs again. An empty list
            // returns null.
            return m_bestPositionedPlayers.FirstOrDefault();
        } 
    }
    /// <summary>
    /// Gets the list of players that are best positioned to get the ball on the field.
    /// </summary>
    public List<Player> BestPositionedPlayers { get { return m_bestPositionedPlayers; } }
    /// <summary>
    /// Gets the player that is to receive the pass.
    /// </summary>
    public Player Receiver { get; private set; }
    /// <summary>
    /// Gets the player that has initiated the one-two pass.
    /// </summary>
    public Player OneTwoPasser { get; private set; }
    /// <summary>
    /// Gets the player that has been called in to receive the one-two pass.
    /// </summary>
    public Player OneTwoReceiver { get; private set; }
    /// <summary>
    /// Gets the last length of the pass to point.
    /// </summary>
    public float? PassLengthSqr { get; private set; }
    /// <summary>
    /// Gets the original source of the pass to point.
    /// </summary>
    public Vector2? PassSource { get; private set; }
    /// <summary>
    /// Gets the current destination of the pass to point.
    /// </summary>
    public Vector2? PassDestination { get; private set; }
    /// <summary>
    /// Gets a flag for whether the pass to point is active.
    /// </summary>
    public bool PassToPointActive { get; private set; }
    /// <summary>
    /// Gets or sets the best positioned player to defend against an opponent. Can be null!
    /// </summary>
    public Player Defender { get; set; }
    /// <summary>
    /// Gets or sets the player to pressure, with the goal of slowing him down and forcing a turn around.
    /// </summary>
    public Player DefenderPressureTarget { get; set; }
    /// <summary>
    /// Gets the number of players that are defending.
    /// Will always be at least 1 for the regular defender.
    /// </summary>
    public int DefendingPlayers { get { return 1 + m_info.addDefenders; } }
    /// <summary>
    /// Gets the chance that the team's defensive players will slide tackle the ball.
    /// </summary>
    public float SlideTacklChance { get { return m_info.slideChance; } }
    /// <summary>
    /// True if the team is playing on the left side, false for the right.
    /// </summary>
    public bool IsLeftSide { get; set; }
    /// <summary>
    /// True if the team is on offense, false otherwise.
    /// </summary>
    public bool IsOffense { get { return m_isOffense; } }
    /// <summary>
    /// True if the team is on defense, false if the ball is loose or counts as offense.
    /// </summary>
    public bool IsDefense { get { return !Ball.Instance.IsLoose && !m_isOffense; } }
    /// <summary>
    /// Gets the y-position of the offside line or zero when not existing.
    /// </summary>
    public float OffsideLine { get; set; }
    /// <summary>
    /// True if the team is controlled by a player, false otherwise (AI player).
    /// </summary>
    public bool IsPlayerControlled { get { return m_isPlayerControlled; } }
    /// <summary>
    /// Gets the y-position of the goal line the opponent should not reach.
    /// </summary>
    public Vector2 GoalCenterPos { get { return GameGlobals.Pitch.GetGoalLineCenter(IsLeftSide); } }
    /// <summary>
    /// Gets the support runners object.
    /// </summary>
    public SupportRunners SupportRunners { get { return m_supportRunners; } }
    #endregion Properties
    #region EventHandlers
    /// <summary>
    /// Called when the object is awakened.
    /// </summary>
    private void Awake() {
        // These are static events, so without the matching removal in OnDestroy a destroyed team
        // would keep receiving callbacks. BallOut is subscribed only if it already exists at
        // Awake.
        KickOffSequence.OnPlayerInPosition += OnKickOffPlayerInPosition;
        Ball.EventBallPossessionChanged += OnBallPossessionChanged;
        if (GameGlobals.BallOut != null) {
            GameGlobals.BallOut.EventBallOut += OnBallOut;
        }
    }
    /// <summary>
    /// Called when the object is destroyed.
    /// </summary>
    private void OnDestroy() {
        KickOffSequence.OnPlayerInPosition -= OnKickOffPlayerInPosition;
        Ball.EventBallPossessionChanged -= OnBallPossessionChanged;
        if (GameGlobals.BallOut != null) {
            GameGlobals.BallOut.EventBallOut -= OnBallOut;
        }
    }
    #endregion EventHandlers
    #region Methods
    /// <summary>
    /// Sets up the team with its data and the level's player spawn info.
    /// Players will not actually be spawned at this point.
    /// </summary>
    /// <param name="teamData">Team data.</param>
    /// <param name="isPlayerControlled">True if the team is played by a player, false if the team is played by AI.</param>
    /// <param name="skipRecords">True if the call should skip setting up record data for player characters, false otherwise.</param>
    public void Setup(FullTeamData teamData, bool isPlayerControlled = false, bool skipRecords = false) {
        m_info = teamData;
        m_isPlayerControlled = isPlayerControlled;
        // At the moment, only player coaches assist the player teams, and it is only available in career mode.
        if (isPlayerControlled && CareerManager.InCareer) {
            SetupCoachModifiers(CareerManager.PlayerData.SkillsCoach);
            m_aiZoneMaxDefenders = GameSettings.Current.aiPlayerZoneMaxDefenders;
        }
        // Set up the enemy team's AI zone max defenders per AI-controlled player.
        else {
            // The team's AI zone max defenders is a rank of sorts. Per level items can override this.
            m_aiZoneMaxDefenders = teamData.aiZoneMaxDefenders;
            if (m_aiZoneMaxDefenders <= 0) {
                m_aiZoneMaxDefenders = GameSettings.Current.aiZoneMaxDefenders;
            }
        }
        // Stored records are loaded only for a player-controlled team when skipRecords is false.
        // Every other case gets empty dynamic info.
        AssignPlayerDynamicInfos(isPlayerControlled && !skipRecords);
    }
    /// <summary>
    /// Sets the coach modifiers.
    /// </summary>
    /// <param name="coach">The skills coach info object.</param>
    private void SetupCoachModifiers(SkillsCoach coach) {
        if (coach == null) {
            return;
        }
        m_skillsCoach = coach;
        m_passingModifier = m_skillsCoach.PassingModifier;
        m_shootingModifier = m_skillsCoach.ShootingModifier;
        m_techniqueModifier = m_skillsCoach.TechniqueModifier;
        m_tacklingModifier = m_skillsCoach.TacklingModifier;
        m_strengthModifier = m_skillsCoach.StrengthModifier;
        m_speedModifier = m_skillsCoach.SpeedModifier;
    }
    /// <summary>
    /// Assigns the dynamic infos to all the player data instances in the full team data.
    /// This method should be called before any players can get activated in the game, to
    /// ensure that dynamic properties are set up.
    /// </summary>
    public void AssignPlayerDynamicInfos(bool isPlayerTeam) {
        // StartGame reads DynamicInfo for every player, so this must run first.
        if (isPlayerTeam) {
            for (int i = 0; i < m_info.Players.Count; i++) {
                m_info.Players[i].LoadOrCreateDynamicInfo(isPlayerTeam);
            }
        }
        else {
            for (int i = 0; i < m_info.Players.Count; i++) {
                m_info.Players[i].CreateEmptyDynamicInfo();
            }
        }
    }
    /// <summary>
    /// Resets the team (clears players), so that no players are in the game anymore.
    /// </summary>
    public void Reset() {
        // Destroying m_allFieldPlayers also covers the goal keeper and every entry of
        // m_fieldPlayers. That list is only cleared because it holds the same players.
        if (m_allFieldPlayers != null) {
            foreach (Player player in m_allFieldPlayers) {
                Destroy(player.gameObject);
            }
            m_allFieldPlayers.Clear();
        }
        if (m_benchedPlayers != null) {
            foreach (Player player in m_benchedPlayers) {
                Destroy(player.gameObject);
            }
            m_benchedPlayers.Clear();
        }
        if (m_fieldPlayers != null) {
            m_fieldPlayers.Clear();
        }
        m_info = null;
        m_formation = null;
        m_fieldPlayers = null;
        m_allFieldPlayers = null;
        m_benchedPlayers = null;
        m_goalKeeper = null;
        m_bestPositionedPlayers = null;
        Receiver = null;
        Defender = null;
        m_isOffense = false;
        IsLeftSide = false;
        m_forceChangePitchIndex = false;
    }
    /// <summary>
    /// Prepares the team to start the game. This sets up players for the level.
    /// </summary>
    /// <param name="formation">The formation to set for the team.</param>
    /// <param name="forceSetup">True if the team setup should be forced.</param>
    public void PrepareForGame(Formation formation, bool forceSetup = false) {
        m_formation = formation;
        // A forced setup makes StartGame remap every player's pitch index.
        m_forceChangePitchIndex = forceSetup;
    }
    /// <summary>
    /// Update function.
    /// </summary>
    private void Update() {
        if (Ball.HasInstance == false) {
            return;
        }
        Ball ball = Ball.Instance;
        Player playerInPossession = Ball.Instance.PlayerInPossession;
        // Do checks for DoPassToPoint override. This is to allow a player to pick up the ball while it is moving slowly along
        // its trajectory when the ball is reaching its destination.
        if (PassToPointActive == true && Receiver != null && PassDestination != null) {
            // The checks below compare squared distances, so the ball must have covered at least
            // half of the squared pass length, which is about 71% of the real length. Example: a
            // pass of 20 units gives PassLengthSqr 400, and the ball must be at least sqrt(200),
            // about 14.1 units, from PassSource before an early pick-up is considered.
            if (PassLengthSqr != null && PassSource != null && PassDestination != null) {
                // We need to apply some strict rules to make this work (and it's really not perfect), otherwise the inverse catch could become
                // too common.
                if ((ball.Position - PassSource.Value).sqrMagnitude >= PassLengthSqr.Value * 0.5f) {
                    if (Ball.Instance.WillReachTarget(PassDestination.Value) == false) {
                        //  1) Ball.Instance.IsStill3D is true (the ball is stationary), OR
                        //  2) No skip distance was set, OR
                        //  3) We are considered close enough to be eligible for the inverse pick up.
                        Vector2 offsetToDestination = ball.Position - PassDestination.Value;
                        // m_passToPointSkipSqrMagnitude is half the squared ball-to-destination
                        // distance taken when the pass was set. Example: 10 units away gives 100,
                        // so the skip value is 50 and the ball must come within about 7.07 units
                        // of the destination.
                        if (Ball.Instance.IsStill3D 
                            || m_passToPointSkipSqrMagnitude == 0f 
                            || offsetToDestination.sqrMagnitude < m_passToPointSkipSqrMagnitude) {
                            // SetReceiver is called here without a source and with isPassToPoint
                            // false. That clears PassToPointActive, PassSource and PassLengthSqr,
                            // so this re-targeting happens at most once per pass-to-point, and the
                            // skip value stays as it was.
                            Vector2 alteredPos = ball.StopPosition();
                            SetReceiver(Receiver, alteredPos);
                            Receiver.Physics.SetDesiredPosition(alteredPos, true);
                        }
                    }
                }
            }
        }
        // Update support runners, and only if we are on the offense.
        if (m_supportRunners != null &&
            playerInPossession != null &&
            playerInPossession.Team == this) {
            m_supportRunners.DoSupportFor(playerInPossession);
        }
        // Run is called every frame, even when this team does not have the ball.
        m_supportRunners.Run();
        // If the AI zone target is assigned, and it is not the player in possession anymore, then clear everything up.
        if (m_aiZoneTargetPlayer != null) {
            if (playerInPossession != m_aiZoneTargetPlayer) {
                ClearDefenders();
            }
        }
    }
    /// <summary>
    /// Called once in-game, when the first kickoff player activates.
    /// </summary>
    private void OnKickOffPlayerInPosition() {
        m_supportRunners.Setup(this);
    }
    /// <summary>
    /// Registers a defender to go for a target.
    /// </summary>
    /// <param name="defender">Defending player.</param>
    /// <param name="target">Target he's going for.</param>
    /// <returns>True if the player is allowed to go for the target, false otherwise.</returns>
    public bool RegisterDefender(Player defender, Player target) {
        // A defender that is already registered is accepted again without being added twice.
        if (m_aiZoneDefenders.Contains(defender)) {
            return true;
        }
        // When the cap is reached, only the first registered defender that is farther from the
        // target than the newcomer is dropped. At most one is dropped per call.
        if (m_aiZoneDefenders.Count >= m_aiZoneMaxDefenders) {
            Vector2 alteredTargetPos = target.Physics.Position;
            // find candidate for removal; this way, the closest are the ones that always get to go after the target.
            foreach (Player d in m_aiZoneDefenders) {
                if ((alteredTargetPos - defender.Physics.Position).sqrMagnitude < (alteredTargetPos - d.Physics.Position).sqrMagnitude) {
                    // The break right after Remove matters: continuing a foreach over a List after
                    // changing it throws InvalidOperationException.
                    m_aiZoneDefenders.Remove(d);
                    break;
                }
            }
        }
        // Only one target may be chased at a time. A different target is refused until
        // ClearDefenders runs, which Update does once the target loses the ball.
        if (m_aiZoneTargetPlayer != null) {
            if (target != m_aiZoneTargetPlayer) {
                Debug.LogWarning("Already have defenders on other target!");
                return false;
            }
        }
        m_aiZoneDefenders.Add(defender);
        m_aiZoneTargetPlayer = target;
        return true;
    }
    /// <summary>
    /// Clears the currently assigned defenders and the target player.
    /// </summary>
    private void ClearDefenders() {
        m_aiZoneTargetPlayer = null;
        m_aiZoneDefenders.Clear();
    }
    /// <summary>
    /// Starts the game by spawning all players.
    /// </summary>
    /// <param name="forceAllBenched">True if all players will start benched (not used for actual game).</param>
    public void StartGame(bool forceAllBenched = false) {
        if (m_forceChangePitchIndex == true) {
            // The forced setup remaps every player onto a 4-4-2 layout: first the player's start
            // position, then the first free pitch index, and otherwise the bench.
            FormationDataHandler handler = TeamManager.Instance.FormationMappings.CreateHandler(EFormationType.T442);
            foreach (PlayerData player in this.Info.Players) {
                int targetPitchIndex = 0;
                if (handler.FindPitchIndex(player.StartPosition, out targetPitchIndex) == true) {
                    player.DynamicInfo.CurrentPosition = player.StartPosition;
                    player.DynamicInfo.PitchIndex = (EPitchIndex)targetPitchIndex;
                }
                else if (handler.FindFirstFreePitchIndex(out targetPitchIndex) == true) {
                    player.DynamicInfo.CurrentPosition = player.StartPosition;
                    player.DynamicInfo.PitchIndex = (EPitchIndex)targetPitchIndex;
                }
                else {
                    player.DynamicInfo.CurrentPosition = EFormationPosition.Benched;
                    player.DynamicInfo.PitchIndex = EPitchIndex.Benched;
                }
            }
        }
        m_fieldPlayers = new List<Player>();
        m_bestPositionedPlayers = new List<Player>();
        m_allFieldPlayers = new List<Player>();
        m_benchedPlayers = new List<Player>();
        TeamManager teamManager = TeamManager.Instance;
        GameObject playerPrefab = m_playerPrefab;
        bool isHomeTeam = TeamManager.Instance.HomeTeam == this;
        Dictionary<ESpriteKitColorType, ColorDefinition> tempColorData = new Dictionary<ESpriteKitColorType, ColorDefinition>();
        teamManager.GetSpriteKitTeamColors(m_info, isHomeTeam, !IsPlayerControlled, tempColorData);
        SpriteKit baseSpriteKit = teamManager.GetSpriteKitData(m_info, isHomeTeam);
        int playerNr = 0;
        foreach (PlayerData data in m_info.Players) {
            GameObject playerObj = null;
            if (!forceAllBenched && data.DynamicInfo.PitchIndex == EPitchIndex.Benched) {
                // Outside forceAllBenched, at most 7 benched players are spawned, and any player
                // whose BenchedIndex is 7 or more is left out even while there is room.
                if (m_benchedPlayers.Count >= 7 ||
                    data.DynamicInfo.BenchedIndex >= 7) {
                    continue;
                }
            }
            // Injured or banned players on the bench are never spawned. If one is in the starting
            // eleven, he is still spawned and only a warning is logged.
            if (data.DynamicInfo.IsInjured || data.DynamicInfo.IsBanned) {
                // Do not spawn players which are injured or banned.
                if (data.DynamicInfo.PitchIndex == EPitchIndex.Benched) {
                    continue;
                }
                Debug.LogWarning("Should not be any injured players in the top 11!");
            }
            playerObj = NGUITools.AddChild(m_playerParent, playerPrefab);
            Player player = playerObj.GetComponent<Player>();
            player.transform.localRotation = playerPrefab.transform.localRotation;
            player.Setup(data, this);
            UIPlayer uiPlayer = player.GetComponent<UIPlayer>();
            Material playerMat = null;
            if (uiPlayer.PlayerMaterial != null) {
                playerMat = uiPlayer.PlayerMaterial;
            } else {
                playerMat = new Material(teamManager.GetSpriteKitMaterialSource());
            }
            ColorDefinition skinColor = ColorSettings.Current.GetSkinColor(data.skinColor);
            ColorDefinition bootColor = ColorSettings.Current.GetBootColor(data.bootsColor);                        
            // tempColorData is shared by every player in the loop. The team colours stay, while
            // Skin and Boots are overwritten for each player.
            if (tempColorData.ContainsKey(ESpriteKitColorType.Skin)) {
                tempColorData[ESpriteKitColorType.Skin] = skinColor;
            }
            else {
                tempColorData.Add(ESpriteKitColorType.Skin, skinColor);
            }
            if (tempColorData.ContainsKey(ESpriteKitColorType.Boots)) {
                tempColorData[ESpriteKitColorType.Boots] = bootColor;
            }
            else {
                tempColorData.Add(ESpriteKitColorType.Boots, bootColor);
            }
            Texture2D paletteTex = PaletteColorizer.CreatePalette(baseSpriteKit.Palette, tempColorData);
            playerMat.SetTexture("_MainTex", baseSpriteKit.BodyTexture);
            playerMat.SetTexture("_PaletteTex", paletteTex);
            uiPlayer.Setup(player, baseSpriteKit, playerMat);
            UIHair uiHair = uiPlayer.m_uihair;
            if (uiHair != null) {
                string hairStyle = data.hairColor.ToLower();
                // The hair value is compared in lower case, so any capitalisation of "bald" hides
                // the hair.
                if (hairStyle == "bald") {
                    uiHair.Setup(true, null);
                } else {
                    ColorDefinition hairColor = ColorSettings.Current.GetHairColor(data.hairColor);
                    SpriteKit hairKit = teamManager.GetSpriteKitData("hair_plain");
                    Material hairMat = null;
                    if (uiHair.HairMaterial != null) {
                        hairMat = uiHair.HairMaterial;
                    } else {
                        hairMat = new Material(teamManager.GetSpriteKitMaterialSource());
                    }
                    Texture2D hairPalette = PaletteColorizer.CreatePalette(hairKit.Palette, hairColor);
                    hairMat.SetTexture("_MainTex", hairKit.BodyTexture);
                    hairMat.SetTexture("_PaletteTex", hairPalette);
                    uiHair.Setup(false, hairMat);
                }
            }
            // Do special technique checks for random formation assignment.
            if (data.DynamicInfo.CurrentPosition == EFormationPosition.GK && data.BestPosition != EFormationPosition.GK) {
                // This writes into the PlayerData itself, so the technique of 1 stays in that data
                // after the match.
                data.technique = 1; // Minimum technique.
            }
            if (forceAllBenched || data.DynamicInfo.PitchIndex == EPitchIndex.Benched) {
                player.BenchPlayer();
                m_benchedPlayers.Add(player);
            } else {
                playerObj.name = player.PlayerName;
                if (data.DynamicInfo.PitchIndex == EPitchIndex.GoalKeeper) {
                    SetGoalKeeper(player);
                } else {
                    m_fieldPlayers.Add(player);
                }
                m_allFieldPlayers.Add(player);
                if (player.DynamicInfo.Records != null) {
                    player.DynamicInfo.Records.IncrementMatchesPlayed();
                }
            }
            playerNr++;
        }
        // Spawn order follows m_info.Players, so all three lists are re-sorted by PlayerNr here.
        m_allFieldPlayers.Sort((Player p1, Player p2) => { return p1.PlayerNr.CompareTo(p2.PlayerNr); });
        m_fieldPlayers.Sort((Player p1, Player p2) => { return p1.PlayerNr.CompareTo(p2.PlayerNr); });
        m_benchedPlayers.Sort((Player p1, Player p2) => { return p1.PlayerNr.CompareTo(p2.PlayerNr); });
        if (GameManager.HasInstance) {
            // EndGame removes this handler. Calling StartGame again without EndGame adds a second
            // subscription, and each sequence change then resets players twice.
            GameManager.Instance.GetSequenceOverseer.OnSequenceActivated += this.OnSequenceActivate;
        }
    }
    /// <summary>
    /// Called when the game has ended.
    /// </summary>
    public void EndGame() {
        if (GameManager.HasInstance) {
            GameManager.Instance.GetSequenceOverseer.OnSequenceActivated -= this.OnSequenceActivate;
        }
        // Records are collected from both field and bench players and saved in one call. m_info is
        // kept, so StartGame can run again.
        List<PlayerRecordData> records = new List<PlayerRecordData>();
        foreach (Player player in m_allFieldPlayers) {
            if (player.DynamicInfo.Records != null) {
                records.Add(player.DynamicInfo.Records);
            }
            Destroy(player.gameObject);
        }
        foreach (Player player in m_benchedPlayers) {
            if (player.DynamicInfo.Records != null) {
                records.Add(player.DynamicInfo.Records);
            }
            Destroy(player.gameObject);
        }
        PlayerRecordData.SaveRecords(records);
        m_allFieldPlayers = null;
        m_fieldPlayers = null;
        m_benchedPlayers = null;
        m_bestPositionedPlayers = null;
        Receiver = null;
        Defender = null;
        m_isOffense = false;
        IsLeftSide = false;
    }
    /// <summary>
    /// Sets the given player as the goal keeper..
    /// </summary>
    /// <param name="player">Player object.</param>
    public void SetGoalKeeper(Player player) {
        // The outgoing keeper is refreshed first, while m_goalKeeper still points to him. Then the
        // incoming keeper is refreshed.
        if (m_goalKeeper != null) {
            // Reset the previous goal keeper's AI settings.
            m_goalKeeper.PlayerAI.UpdateGoalKeeperStatus();

        }
        m_goalKeeper = player;
        m_goalKeeper.PlayerAI.UpdateGoalKeeperStatus();
    }
    /// <summary>
    /// Refreshes the player colours of the entire team if any changes to their colours are made after the
    /// team has been setup.
    /// </summary>
    public void RefreshColors() {
        TeamManager teamManager = TeamManager.Instance;
        bool isHomeTeam = TeamManager.Instance.HomeTeam == this;
        SpriteKit baseSpriteKit = teamManager.GetSpriteKitData(m_info, isHomeTeam);
        Dictionary<ESpriteKitColorType, ColorDefinition> tempColorData = new Dictionary<ESpriteKitColorType, ColorDefinition>();
        teamManager.GetSpriteKitTeamColors(m_info, isHomeTeam, !isHomeTeam, tempColorData);
        foreach (Player player in m_allFieldPlayers) {
            UIPlayer uiPlayer = player.GetComponent<UIPlayer>();
            Material playerMat = null;
            if (uiPlayer.PlayerMaterial != null) {
                playerMat = uiPlayer.PlayerMaterial;
            } else {
                playerMat = new Material(teamManager.GetSpriteKitMaterialSource());
            }
            ColorDefinition skinColor = ColorSettings.Current.GetSkinColor(player.Info.skinColor);
            ColorDefinition bootColor = ColorSettings.Current.GetBootColor(player.Info.bootsColor);
            if (tempColorData.ContainsKey(ESpriteKitColorType.Skin)) {
                tempColorData[ESpriteKitColorType.Skin] = skinColor;
            } else {
                tempColorData.Add(ESpriteKitColorType.Skin, skinColor);
            }
            if (tempColorData.ContainsKey(ESpriteKitColorType.Boots)) {
                tempColorData[ESpriteKitColorType.Boots] = bootColor;
            } else {
                tempColorData.Add(ESpriteKitColorType.Boots, bootColor);
            }
            Texture2D paletteTex = PaletteColorizer.CreatePalette(baseSpriteKit.Palette, tempColorData);
            playerMat.SetTexture("_MainTex", baseSpriteKit.BodyTexture);
            playerMat.SetTexture("_PaletteTex", paletteTex);
            uiPlayer.Setup(player, baseSpriteKit, playerMat);
            UIHair uiHair = uiPlayer.m_uihair;
            if (uiHair != null) {
                string hairStyle = player.Info.hairColor.ToLower();
                if (hairStyle == "bald") {
                    uiHair.Setup(true, null);
                } else {
                    ColorDefinition hairColor = ColorSettings.Current.GetHairColor(player.Info.hairColor);
                    SpriteKit hairKit = teamManager.GetSpriteKitData("hair_plain");
                    Material hairMat = null;
                    if (uiHair.HairMaterial != null) {
                        hairMat = uiHair.HairMaterial;
                    } else {
                        hairMat = new Material(teamManager.GetSpriteKitMaterialSource());
                    }
                    Texture2D hairPalette = PaletteColorizer.CreatePalette(hairKit.Palette, hairColor);
                    hairMat.SetTexture("_MainTex", hairKit.BodyTexture);
                    hairMat.SetTexture("_PaletteTex", hairPalette);
                    uiHair.Setup(false, hairMat);
                }
            }
        }
    }
    /// <summary>
    /// Checks to see if the given player is the best positioned one on the field.
    /// </summary>
    /// <param name="player">Player to check.</param>
    /// <returns>True if the player is in the best positioned player item, false otherwise.</returns>
    public bool IsBestPositionedPlayer(Player player) {
        // Returns false both before any selection and after the list has been cleared.
        if (m_bestPositionedPlayers == null || m_bestPositionedPlayers.Count == 0) {
            return false;
        }
        // The player-controlled team only counts the first player while defending.
        if (this == TeamManager.Instance.PlayerControlledTeam && !IsOffense) {
            return m_bestPositionedPlayers.FirstOrDefault() == player;
        }
        return m_bestPositionedPlayers.Contains(player);
    }
    /// <summary>
    /// Sorts the list of field players so that their closest player to the ball gets placed first, and saves the
    /// best positioned player.
    /// </summary>
    public void DetermineClosestPlayer() {
        // Skipped players get float.MaxValue, so they sort last but are not removed. If every
        // player is skipped, one of them is still picked. m_fieldPlayers must not be empty, or
        // indexing [0] throws.
        ClearBestPositionedPlayers();
        float curMagSqr = float.MaxValue;
        bool skip = false;
        foreach (Player player in m_fieldPlayers) {
            if (Ball.Instance.PlayerInPossession == player) {
                skip = true; // Skip if the player has the ball (default shot).
            }
            if (player.CanBeControlled == false || player.gameObject.activeSelf == false) {
                skip = true; // Skip if the player cannot be controlled at all.
            }
            if (player.FellOver || player.IsSliding) {
                skip = true; // Skip if the player fell over, or is sliding.
            }
            if (player == Defender) {
                skip = true; // Skip the game defender, as he is not allowed to switch.
            }
            if (IsRecentPasser(player)) {
                skip = true; // We want to choose the player that is least recently the passer, or if possible does not need to switch.
            }
            if (skip) {
                curMagSqr = float.MaxValue;
            }
            else {
                curMagSqr = (player.Physics.Position - Ball.Instance.Position).sqrMagnitude;
            }
            player.CompareDistance = curMagSqr;
            // The flag is reset at the end of each iteration because every check above only ever
            // sets it.
            skip = false;
        }
        // This sorts m_fieldPlayers in place, so FieldPlayers loses the PlayerNr order that
        // StartGame set up.
        m_fieldPlayers.Sort(m_fieldPlayersComparer);
        m_bestPositionedPlayers.Add(m_fieldPlayers[0]);
    }
    /// <summary>
    /// Returns true when the player has passed the ball recently by button press (not holding it).
    /// </summary>
    /// <param name="player">Player to check.</param>
    private bool IsRecentPasser(Player player) {
        if (!Ball.HasInstance || !PlayerController.HasInstance) return false;

        Ball ball = Ball.Instance;
        // A player counts as a recent passer only if he was both the last in possession and the
        // last to touch the ball, and the last controller action was a pass.
        if (ball.LastPlayerInPossession == player
            && ball.LastPlayerToTouch == player
            && PlayerController.Instance.LastActionTaken == InputTimer.EActionType.Pass) {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Sorts the list of field players so that their closest player to the ball gets placed first,
    /// and saves the best positioned player and a number of other players according to the
    /// team formation (plus other factors that add defending players).
    /// </summary>
    public void DetermineBestPositionedDefender() {
        ClearBestPositionedPlayers();
        // Create a vector that points from the defending player to the goal.
        Vector2 dirToGoal = (GoalCenterPos - Ball.Instance.PlayerInPossession.Physics.Position).normalized;
        // Create a position that is the player's position, shifted by a given defensive distance.
        // We do this so that players closest to the ball in the direction of the goal are preferable.
        Vector2 defendingDistance = dirToGoal * Player.DefensiveDistance;
        bool receiverSpecified = false;
        // Only if the ball is loose do we adjust the defending point towards the receiver, otherwise we shift it
        // towards the player in possession.
        if (Ball.Instance.IsLoose) {
            // If the opposing receiver cannot be read, the error is logged and the point falls
            // back to the ball carrier's position.
            try {
                Player receiver = TeamManager.Instance.GetOpposingTeam(this).Receiver;
                if (receiver != null) {
                    defendingDistance += receiver.Physics.Position;
                    receiverSpecified = true;
                }
            } catch (Exception ex) {
                Debug.LogError("Failed to get possible receiver in opponent team! Details: " + ex.ToString());
            }
        }
        if (receiverSpecified == false) {
            defendingDistance += Ball.Instance.PlayerInPossession.Physics.Position;
        }
        // Players near the ball or near the defending point get values starting at -500 and rising
        // by 0.1 in list order, for example -500, -499.9, -499.8. This places them ahead of every
        // player ranked by a real distance, which is never below 0, and keeps their current list
        // order among themselves.
        float closestDist = -500f;
        float awayWeight = 500f;
        foreach (Player player in m_fieldPlayers) {
            if (player == Defender) {
                player.CompareDistance = float.MaxValue;
            }
            float distToDefendingPoint = (defendingDistance - player.Physics.Position).magnitude;
            float distToBall = (Ball.Instance.Position - player.Physics.Position).magnitude;
            Vector2 defToGoal = GoalCenterPos - defendingDistance;
            Vector2 defPlayerToDefendingPoint = player.Physics.Position - defendingDistance;
            // Both values are cosines, ranging from -1 to 1. dotGoal is negative when the player
            // lies on the side of the defending point away from the goal. dotBall is negative when
            // the player is behind the ball carrier along the direction to the goal.
            float dotGoal = Vector2.Dot(defPlayerToDefendingPoint.normalized, defToGoal.normalized);
            float dotBall = Vector2.Dot(dirToGoal, (player.Physics.CollisionPoint - Ball.Instance.PlayerInPossession.Physics.Position).normalized);
            if (distToBall < Player.DefensiveDistance || distToDefendingPoint < Player.DefensiveDistance) {
                // Make players in the shooting zone or players between ball (within the defensive zone)
                // and the defending zone get the highest priority (closest).
                player.CompareDistance = closestDist;
                closestDist += 0.1f;
            }
            else {
                player.CompareDistance = distToDefendingPoint;
                // The +500 pushes such players behind every unpenalised player whose distance is
                // below 500.
                if (dotGoal < 0f && dotBall < 0f) {
                    // Make players that are in-between the defending point and the goal that are only aiding
                    // the player in possession to go backwards get less priority (give them opportunity to go for the ball).
                    player.CompareDistance += awayWeight;
                }
            }
        }
        m_fieldPlayers.Sort(m_fieldPlayersComparer);
        // DefendingPlayers is always at least 1. If there are fewer field players than that, Take
        // returns all of them.
        m_bestPositionedPlayers.AddRange(m_fieldPlayers.Take(DefendingPlayers));
    }
    /// <summary>
    /// Determines if the given player is part of this team, benched players included.
    /// </summary>
    /// <param name="player">The player to check for.</param>
    /// <returns>True if the player is a member of this team.</returns>
    public bool IsMemberOfTeam(Player player) {
        if (m_allFieldPlayers == null || m_benchedPlayers == null) {
            return false;
        }
        return m_allFieldPlayers.Contains(player) || m_benchedPlayers.Contains(player);
    }
    /// <summary>
    /// Gets a player that is close to the supplied direction, excluding the given passer.
    /// </summary>
    /// <param name="passer">The passing player.</param>
    /// <param name="passDirection">The pass direction.</param>
    /// <returns>Usually a player, or null.</returns>
    public Player FindPlayerInDirection(Player passer, Vector2 passDirection) {
        float rot = Mathf.Atan2(passDirection.y, passDirection.x);
        float gameDirectionRot = MathHelper.DetermineGameDirectionAngle(passDirection);
        Vector3 gameDirection = MathHelper.AngleToVector(gameDirectionRot);
        
        float maxThresh = 67.5f;
        float maxAngle = MathHelper.DirectionStep * 0.5f;
        List<Player> candidateList = new List<Player>();
        foreach (Player player in m_fieldPlayers) {
            if (player == passer || player.gameObject.activeSelf == false) {
                continue;
            }
            Vector3 directionToPlayer = player.Physics.Position - passer.Physics.Position;

            float angle = Vector3.Angle(gameDirection, directionToPlayer);
            float currentAngle = Mathf.Abs(Mathf.Atan2(directionToPlayer.y, directionToPlayer.x)) - Mathf.Abs(gameDirectionRot);
            if (angle >= maxThresh) {
                continue;
            }
            candidateList.Add(player);
        }
        if (candidateList.Count > 0) {
            // Any teammate inside the 67.5-degree cone may be returned, chosen at random rather
            // than by distance.
            return candidateList.RandomElement();
        }
        else {
            return FindClosestPlayerInDirection(passer, passDirection);
        }
    }
    /// <summary>
    /// Determines if the given player is a lone attacker, i.e. the closest player to the goal of all players on the field
    /// and on the same side.
    /// </summary>
    /// <param name="player">The player to check.</param>
    /// <returns>True if the player is a lone attacker.</returns>
    public bool IsPlayerLoneAttacker(Player player) {
        foreach (Player p in FieldPlayers) {
            if (player == p) {
                continue;
            }
            // A left-side player attacks toward larger y. Ties count as lone, the goal keeper is
            // not compared, and inactive teammates still count.
            if (player.IsOnLeftSide && player.Physics.Position.y < p.Physics.Position.y) {
                return false;
            }
            if (!player.IsOnLeftSide && player.Physics.Position.y > p.Physics.Position.y) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Finds the closest player in the given passing direction.
    /// Acts as a replacement call for the inputscheme if the input is inconsisted.
    /// </summary>
    /// <param name="passer">The passing player.</param>
    /// <param name="passDirection">The pass direction.</param>
    /// <param name="ignorePlayer">Player to ignore.</param>
    /// <returns>Usually a player, or null.</returns>
    public Player FindClosestPlayerInDirection(Player passer, Vector3 passDirection, Player ignorePlayer = null) {
        float rot = Mathf.Atan2(passDirection.y, passDirection.x);
        float gameDirectionRot = MathHelper.DetermineGameDirectionAngle(passDirection);
        Vector3 gameDirection = MathHelper.AngleToVector(gameDirectionRot);
        bool passingRight = false;

        float maxThresh = 67.5f;
        float maxAngle = MathHelper.DirectionStep * 0.5f;
        List<Player> candidateList = new List<Player>();
        List<Player> candidateListOpp = new List<Player>();
        Player closestPlayer = null;
        float dist = 0f;
        foreach (Player player in m_fieldPlayers) {
            if (player == passer || player == ignorePlayer || player.gameObject.activeSelf == false) {
                continue;
            }
            Vector3 directionToPlayer = player.Physics.Position - passer.Physics.Position;

            // Vector3.Angle returns degrees from 0 to 180, so only teammates within 67.5 degrees
            // either side of the snapped pass direction are considered.
            float angle = Vector3.Angle(gameDirection, directionToPlayer);
            float currentAngle = Mathf.Abs(Mathf.Atan2(directionToPlayer.y, directionToPlayer.x)) - Mathf.Abs(gameDirectionRot);
            if (angle >= maxThresh) {
                continue;
            }
            // Teammates whose angle offset stays within half a direction step compete on distance.
            // The rest are sorted into the two side lists by the sign of the offset.
            if (currentAngle > maxAngle) {
                candidateList.Add(player);
            } else if (currentAngle < -maxAngle) {
                candidateListOpp.Add(player);
            } else {
                float distToPlayer = directionToPlayer.magnitude;
                if (closestPlayer == null) {
                    closestPlayer = player;
                    dist = distToPlayer;
                } else if (distToPlayer < dist) {
                    closestPlayer = player;
                    dist = distToPlayer;
                }
            }
        }
        // passingRight compares the raw input angle with the snapped one. The side list on that
        // side is searched first, and the opposite side is used only if it finds no one.
        passingRight = Mathf.Abs(rot) - Mathf.Abs(gameDirectionRot) >= 0f;
        if (closestPlayer == null) {
            CheckForAlternateClosestReceiver(passingRight ? candidateList : candidateListOpp, passer, ref closestPlayer);
            if (closestPlayer != null) {
                return closestPlayer;
            }
            CheckForAlternateClosestReceiver(!passingRight ? candidateList : candidateListOpp, passer, ref closestPlayer);
        }
        return closestPlayer;
    }
    /// <summary>
    /// Grab the alternate closest player, e.g. one that is in passing direction but also in multi angle direction,
    /// making FindPlayerInDirection fail.
    /// </summary>
    /// <param name="candidateList">The candidate list, containing players not in the forced direction.</param>
    /// <param name="passer">The passing player.</param>
    /// <param name="closestPlayer">The candidate closest player found so far, should be null on invoke.</param>
    private void CheckForAlternateClosestReceiver(List<Player> candidateList, Player passer, ref Player closestPlayer) {
        // dist starts at 0, so if closestPlayer is already set on entry, no candidate can replace
        // it.
        float dist = 0f;
        foreach (Player player in candidateList) {
            float distToPlayer = (player.Physics.Position - passer.Physics.Position).magnitude;
            if (closestPlayer == null) {
                closestPlayer = player;
                dist = distToPlayer;
            } else if (distToPlayer < dist) {
                closestPlayer = player;
                dist = distToPlayer;
            }
        }
    }
    /// <summary>
    /// Finds the best positioned player for a pass from the given player.
    /// </summary>
    /// <param name="passer">The player to pass from.</param>
    /// <param name="threatAhead">True if the player has a threat ahead.</param>
    /// <param name="target">Outputs the found player. Can be null!</param>
    /// <param name="isOnOpponentSide">True if the passer is on the opponent's side.</param>
    /// <param name="numCandidates">The amount of candidate players.</param>
    /// <returns>True if the target player was found, false otherwise.</returns>
    public bool FindPass(Player passer, bool threatAhead, out Player target, bool isOnOpponentSide, int numCandidates = 1) {
        // Only on the opponent's half, and only half of the time, does a wing passer look for a
        // cross before the usual support-spot search.
        if (isOnOpponentSide && UnityEngine.Random.Range(0f, 1f) < 0.5f && FormationPositionHelper.IsPositionWing(passer.DynamicInfo.CurrentPosition)) {
            if ((passer.IsOnLeftSide && passer.Physics.Position.y >= 85) || (!passer.IsOnLeftSide && passer.Physics.Position.y <= 15)) {
                // The target is the teammate whose desired position is nearest the goal line
                // centre the passer is attacking. The goal keeper and the player in possession are
                // excluded.
                target = passer.Team.FindClosestPlayer(passer.IsOnLeftSide ? GameGlobals.Pitch.RightGoal.GoalLineCenterPoint : GameGlobals.Pitch.LeftGoal.GoalLineCenterPoint, true, null, true, false);
                if (target != null) {
                    return true;
                }
            }
        }
        // Reached when the cross branch does not apply or finds no one. The boolean result is
        // simply whether a target was returned.
        target = SupportSpotCalculator.DetermineBestPositionedPlayerForPass(passer, m_fieldPlayers, !isOnOpponentSide, threatAhead, numCandidates);
        return target != null;
    }
    /// <summary>
    /// Determines if the shot is safe to execute.
    /// </summary>
    /// <param name="from">Start point.</param>
    /// <param name="to">End point.</param>
    /// <returns>True if the shot ball will have good chance to reach the target.</returns>
    public bool IsShotSafe(Vector2 from, Vector2 to, float shotForce) {
        return IsPlaySafe(from, to, shotForce);
    }
    /// <summary>
    /// Determines if the pass is safe to execute.
    /// </summary>
    /// <param name="from">Start point.</param>
    /// <param name="to">End point.</param>
    /// <returns>True if no opponent is likely to intercept the pass.</returns>
    public bool IsPassSafe(Vector2 from, Vector2 to) {
        float passForce = StatCalculationsHelper.CalculatePassForce(to, true);
        return IsPlaySafe(from, to, passForce);
    }
    /// <summary>
    /// Determines if the given play is safe from enemies.
    /// </summary>
    /// <param name="from">Start point.</param>
    /// <param name="to">End point.</param>
    /// <param name="passForce">The shot or pass force.</param>
    /// <returns>Returns true if the play is safe, false otherwise.</returns>
    private bool IsPlaySafe(Vector2 from, Vector2 to, float passForce) {
        Team opponentTeam = TeamManager.Instance.GetOpposingTeam(this);
        // AllFieldPlayers includes the opposing goal keeper. Diving or fallen opponents are
        // ignored.
        foreach (Player opponent in opponentTeam.AllFieldPlayers) {
            if (IsPassSafeFromOpponent(from, to, opponent, passForce) == false) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Determines if the pass is safe from the given opponent or if it will likely intercept the pass.
    /// </summary>
    /// <param name="from">Start point.</param>
    /// <param name="to">End point.</param>
    /// <param name="opponent">Enemy to check.</param>
    /// <param name="passForce">The pass force.</param>
    /// <returns>Returns true if the pass is safe, false otherwise.</returns>
    private bool IsPassSafeFromOpponent(Vector2 from, Vector2 to, Player opponent, float passForce) {
        if (opponent.IsDiving || opponent.FellOver) {
            return true;
        }
        Vector2 passVector = to - Ball.Instance.Position;
        Vector2 opponentVector = opponent.Physics.Position - Ball.Instance.Position;
        float passMagSqr = passVector.sqrMagnitude;
        float opponentMagSqr = opponentVector.sqrMagnitude;
        // Distances here are measured from the ball's current position, not from `from`. An
        // opponent farther from the ball than the pass target is always treated as unable to
        // intercept.
        if (passMagSqr < opponentMagSqr) { // If pass distance is shorter, that enemy cannot intercept it for sure.
            return true;
        }
        if (passMagSqr >= GameSettings.Current.midLongPassDistanceSqr) {
            // We made a long pass, we need to calculate th etime to reach point for both vectors.
            float passTime = Ball.Instance.TimeToCoverDistance(to, passForce);
            float opponentTime = opponent.Physics.TimeToCoverDistance(to);
            // Long passes are safe only if the ball arrives before 1.25 times the opponent's time.
            // Example: an opponent needing 2 s is beaten by any pass that arrives in under 2.5 s.
            return passTime < (opponentTime * 1.25f);
        }
        // In other cases, check the angle between the player and the ball, should be pretty obvious.
        float angleBallToOpponent = Vector2.Dot(passVector.normalized, opponentVector.normalized);
        // A dot product of 0.95 corresponds to about 18.2 degrees, so an opponent within roughly
        // 18 degrees of the pass line, and no nearer to the ball than the target, makes the pass
        // unsafe.
        if (angleBallToOpponent >= 0.95f) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Sorts the field players according to the player's closest distance.
    /// </summary>
    /// <param name="player">The player to sort field players around (to find closest players).</param>
    /// <returns>A list of players, sorted by closest in ascending order.</returns>
    public List<Player> GetClosestPlayers(Player player) {
        List<KeyValuePair<Player, float>> list = new List<KeyValuePair<Player, float>>();
        foreach (Player p in m_fieldPlayers) {
            if (p == player) {
                continue;
            }
            // The given player is excluded, as is the goal keeper, since only m_fieldPlayers is
            // searched.
            list.Add(new KeyValuePair<Player, float>(p, (p.Physics.Position - player.Physics.Position).magnitude));
        }
        list.Sort((KeyValuePair<Player, float> x, KeyValuePair<Player, float> y) => { return x.Value.CompareTo(y.Value); });
        List<Player> list2 = new List<Player>();
        for (int i = 0; i < list.Count; i++) {
            list2.Add(list[i].Key);
        }
        return list2;
    }
    /// <summary>
    /// Finds the closest player to a given world point.
    /// </summary>
    /// <param name="point">The position to find players close to.</param>
    /// <param name="ignorePlayerInPossession">True if the assistant should not select the player in possession.</param>
    /// <param name="ignorePlayer">The player to ignore.</param>
    /// <param name="useDesiredPosition">True if the assistant should use the player's desired position instead of their real.</param>
    /// <param name="includeGoalKeeper">True if the assistant should also cover the goal keeper.</param>
    /// <returns>Usually a player, or null.</returns>
    public Player FindClosestPlayer(Vector2 point, bool ignorePlayerInPossession = false, Player ignorePlayer = null, bool useDesiredPosition = false, bool includeGoalKeeper = false) {
        float currentMagSqr = float.MaxValue;
        Player foundPlayer = null;
        Vector2 distToPlayer = Vector2.zero;
        List<Player> playerList = (includeGoalKeeper == true ? m_allFieldPlayers : m_fieldPlayers);
        if (playerList == null) {
            return null;
        }
        foreach (Player player in playerList) {
            if (player == ignorePlayer || (ignorePlayerInPossession && Ball.Instance.PlayerInPossession == player) || player.gameObject.activeSelf == false) {
                continue;
            }
            distToPlayer = (useDesiredPosition ? player.Physics.CurrentDesiredPosition : player.Physics.Position) - point;
            // The strict < keeps the first player in list order on ties. The result is null before
            // StartGame, after EndGame, or when every player is excluded.
            if (distToPlayer.sqrMagnitude < currentMagSqr) {
                currentMagSqr = distToPlayer.sqrMagnitude;
                foundPlayer = player;
            }
        }
        return foundPlayer;
    }
    /// <summary>
    /// Gets the field player who is the closest to his own the goal.
    /// </summary>
    /// <returns>Usually a player, or null.</returns>
    public Player GetLastDefender() {
        Player lastDefender = null;
        foreach (Player player in m_fieldPlayers) {
            if (player.gameObject.activeSelf == false) {
                continue;
            }
            if (lastDefender == null) {
                lastDefender = player;
            } else if (Mathf.Abs(GoalCenterPos.y - player.Physics.Position.y) < Mathf.Abs(GoalCenterPos.y - lastDefender.Physics.Position.y)) {
                lastDefender = player;
            }
        }
        return lastDefender;
    }
    /// <summary>
    /// Finds the teammate that is closest to the given player.
    /// </summary>
    /// <param name="player">The player to find a teammate at a closest distance for.</param>
    /// <returns>Usually a player, or null.</returns>
    public Player FindClosestTeamMate(Player player) {
        return FindClosestPlayer(player.Physics.Position, false, player, false, false);
    }
    /// <summary>
    /// Determines if all players have reached their destinations.
    /// </summary>
    /// <returns>True if all players have reached their destination.</returns>
    public bool HasPlayersReachedPositions(bool includeGoalKeeper) {
        // An empty list counts as every player having reached his position.
        foreach (Player player in (includeGoalKeeper == true ? m_allFieldPlayers : m_fieldPlayers)) {
            if (player.Physics.HasReachedPosition() == false) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Gets the modified passing value with any modifiers applied to it.
    /// </summary>
    /// <param name="passingStat">Passing stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedPassing(int passingStat) {
        // Example: stat 8, coach modifier 2, team skillModifier -1 gives 9. The result never goes
        // below 1 or above SkillMax.
        return Mathf.Clamp(Mathf.RoundToInt(passingStat + m_passingModifier + m_info.skillModifier), 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Gets the modified shooting value with any modifiers applied to it.
    /// </summary>
    /// <param name="shootingStat">Shooting stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedShooting(int shootingStat) {
        return Mathf.Clamp(Mathf.RoundToInt(shootingStat + m_shootingModifier + m_info.skillModifier), 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Gets the modified technique value with any modifiers applied to it.
    /// </summary>
    /// <param name="techniqueStat">Technique stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedTechnique(int techniqueStat) {
        return Mathf.Clamp(Mathf.RoundToInt(techniqueStat + m_techniqueModifier + m_info.skillModifier), 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Gets the modified tackling value with any modifiers applied to it.
    /// </summary>
    /// <param name="tacklingStat">Tackling stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedTackling(int tacklingStat) {
        return Mathf.Clamp(Mathf.RoundToInt(tacklingStat + m_tacklingModifier + m_info.skillModifier), 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Gets the modified strength value with any modifiers applied to it.
    /// </summary>
    /// <param name="strengthStat">Strength stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedStrength(int strengthStat) {
        return Mathf.Clamp(Mathf.RoundToInt(strengthStat + m_strengthModifier + m_info.skillModifier), 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Gets the modified speed value with any modifiers applied to it.
    /// </summary>
    /// <param name="speedStat">Speed stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedSpeed(int speedStat) {
        return Mathf.Clamp(Mathf.RoundToInt(speedStat + m_speedModifier + m_info.skillModifier), 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Gets the modified heading value with any modifiers applied to it.
    /// </summary>
    /// <param name="stat">Heading stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedHeading(int stat) {
        // Heading, mentality and stamina get only the team skillModifier, never a coach modifier.
        return Mathf.Clamp(stat + m_info.skillModifier, 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Gets the modified mentality value with any modifiers applied to it.
    /// </summary>
    /// <param name="stat">Mentality stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedMentality(int stat) {
        return Mathf.Clamp(stat + m_info.skillModifier, 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Gets the modified stamina value with any modifiers applied to it.
    /// </summary>
    /// <param name="stat">Stamina stat.</param>
    /// <returns>A modified stat, values are clamped between 1 and the global skill max.</returns>
    public int GetModifiedStamina(int stat) {
        return Mathf.Clamp(stat + m_info.skillModifier, 1, GameGlobals.SkillMax);
    }
    /// <summary>
    /// Sets a flag for whether the team is on offense.
    /// </summary>
    /// <param name="isOffense">True if the team is on offense, false otherwise.</param>
    public void SetIsOffense(bool isOffense) {
        m_isOffense = isOffense;
        // Reset or set defenders if we don't own it anymore.
        if (isOffense == true) {
            UpdateOffsideLine();
            Defender = null;
            DefenderPressureTarget = null;
        }
    }
    /// <summary>
    /// Clears the player list which stores best positioned players.
    /// </summary>
    public void ClearBestPositionedPlayers() {
        if (m_bestPositionedPlayers != null) {
            m_bestPositionedPlayers.Clear();
        }
    }
    /// <summary>
    /// Sets the player that is to receive the pass.
    /// </summary>
    /// <param name="receiver">Player to receive the pass.</param>
    public void SetReceiver(Player receiver, Vector2? passDestination = null, Vector2? passSource = null, bool isPassToPoint = false) {
        Receiver = receiver;
        PassToPointActive = isPassToPoint;
        PassDestination = passDestination;
        PassSource = passSource;
        if (passSource != null && passDestination != null) {
            // The length is stored squared so Update can compare it with sqrMagnitude without a
            // square root. It stays null unless both ends are given, and Update then skips the
            // early pick-up.
            PassLengthSqr = (passSource.Value - passDestination.Value).sqrMagnitude;
        } else {
            PassLengthSqr = null;
        }
        if (isPassToPoint == true) {
            // Only pass-to-point sets the skip value; other passes leave the previous value in
            // place. A null destination gives 0, and Update treats 0 as "no skip limit".
            m_passToPointSkipSqrMagnitude = passDestination != null ? (passDestination.Value - Ball.Instance.Position).sqrMagnitude * 0.5f : 0f;
        }
    }
    /// <summary>
    /// Sets the pass and receiver as a one-two for this team.
    /// </summary>
    /// <param name="initialPasser">The player that initially takes the ball.</param>
    /// <param name="receiver">The player that performs the one two.</param>
    public void InitiateOneTwoPass(Player initialPasser, Player receiver) {
        OneTwoPasser = initialPasser;
        OneTwoReceiver = receiver;
        OneTwoPasser.DoOneTwoRun();
    }
    /// <summary>
    /// Clears the one-two pass players for this team.
    /// </summary>
    public void ClearOneTwo() {
        OneTwoPasser = OneTwoReceiver = null;
    }
    /// <summary>
    /// Sets or clears a forbidden area for this team.
    /// </summary>
    /// <param name="forbiddenArea">The forbidden area or null.</param>
    public void SetForbiddenArea(Rect? forbiddenArea) {
        // Only m_fieldPlayers is updated, so the goal keeper keeps his own forbidden area.
        foreach (Player player in m_fieldPlayers) {
            player.Physics.SetForbiddenArea(forbiddenArea);
        }
    }
    /// <summary>
    /// Substitutes the given player on the field with the given player on the bench.
    /// </summary>
    /// <param name="fieldPlayer">The field player that will switch with the bench.</param>
    /// <param name="benchedPlayer">The benched player that will switch with the field.</param>
    public void SubstitutePlayer(Player fieldPlayer, Player benchedPlayer, bool silent = false) {
        if (fieldPlayer.IsGoalKeeper == false && m_fieldPlayers.Contains(fieldPlayer) == false) {
            Debug.LogError("Team.SubstitutePlayer - List of field players does not contain " + fieldPlayer.PlayerName);
            return;
        }
        if (m_benchedPlayers.Contains(benchedPlayer) == false) {
            Debug.LogError("Team.SubstitutePlayer - List of benched players does not contain " + benchedPlayer.PlayerName);
            return;
        }
        int indexOfField = m_fieldPlayers.IndexOf(fieldPlayer);
        int indexOfFullField = m_allFieldPlayers.IndexOf(fieldPlayer);
        int indexOfBench = m_benchedPlayers.IndexOf(benchedPlayer);
        // The pitch index and position are copied before BenchPlayer and UnbenchPlayer run, so
        // both calls see the swapped slots.
        benchedPlayer.PitchIndex = fieldPlayer.PitchIndex;
        benchedPlayer.DynamicInfo.CurrentPosition = fieldPlayer.DynamicInfo.CurrentPosition;
        fieldPlayer.PitchIndex = EPitchIndex.Benched;
        fieldPlayer.DynamicInfo.CurrentPosition = EFormationPosition.Benched;
        fieldPlayer.DynamicInfo.BenchedIndex = benchedPlayer.DynamicInfo.BenchedIndex;
        // int.MaxValue marks the incoming player as no longer having a bench slot. The outgoing
        // player takes over his old slot.
        benchedPlayer.DynamicInfo.BenchedIndex = int.MaxValue;
        fieldPlayer.BenchPlayer();
        benchedPlayer.UnbenchPlayer(!silent);
        // A goal keeper is not in m_fieldPlayers, so his IndexOf is -1. In that case the newcomer
        // is made keeper only if he reports IsGoalKeeper.
        if (indexOfField != -1)
        {
            m_fieldPlayers[indexOfField] = benchedPlayer;
        } else if (benchedPlayer.IsGoalKeeper) {
            SetGoalKeeper(benchedPlayer);
        }
        // The swap reuses the same list indices, so the other entries in both lists keep their
        // order.
        m_allFieldPlayers[indexOfFullField] = benchedPlayer;
        m_benchedPlayers[indexOfBench] = fieldPlayer;
        // A silent substitution neither moves the newcomer to the outgoing player's desired
        // position nor passes true to UnbenchPlayer.
        if (!silent) {
            benchedPlayer.Physics.SetDesiredPosition(fieldPlayer.Physics.CurrentDesiredPosition, false);
        }
        if (benchedPlayer.DynamicInfo.Records != null) {
            benchedPlayer.DynamicInfo.Records.IncrementMatchesPlayed();
        }
    }
    /// <summary>
    /// Updates the position of the offside line.
    /// </summary>
    public void UpdateOffsideLine() {
        if (GameGlobals.OffsideCheck != null) {
            float pos = 0f;
            // When no line is found, the previous OffsideLine is kept.
            if (GameGlobals.OffsideCheck.GetOffsideLine(this, out pos)) {
                OffsideLine = pos;
                // The line is clamped by the ball's y. Example on the left side: a line at 30 with
                // the ball at 40 becomes 40. On the right side the smaller value wins.
                OffsideLine = IsLeftSide ? Mathf.Max(OffsideLine, Ball.Instance.Position.y) : Mathf.Min(OffsideLine, Ball.Instance.Position.y);
            }
        } else {
            if (TeamManager.HasInstance) {
                // Without an offside checker, the line defaults to the y of the opposing team's
                // goal line.
                OffsideLine = TeamManager.Instance.GetOpposingTeam(this).GoalCenterPos.y;
            }
        }
    }
    /// <summary>
    /// Called when the gamemodule switches stage (per Sequence).
    /// </summary>
    /// <param name="type">Switch type.</param>
    private void OnSequenceActivate(ESequenceType type) {
        ResetPlayerStates();
    }
    /// <summary>
    /// Called when the ball possession changes in the game.
    /// </summary>
    private void OnBallPossessionChanged(Player playerInPossession, Player previousPlayerInPossession) {
        // Every Team gets this static event. Only a team without the ball acts: it resets the
        // possessing team except the carrier, then resets the opposing team and clears its
        // one-two.
        if (TeamManager.HasInstance &&
            playerInPossession != null) {
            if (playerInPossession.Team != this) {
                // Only reset when another team has the ball.
                playerInPossession.Team.ResetPlayerStates(playerInPossession);
                Team opponent = TeamManager.Instance.GetOpposingTeam(playerInPossession.Team);
                opponent.ResetPlayerStates();
                opponent.ClearOneTwo();
                // Hide indicators when AI-controlled player steals.
                if (!playerInPossession.IsPCPlayer) {
                    if (MainGUI.HasInstance) {
                        MainGUI.Instance.DisableIndicators();
                        PlayerController.Instance.ClearSpecialAction();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Called when the ball has gone out of bounds.
    /// </summary>
    private void OnBallOut(BallOut.EBallOutType type) {
        ResetPlayerStates();
    }
    /// <summary>
    /// Resets the action states of both teams, so there won't be any
    /// hold-overs from one team to the other.
    /// 
    /// Typical points of call:
    /// - Player possession change
    /// - Ball out of bounds (goal, corner, throw in, keeper)
    /// - Game sequence overseer hands the game over (to play sequence, etc.)
    /// 
    /// exludePlayer: Is used to ignore a player that is resetting the team. This is particularly useful
    /// when the call is initiated by that player. If this parameter is NULL, all players will be reset.
    /// </summary>
    public void ResetPlayerStates(Player exludePlayer = null) {
        // There is no null check, so this must not run while m_allFieldPlayers is null, which is
        // before StartGame or after Reset or EndGame.
        foreach (Player player in m_allFieldPlayers) {
            if (player != exludePlayer) {
                player.ResetActionState();
            }
        }
    }

#endregion Methods

/// <summary>
/// Dedicated comparer class for storing players in the list.
/// </summary>
    private class ClosestPlayerComparer : IComparer<Player>
    {
        public ClosestPlayerComparer() { }

        /// <summary>
        /// Fallen or sliding players always sort after everyone else, whatever their distance.
        /// Among the rest, the smaller CompareDistance comes first.
        /// </summary>
        public int Compare(Player x, Player y) {
            if ((x.FellOver || x.IsSliding) && !(y.FellOver || y.IsSliding)) {
                return 1;
            }             

            if ((y.FellOver || y.IsSliding) && !(x.FellOver || x.IsSliding)) {
                return -1;
            }

            if (x.CompareDistance > y.CompareDistance) {
                return 1;
            }
            if (x.CompareDistance < y.CompareDistance) {
                return -1;
            }
            // List.Sort is not stable, so players with equal CompareDistance, for example several
            // that are all float.MaxValue, can come out in any order.
            return 0;
        }
    }
}
