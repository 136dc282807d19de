using UnityEngine;

/// <summary>
/// A goal on a goal line of the pitch: its areas, frame and posts, and the ball's crossing of its line.
/// </summary>
public class Goal
{
	private Vector2		m_goalLineCenter;
	private Vector2		m_reflectNormal;
	private Rect		m_penaltyArea;
	private Rect		m_goalArea;
	private Rect		m_goalFrame;
	private Rect		m_positionedGoalFrame;
	private Rect		m_ingoalArea;
	private Rect		m_leftGoalPost;
	private Rect		m_rightGoalPost;
	private Vector2		m_penaltySpot;
	private float		m_goalHeight;
	private float		m_postRadius;

	#region Properties
	public Vector2	GoalLineCenterPoint	{ get { return m_goalLineCenter; } }
	/// <summary>Points from the goal into the pitch.</summary>
	public Vector2	ReflectNormal		{ get { return m_reflectNormal; } }
	public Rect		PenaltyArea			{ get { return m_penaltyArea; } }
	public Rect		GoalArea			{ get { return m_goalArea; } }
	/// <summary>The frame's size (posts' centres apart, net depth), at the origin.</summary>
	public Rect		GoalFrame			{ get { return m_goalFrame; } }
	/// <summary>The frame where it stands: from post to post, from the goal line to the back of the net.</summary>
	public Rect		PositionedGoalFrame	{ get { return m_positionedGoalFrame; } }
	/// <summary>The inside of the net.</summary>
	public Rect		IngoalArea			{ get { return m_ingoalArea; } }
	public Rect		LeftGoalPost		{ get { return m_leftGoalPost; } }
	public Rect		RightGoalPost		{ get { return m_rightGoalPost; } }
	public Vector2	PenaltySpot			{ get { return m_penaltySpot; } }
	public float	GoalHeight			{ get { return m_goalHeight; } }
	#endregion

	/// <param name="intoPitch">1 when the pitch lies at greater y than the goal line, -1 otherwise.</param>
	public Goal(Vector2 goalLineCenter, float intoPitch, float scale, Pitch.PitchInfo info)
	{
		m_goalLineCenter = goalLineCenter;
		// Goals sit on the pitch's ends, so the normal is always (0, 1) or (0, -1).
		m_reflectNormal = new Vector2(0f, intoPitch);
		m_goalHeight = info.goalHeight;
		m_postRadius = info.goalPostRadius;

		// Football's 40.32 x 16.5 and 18.32 x 5.5 areas, scaled. At scale 65/68, the penalty area
		// is about 38.5 wide.
		m_penaltyArea = Area(40.32f * scale, 16.5f * scale);
		m_goalArea = Area(18.32f * scale, 5.5f * scale);
		// 11 from the line as in football, about 10.5 at scale 65/68.
		m_penaltySpot = goalLineCenter + m_reflectNormal * (11f * scale);

		float halfWidth = info.goalWidth * 0.5f;
		float depth = info.goalDepth;
		m_goalFrame = new Rect(-halfWidth, 0f, info.goalWidth, depth);
		// The frame lies behind the line, away from the pitch. For the left goal at y 0 with depth
		// 2, it spans y -2..0.
		m_positionedGoalFrame = new Rect(goalLineCenter.x - halfWidth, intoPitch > 0f ? goalLineCenter.y - depth : goalLineCenter.y, info.goalWidth, depth);
		// Narrower by a post radius at each side: 7 - 0.24 = 6.76 with the default sizes.
		m_ingoalArea = new Rect(m_positionedGoalFrame.xMin + m_postRadius, m_positionedGoalFrame.yMin, info.goalWidth - m_postRadius * 2f, depth);

		float r = m_postRadius;
		// Each post is a square of side 2r centred on its end of the goal line.
		m_leftGoalPost = new Rect(goalLineCenter.x - halfWidth - r, goalLineCenter.y - r, r * 2f, r * 2f);
		m_rightGoalPost = new Rect(goalLineCenter.x + halfWidth - r, goalLineCenter.y - r, r * 2f, r * 2f);
	}

	private Rect Area(float width, float depth)
	{
		// Areas reach from the goal line into the pitch, on whichever side that is.
		float y = m_reflectNormal.y > 0f ? m_goalLineCenter.y : m_goalLineCenter.y - depth;
		return new Rect(m_goalLineCenter.x - width * 0.5f, y, width, depth);
	}

	/// <summary>
	/// True when the point is inside the goal's frame (behind the line, between the posts) below the bar.
	/// </summary>
	public bool Contains(Vector2 position, float height)
	{
		// Rect.Contains includes the min edges and excludes the max ones. A point on the left
		// goal's line is outside, while one on the right goal's line is inside.
		return m_positionedGoalFrame.Contains(position) && height < m_goalHeight;
	}

	/// <summary>
	/// Judges the ball crossing the goal line: true for a goal (between the posts, under the bar). A ball touching a
	/// post is a simple hit, one touching the bar a complex hit; hitDirection is its velocity after the bounce.
	/// nonGoal: wide of the posts or over the bar by little (a close call). While checks are postponed (the ball
	/// came off the woodwork) there is no goal.
	/// </summary>
	public bool CheckGoal(Ball ball, bool postponeChecks, out bool simpleHit, out bool complexHit, out Vector3 hitDirection, out bool nonGoal)
	{
		Vector2 point = ball.CollisionPoint;
		Vector2 velocity = ball.Velocity;
		// Ball and post touch when their centres are within both radii together.
		float reach = m_postRadius + ball.Radius;
		float height = ball.Height;
		float halfWidth = m_goalFrame.width * 0.5f;
		float dx = point.x - m_goalLineCenter.x;

		simpleHit = false;
		complexHit = false;
		nonGoal = false;
		hitDirection = Vector3.zero;

		Vector2 leftPost = m_leftGoalPost.center;
		Vector2 rightPost = m_rightGoalPost.center;
		// Only the nearer post is tested.
		Vector2 post = Mathf.Abs(point.x - leftPost.x) < Mathf.Abs(point.x - rightPost.x) ? leftPost : rightPost;

		// Posts are tested first, so a ball touching a post and the bar counts as a post hit.
		if (Mathf.Abs(point.x - post.x) <= reach && height < m_goalHeight + reach)
		{
			simpleHit = true;
			// Leans sideways by the ball's offset and into the pitch by reach, so it stays within
			// 45 degrees of ReflectNormal.
			Vector2 normal = new Vector2(point.x - post.x, m_reflectNormal.y * reach).normalized;
			// Vector2s widen to Vector3 with z 0, and the result narrows back by dropping z.
			Vector2 bounced = Vector3.Reflect(velocity, normal);
			// The height velocity passes through a post bounce unchanged.
			hitDirection = new Vector3(bounced.x, bounced.y, ball.ZVelocity);
			return false;
		}

		// Inside the posts by more than reach. With the default width 7, that is |dx| < 3.5 -
		// reach.
		bool between = Mathf.Abs(dx) < halfWidth - reach;
		// The bar counts when the ball's height is within reach of it, above or below.
		if (between && Mathf.Abs(height - m_goalHeight) <= reach)
		{
			complexHit = true;
			// Off the bar, y velocity reverses and the height velocity is always made negative.
			hitDirection = new Vector3(velocity.x, -velocity.y, -Mathf.Abs(ball.ZVelocity));
			return false;
		}

		if (between && height < m_goalHeight)
		{
			// Under the bar and between the posts is a goal, unless checks are postponed.
			return !postponeChecks;
		}

		// Close calls are within 2 of the posts' centres or less than 1.5 over the bar. With the
		// default goal, that is |dx| < 5.5.
		nonGoal = Mathf.Abs(dx) < halfWidth + 2f && height < m_goalHeight + 1.5f;
		return false;
	}
}
