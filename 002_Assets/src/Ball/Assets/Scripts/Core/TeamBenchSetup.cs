/*
 * Seats each team's benched players on fixed seat transforms and picks the manager sprites, then
 * hides or shows those seats by camera view. Seating runs when TeamManager raises EventTeamsLoaded
 * and again after each substitution, and it records which player sits on which seat. The sequence
 * events decide when visibility is checked: during a sequence and for five seconds after it ends,
 * every seat and its mapped player are switched on or off by whether the seat lies inside the main
 * camera's bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeamBenchSetup : MonoBehaviour 
{
	public bool m_useBenchSetup = true;
	public tk2dSprite m_homeTeamManagerSprite;
	public tk2dSprite m_awayTeamManagerSprite;
	/// <summary>
	/// Highest AI manager sprite number used. With 4, Random.Range(1, 5) gives 1 to 4, since the
	/// int overload excludes the upper bound, so names run from "managerAI1" to "managerAI4".
	/// </summary>
	public int m_numRandomAIMangers = 4;
	/// <summary>
	/// Seat transform to the player placed on it, so hiding a seat also hides its player. It is
	/// rebuilt when teams load and updated on substitution.
	/// </summary>
	private Dictionary<Transform, Player> m_playerMapping = new Dictionary<Transform, Player>();
	private CameraFollowTarget m_cameraFollowScript;
	public Transform[] m_homeTeamExtras;
	public Transform[] m_awayTeamExtras;
	private bool m_isInSequence;
	private float m_checkTimer;

	private void Awake()
	{
		// With the bench disabled, the object removes itself before subscribing to anything.
		if( !m_useBenchSetup )
		{
			Destroy( gameObject );
			return;
		}

		// These are static events, so they are removed again in OnDestroy to stop the static lists
		// from holding this component after it is destroyed.
		SubstitutionManager.EventSubstitutionDone += OnSubstitution;
		TeamManager.EventTeamsLoaded += OnTeamsLoaded;
	}

	private void OnEnable()
	{
		SequenceOverseer overseer = GameManager.Instance.GetSequenceOverseer;
		// Removing before adding keeps a single subscription when the component is disabled and
		// enabled again.
		overseer.OnSequenceActivated -= OnSequenceActivated;
		overseer.OnSequenceDeactivated -= OnSequenceDeactivated;
		overseer.OnSequenceActivated += OnSequenceActivated;
		overseer.OnSequenceDeactivated += OnSequenceDeactivated;
	}

	private void Update()
    {
		// The timer keeps checks going for a short time after a sequence ends, so seats that come
		// back into view are re-shown.
		if( m_isInSequence || m_checkTimer > 0f )
		{
			UpdateBenchedPlayerVisibility();
			m_checkTimer -= Time.deltaTime;
		}
	}

	private void UpdateBenchedPlayerVisibility()
	{
		// The camera script is looked up lazily and cached; if the main camera has none, no
		// visibility change happens this frame.
		if( m_cameraFollowScript == null )
		{
			m_cameraFollowScript = Camera.main.GetComponent<CameraFollowTarget>();
		}

		if( m_cameraFollowScript == null )
			return;
		
		UpdateBenchedPlayerVisibility( m_homeTeamExtras );
		UpdateBenchedPlayerVisibility( m_awayTeamExtras );
	}

	private void UpdateBenchedPlayerVisibility( Transform[] transforms )
	{
		bool contains;
		bool active;
		foreach( Transform t in transforms )
		{
			
			contains = m_cameraFollowScript.CameraBounds.Contains( t.position );
			active = t.gameObject.activeSelf;
			
			// Only state changes are applied: a visible seat outside the bounds is hidden and a
			// hidden seat inside is shown, along with any player mapped to it.
			if( active && !contains )
			{
				t.gameObject.SetActive( false );
				if( m_playerMapping.ContainsKey( t ) )
				{
					Player player = m_playerMapping[t];
					if( player != null )
					{
						player.gameObject.SetActive( false );
					}
				}
			}
			else if( !active && contains )
			{
				t.gameObject.SetActive( true );
				if( m_playerMapping.ContainsKey( t ) )
				{
					Player player = m_playerMapping[t];
					if( player != null )
					{
						player.gameObject.SetActive( true );
					}
				}
			}
		}

	}

	private void OnDestroy()
	{
		SubstitutionManager.EventSubstitutionDone -= OnSubstitution;
		TeamManager.EventTeamsLoaded -= OnTeamsLoaded;
	}

	private void OnSequenceActivated( ESequenceType seq )
	{
		m_isInSequence = true;
	}

	private void OnSequenceDeactivated( ESequenceType seq )
	{
		m_isInSequence = false;
		// Five seconds of extra visibility checks once the sequence is over.
		m_checkTimer = 5f;
	}

	private void OnTeamsLoaded( Team team1, Team team2 )
	{
		Team homeTeam = TeamManager.Instance.HomeTeam;
		Team awayTeam = TeamManager.Instance.AwayTeam;
		// The mapping is emptied before both benches are filled again, so no seat keeps a player
		// from an earlier match.
		m_playerMapping.Clear();
		UpdateBenchedPlayers( homeTeam, m_homeTeamExtras );
		UpdateBenchedPlayers( awayTeam, m_awayTeamExtras );
		
		if( m_homeTeamManagerSprite != null && m_awayTeamManagerSprite != null )
		{
			CareerPlayerData playerData = CareerManager.PlayerData;
			if( playerData != null && playerData.ManagerData != null )
			{
				string avatarName = playerData.ManagerData.avatarName;
				// The text after the last underscore is dropped, then the remaining underscores
				// are removed and the result is lowercased, e.g. "coach_big_3" becomes "coach_big"
				// and then "coachbig".
				avatarName = avatarName.Substring( 0, avatarName.LastIndexOf( "_" ) );
				avatarName = avatarName.Replace( "_", string.Empty ).ToLower();
				// The career player's avatar goes on the side whose team id matches theirs; the
				// other side gets a random AI manager.
				if( playerData.Team.id == homeTeam.Info.id )
				{
					m_homeTeamManagerSprite.SetSprite( avatarName );
					m_awayTeamManagerSprite.SetSprite( "managerAI" + UnityEngine.Random.Range(1, m_numRandomAIMangers+1) );
				}
				else
				{
					m_homeTeamManagerSprite.SetSprite( "managerAI" + UnityEngine.Random.Range(1, m_numRandomAIMangers+1) );
					m_awayTeamManagerSprite.SetSprite( avatarName );
				}
			}
			else
			{
				m_homeTeamManagerSprite.SetSprite( "managerAI" + UnityEngine.Random.Range(1, m_numRandomAIMangers+1) );
				m_awayTeamManagerSprite.SetSprite( "managerAI" + UnityEngine.Random.Range(1, m_numRandomAIMangers+1) );
			}
		}
	}

	private void OnSubstitution( Team team )
	{
		// Any team that is not the home team is treated as away and uses the away seats.
		UpdateBenchedPlayers( team, TeamManager.Instance.HomeTeam == team ? m_homeTeamExtras : m_awayTeamExtras );
	}

	private void UpdateBenchedPlayers( Team team, Transform[] seats )
	{
		int seatIx = 0;
		// Players are seated in bench order from seat 0; once the seats run out a warning is
		// logged and the remaining players are not moved.
		foreach( Player p in team.BenchedPlayers )
		{
			if( seatIx >= seats.Length )
			{
				Debug.LogWarning( "Got more benched players then seats!" );
				break;
			}
			Transform seat = seats[seatIx];
			p.transform.position = seat.position;
			p.renderer.enabled = true;
			if( m_playerMapping.ContainsKey( seat ) )
			{
				m_playerMapping[seat] = p;
			}
			else
			{
				m_playerMapping.Add( seat, p );
			}
			seatIx++;
		}
	}

}
