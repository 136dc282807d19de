using System;
using UnityEngine;

/// <summary>
/// A player's side of the contacts CollisionChecker finds: taking a loose ball, the ball bouncing off him,
/// tackling the man on the ball, slide tackles and headers. Nothing else gains the ball in open play.
/// </summary>
[RequireComponent(typeof(Player))]
public class CollisionBehaviour : MonoBehaviour
{
	/// <summary>
	/// The player the ball bounced off, and whether he is a goalkeeper.
	/// </summary>
	public static event Action<Player, bool> OnBounceOffPlayer;

	private Player m_player = null;

	public Player Player
	{
		get
		{
			// The Player is looked up once and then cached. RequireComponent makes sure the same
			// GameObject has one.
			if (m_player == null)
			{
				m_player = GetComponent<Player>();
			}
			return m_player;
		}
	}

	public bool Sliding { get { return Player.IsSliding; } }

	/// <summary>
	/// Touching the ball: a loose ball is taken, unless it comes too fast for his technique and was not meant for him;
	/// then it bounces off him. A ball the man on it does not touch is taken from him, else he is tackled.
	/// </summary>
	public void CollisionWithBall()
	{
		Ball ball = Ball.Instance;
		Player player = Player;

		// Nothing happens for the man already on the ball, or for a player who is in interaction
		// cooldown, has fallen over or is benched.
		if (ball.PlayerInPossession == player || player.InteractionCooldown > 0f || player.FellOver || player.IsBenched)
		{
			return;
		}

		// A pass meant for him is always taken, however fast it comes.
		if (ball.IsLoose && ball.IsVelocityTooHigh(player) && !player.IsReceivingPass)
		{
			Bounce(ball, player, false);
			return;
		}

		// When the snatch fails and nobody holds the ball, nothing happens.
		if (!ball.TrySnatchBall(player) && ball.PlayerInPossession != null)
		{
			CollisionWithPlayerInPossession(ball.PlayerInPossession);
		}
	}

	/// <summary>
	/// Running into an opponent who has the ball: a tackle.
	/// </summary>
	public void CollisionWithPlayerInPossession(Player playerInPossession)
	{
		Player player = Player;
		// A team-mate is never tackled. The same cooldown, fallen and benched checks as
		// CollisionWithBall apply.
		if (playerInPossession.Team == player.Team || player.InteractionCooldown > 0f || player.FellOver || player.IsBenched)
		{
			return;
		}

		player.Tackle(playerInPossession);
	}

	/// <summary>
	/// The ball hit the body (bounce rectangle) of a diving or jumping player.
	/// </summary>
	public void CollisionWithBounceRectangle()
	{
		Bounce(Ball.Instance, Player, true);
	}

	/// <summary>
	/// A slide reaching the ball kicks it away in the slide's direction, once per slide.
	/// </summary>
	public void SlideTackleCollisionBall()
	{
		Player player = Player;
		if (player.HasSlideTackledBall)
		{
			return;
		}

		// The flag is set before the shot, so a second contact in the same slide does nothing.
		player.HasSlideTackledBall = true;
		Vector2 velocity = player.Physics.Velocity;
		// A slide with no velocity would give a zero direction, so the ball goes the way he faces
		// instead.
		Vector2 direction = velocity.sqrMagnitude > 0f ? velocity.normalized : player.FacingDirection;
		// The shot's speed is the slide's speed, which is zero in that case.
		Ball.Instance.SlideTackleShot(direction, velocity.magnitude, player);
	}

	/// <summary>
	/// A slide reaching an opponent brings him down (FoulCheck judges it).
	/// </summary>
	public void SlideTackleCollisionPlayer(Player victim)
	{
		if (victim.FellOver || victim.Team == Player.Team || victim.IsBenched)
		{
			return;
		}

		Player.SlideTackle(victim);
	}

	public void HeadingCollisionWithBall()
	{
		Player.CollidingWithBallDuringHeading();
	}

	private void Bounce(Ball ball, Player player, bool bounce3D)
	{
		GameSettings.Settings settings = GameSettings.Current;
		// Goalkeepers and outfield players dampen the bounce by separate settings.
		ball.BounceOffPlayer(player, player.IsGoalKeeper ? settings.bounceDampeningGK : settings.bounceDampeningPlayer, bounce3D);

		if (OnBounceOffPlayer != null)
		{
			OnBounceOffPlayer(player, player.IsGoalKeeper);
		}
	}
}
