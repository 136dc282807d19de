/*
 * Builds the pitch's geometry once in Awake from the editable size and goal measures: its bounds,
 * a margin around them, the two goals and a numbered ball grid. It then registers itself in
 * GameGlobals.Pitch, and on destroy clears that only if it is still the registered pitch. Penalty
 * and goal areas scale with width / 68, while goal frames use PitchInfo as given. The query
 * methods pick the left goal at yMin or the right goal at yMax and read its cached rects.
 */
using UnityEngine;

/// <summary>
/// The pitch's geometry: 65 wide (x) and 100 long (y), the left team's goal at y = 0, the right team's at y = 100.
/// Sizes are football's, scaled from 68 x 105.
/// </summary>
public class Pitch : MonoBehaviour
{
	[System.Serializable]
	public class PitchInfo
	{
		public float goalWidth		= 7.0f;
		public float goalHeight		= 2.3f;
		public float goalDepth		= 2.0f;
		public float goalPostRadius	= 0.12f;
	}

	/// <summary>
	/// Read only in Awake, apart from CenterPointRadius. Changing these later does not move the
	/// bounds or the goals.
	/// </summary>
	public float		m_width		= 65f;
	public float		m_length	= 100f;
	public PitchInfo	m_info		= new PitchInfo();

	private Rect		m_bounds;
	private Rect		m_outerBounds;
	private Goal		m_leftGoal;
	private Goal		m_rightGoal;
	// ball cells: 5 across, 7 along (row 0 at the right goal), ids as the formation roles count them
	private int[,]		m_ballGrid = new int[5, 7];
	// player cells: 15 across, 16 along (the TAC grid)
	private int[,]		m_playerGrid = new int[15, 16];

	#region Properties
	public Rect			Bounds				{ get { return m_bounds; } }
	public Rect			OuterBounds			{ get { return m_outerBounds; } }
	public Vector2		CenterPoint			{ get { return m_bounds.center; } }
	/// <summary>
	/// Scales the centre circle with width: 9.15 * 65 / 68 ≈ 8.75.
	/// </summary>
	public float		CenterPointRadius	{ get { return 9.15f * m_width / 68f; } }
	public int[,]		BallGrid			{ get { return m_ballGrid; } }
	public int[,]		PlayerGrid			{ get { return m_playerGrid; } }
	public PitchInfo	Info				{ get { return m_info; } }
	public Goal			LeftGoal			{ get { return m_leftGoal; } }
	public Goal			RightGoal			{ get { return m_rightGoal; } }
	public Rect			LeftTeamHalf		{ get { return new Rect(m_bounds.xMin, m_bounds.yMin, m_bounds.width, m_bounds.height * 0.5f); } }
	public Rect			RightTeamHalf		{ get { return new Rect(m_bounds.xMin, m_bounds.center.y, m_bounds.width, m_bounds.height * 0.5f); } }
	public Vector2		HomeTeamBenchPosition	{ get { return new Vector2(m_bounds.xMin - 3f, m_bounds.center.y - 8f); } }
	public Vector2		AwayTeamBenchPosition	{ get { return new Vector2(m_bounds.xMin - 3f, m_bounds.center.y + 8f); } }
	#endregion

	private void Awake()
	{
		m_bounds = new Rect(0f, 0f, m_width, m_length);
		// 6 beyond each touchline, and 4 plus the goal depth beyond each goal line. With the
		// defaults this is x from -6 to 71 and y from -6 to 106.
		m_outerBounds = new Rect(-6f, -4f - m_info.goalDepth, m_width + 12f, m_length + 8f + m_info.goalDepth * 2f);

		for (int x = 0; x < m_ballGrid.GetLength(0); ++x)
		{
			for (int y = 0; y < m_ballGrid.GetLength(1); ++y)
			{
				// Cell id = y * 5 + x, so cell (2, 3) is 17 and the ids run from 0 to 34.
				m_ballGrid[x, y] = y * m_ballGrid.GetLength(0) + x;
			}
		}

		float scale = m_width / 68f;
		// intoPitch is 1 for the left goal, since the pitch lies at greater y, and -1 for the
		// right goal.
		m_leftGoal = new Goal(new Vector2(CenterPoint.x, m_bounds.yMin), 1f, scale, m_info);
		m_rightGoal = new Goal(new Vector2(CenterPoint.x, m_bounds.yMax), -1f, scale, m_info);

		GameGlobals.Pitch = this;
	}

	private void OnDestroy()
	{
		if (GameGlobals.Pitch == this)
		{
			GameGlobals.Pitch = null;
		}
	}

	public Vector2 GetGoalLineCenter(bool leftGoal)
	{
		return (leftGoal ? m_leftGoal : m_rightGoal).GoalLineCenterPoint;
	}

	public Vector2 GetPenaltyShotPosition(bool leftGoal)
	{
		return (leftGoal ? m_leftGoal : m_rightGoal).PenaltySpot;
	}

	public Vector2 GetCornerPosition(bool leftSideOfGoal, bool leftGoal)
	{
		return new Vector2(leftSideOfGoal ? m_bounds.xMin : m_bounds.xMax, leftGoal ? m_bounds.yMin : m_bounds.yMax);
	}

	public Vector2 GetGoalAreaCornerPosition(bool leftSideOfGoal, bool leftGoal)
	{
		Rect area = (leftGoal ? m_leftGoal : m_rightGoal).GoalArea;
		// Gives the area corner on its pitch-side edge: yMax for the left goal, yMin for the
		// right.
		return new Vector2(leftSideOfGoal ? area.xMin : area.xMax, leftGoal ? area.yMax : area.yMin);
	}

	public bool IsPointLeftOfGoal(Vector2 point)
	{
		// A point exactly on the centre line counts as not left.
		return point.x < CenterPoint.x;
	}

	public bool IsPointBeyondGoal(Vector2 point, bool leftGoal)
	{
		// A point on the goal line already counts as beyond it.
		return leftGoal ? point.y <= m_bounds.yMin : point.y >= m_bounds.yMax;
	}
}
