/*
 * Runs per-frame collision checks between each player of one side and the ball or the other side,
 * passing hits to that player's CollisionBehaviour. The team lists come from the TeamManager
 * teams-loaded event, which adds benched players too, or from polling TeamManager in Update until
 * both lists exist. Once ready, Update checks home against away, then away against home. The same
 * lists answer shooter proximity queries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollisionChecker : MonoBehaviour
{
	#region Singleton
	private static CollisionChecker s_instance = null;
	public static CollisionChecker Instance
	{
		get
		{
			if( s_instance == null )
			{
				throw new UnityException( "CollisionChecker: Missing instance!" );
			}

			return s_instance;
		}
	}
	
	public static bool HasInstance
	{
		get
		{
			return s_instance != null;
		}
	}
	
	public static void Release()
	{
		if( s_instance != null )
		{
			DestroyImmediate( s_instance.gameObject );
			s_instance = null;
		}
	}
	/// <summary>
	/// A second instance throws rather than replacing the first, so Release must run before another
	/// can register.
	/// </summary>
	private void Awake()
	{
		if( s_instance != null )
		{
			throw new UnityException( "CollisionChecker: Only one instance allowed!" );
		} else
		{
			s_instance = this;
		}
	}
	#endregion // Singleton

	private bool initialized;
	private List<CollisionBehaviour> m_homeTeam;
	private List<CollisionBehaviour> m_awayTeam;
	
	private void Start()
	{
		TeamManager.EventTeamsLoaded += OnTeamsLoaded;
	}

	/// <summary>
	/// Overwrites any lists built by polling, adding field players before benched ones.
	/// </summary>
	private void OnTeamsLoaded( Team homeTeam, Team awayTeam )
	{
		var home = homeTeam.AllFieldPlayers;
		var away = awayTeam.AllFieldPlayers;
		var benchHome = homeTeam.BenchedPlayers;
		var benchAway = awayTeam.BenchedPlayers;

		m_homeTeam = new List<CollisionBehaviour>( home.Count );
		m_awayTeam = new List<CollisionBehaviour>( away.Count );
		foreach( var p in home )
		{
			m_homeTeam.Add( p.GetComponent<CollisionBehaviour>( ) );
		}
		foreach( var p in away )
		{
			m_awayTeam.Add( p.GetComponent<CollisionBehaviour>( ) );
		}
		foreach( var p in benchHome )
		{
			m_homeTeam.Add( p.GetComponent<CollisionBehaviour>( ) );
		}
		foreach( var p in benchAway )
		{
			m_awayTeam.Add( p.GetComponent<CollisionBehaviour>( ) );
		}

		initialized = true;
	}
	
	private void Update()
	{
		if( initialized )
		{
			// Home team
			CheckCollisions( m_homeTeam, m_awayTeam );
			// Away team
			CheckCollisions( m_awayTeam, m_homeTeam );
		} else
		{
			var home = TeamManager.Instance.HomeTeam;
			// Each polled list is built once and from field players only; the null test stops
			// rebuilds on later frames.
			if( home != null && home.AllFieldPlayers != null && m_homeTeam == null )
			{
				var players = home.AllFieldPlayers;
				m_homeTeam = new List<CollisionBehaviour>( players.Count );
				foreach( var p in players )
				{
					m_homeTeam.Add( p.GetComponent<CollisionBehaviour>( ) );
				}
			}
			var away = TeamManager.Instance.AwayTeam;
			if( away != null && away.AllFieldPlayers != null && m_awayTeam == null )
			{
				var players = away.AllFieldPlayers;
				m_awayTeam = new List<CollisionBehaviour>( players.Count );
				foreach( var p in players )
				{
					m_awayTeam.Add( p.GetComponent<CollisionBehaviour>( ) );
				}
			}

			if( m_homeTeam != null && m_awayTeam != null )
			{
				initialized = true;
			}
		}
	}

	// Check against ball and the opposite team
	private void CheckCollisions( List<CollisionBehaviour> players, List<CollisionBehaviour> opponents )
	{
		Ball ball = Ball.Instance;
		// The branches are exclusive in priority order: sliding, then heading, then normal
		// movement. A sliding player therefore gets no heading or normal callbacks, and disabled
		// behaviours are skipped entirely.
		foreach( CollisionBehaviour player in players )
		{
			if( !player.enabled )
			{
				continue;
			}

			PlayerMovement pm = player.Player.Physics;

			// Sliding tackle collisions against ball and opponents
			if( player.Sliding )
			{
				// Against ball
				if( MathHelper.IsColliding( pm, ball, true ) )
				{
					player.SlideTackleCollisionBall();
				}
				// Against opponents
				foreach( CollisionBehaviour opponent in opponents )
				{
					// Goalkeepers are never hit by a slide.
					if( opponent.Player.IsGoalKeeper )
					{
						continue;
					}
					if( MathHelper.IsColliding( pm, opponent.Player.Physics, true ) )
					{
						player.SlideTackleCollisionPlayer( opponent.Player );
					}
				}
			}
			// Heading collision
			else if( player.Player.PreparedForHeading )
			{
				// Against ball only
				if( ball.Height <= 2.5f && MathHelper.IsAlmostColliding( pm, ball, 0.2f, true ) )
				{
					// Heading fires only for a ball at height 2.5 or lower and within the 0.2
					// margin passed to IsAlmostColliding.
					player.HeadingCollisionWithBall();
				}
			}
			// Normal collisions
			else if( !pm.NotInteractable )
			{
				// Against ball
				if( MathHelper.IsColliding( pm, ball, false ) && pm.IsWithinPlayerHeight( ball.Height ) )
				{
					// Normal movement fires at most one of three callbacks, in this order: ball,
					// player in possession, bounce rectangle. The ball counts only within the
					// player's height, and the rectangle is skipped for the possessor.
					player.CollisionWithBall();
				}
				// Against player in possession (without ball)
				// Slide part is added above so this is for normal movement
				else if( ball.PlayerInPossession != null && MathHelper.IsColliding( pm, ball.PlayerInPossession.Physics, false ) )
				{
					player.CollisionWithPlayerInPossession( ball.PlayerInPossession );
				}
				// Against bounce rectangle
				else if( ( pm.BounceRect != null ) && ball.PlayerInPossession != player.Player && MathHelper.IsCollidingWithBounceRect( pm, ball ) )
				{
					player.CollisionWithBounceRectangle();
				}
			}
		}
	}

	public int CheckOpponentsInVicinity(Player shooter, float maxDistance, out bool threatAhead)
	{
		threatAhead = false;
		int ret = 0;
		// Squared distances avoid a square root: maxDistance 3 compares sqrMagnitude against 9.
		float sqrMaxDist = maxDistance * maxDistance;
		// Left-side shooters are checked against the away list, all others against the home list.
		List<CollisionBehaviour> opponents = shooter.IsOnLeftSide ? m_awayTeam : m_homeTeam;
		foreach( CollisionBehaviour opponent in opponents )
		{
			if( !opponent.enabled )
			{
				continue;
			}
			if( ( opponent.Player.Physics.Position - shooter.Physics.Position ).sqrMagnitude <= sqrMaxDist )
			{
				ret++;
				// A dot above 0.5 puts the opponent within about 60 degrees of the shooter's
				// travel direction. A standing shooter's zero velocity normalizes to zero, so
				// nothing is flagged. Goalkeepers add to the count but are never a threat.
				float dot = Vector2.Dot( shooter.Physics.Velocity.normalized, ( opponent.Player.Physics.Position - shooter.Physics.Position ).normalized );
				if( !threatAhead && !opponent.Player.IsGoalKeeper && dot > 0.5f )
				{
					// Opponent ahead! Threat is real!
					threatAhead = true;
				}
			}
		}
		return ret;
	}
}
