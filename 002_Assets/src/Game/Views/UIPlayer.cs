/*
 * Draws one player on screen and keeps the picture in step with the player's simulation state.
 * Each frame, UpdateAll runs four steps in order: it places the sprite at the physics position,
 * snapped to whole pixels; it picks an animation from the facing direction, speed and
 * slide/heading/fall flags, unless an override handler chooses one; it then places and scales the
 * shadow using the animation just chosen, and sets the draw order. Setup must supply the player
 * first, because Update does nothing while it is missing. At setup, clip names from the sprite kit
 * are parsed into EAnimation indices, with goalkeeper clips kept in their own index range. The
 * component also listens for foul and offside events and shows card, offside and injury markers
 * over its own player.
 */
using UnityEngine;
using System;


public class UIPlayer : AnimationController
{
	/// <summary>
	/// The order of the members is load-bearing. Idle, Run, Slide, Fall and Heading each hold eight
	/// entries in EDirection order, so base + (int)direction picks the clip. Dive entries come in
	/// North/South pairs: Mid, Catch, Miss, High, Low. Goal, Jump, BallDive and the East/West pairs
	/// are likewise reached by adding small offsets. Reordering or inserting members breaks
	/// GetAnimation, GetDiveAnimation and every parsed clip index.
	/// </summary>
	public enum EAnimation
	{
		// outfield
		IdleNorth,
		/// <summary>
		/// Values run from 0 (IdleNorth) to 79 (CrouchWest). For example, RunNorth is 8,
		/// GoalIdleNorth is 26, DiveLSMidNorth is 40 and DiveRSMidNorth is 50.
		/// </summary>
		IdleNorthEast,
		IdleEast,
		IdleSouthEast,
		IdleSouth,
		IdleSouthWest,
		IdleWest,
		IdleNorthWest,

		RunNorth,
		RunNorthEast,
		RunEast,
		RunSouthEast,
		RunSouth,
		RunSouthWest,
		RunWest,
		RunNorthWest,

		SlideNorth,
		SlideNorthEast,
		SlideEast,
		SlideSouthEast,
		SlideSouth,
		SlideSouthWest,
		SlideWest,
		SlideNorthWest,

		ThrowInNorth,
		ThrowInSouth,

		// goalie
		GoalIdleNorth,
		GoalIdleSouth,
		GoalRunNorth,
		GoalRunSouth,

		FallNorth,
		FallNorthEast,
		FallEast,
		FallSouthEast,
		FallSouth,
		FallSouthWest,
		FallWest,
		FallNorthWest,

		InjuredEast,
		InjuredWest,

		DiveLSMidNorth,
		DiveLSMidSouth,
		DiveLSCatchNorth,
		DiveLSCatchSouth,
		DiveLSMissNorth,
		DiveLSMissSouth,
		DiveLSHighNorth,
		DiveLSHighSouth,
		DiveLSLowNorth,
		DiveLSLowSouth,
		DiveRSMidNorth,
		DiveRSMidSouth,
		DiveRSCatchNorth,
		DiveRSCatchSouth,
		DiveRSMissNorth,
		DiveRSMissSouth,
		DiveRSHighNorth,
		DiveRSHighSouth,
		DiveRSLowNorth,
		DiveRSLowSouth,
		HoldEast,
		HoldWest,

		HeadingNorth,
		HeadingNorthEast,
		HeadingEast,
		HeadingSouthEast,
		HeadingSouth,
		HeadingSouthWest,
		HeadingWest,
		HeadingNorthWest,
		
		BallDiveMissEast,
		BallDiveCatchEast,
		BallDiveMissWest,
		BallDiveCatchWest,
		
		JumpLSMiss,
		JumpLSCatch,
		JumpRSMiss,
		JumpRSCatch,
		
		CrouchEast,
		CrouchWest,
	}

	/// <summary>
	/// Parsed case-insensitively from the second part of a clip name, so "balldive" or "BallDive"
	/// both match. Invalid is the fallback when parsing fails, and GetAnimation throws for it.
	/// </summary>
	public enum EAnimationGroup
	{
		Invalid,
		Idle,
		Run,
		Slide,
		Throw,
		Goal,
		Fall,
		Injured,
		Dive,
		Hold,
		Heading,
		Jump,
		BallDive,
		Crouch,
	}

	/// <summary>
	/// Same order as each eight-entry block in EAnimation, so (int)direction doubles as the offset
	/// inside a block.
	/// </summary>
	public enum EDirection
	{
		North,
		NorthEast,
		East,
		SouthEast,
		South,
		SouthWest,
		West,
		NorthWest,
	}

	/// <summary>
	/// Crouch is handled before any offset is applied. Mid adds nothing; the others add 2, 4, 6 or
	/// 8 within a side's dive block.
	/// </summary>
	public enum EDiveState
	{
		Crouch,
		OnGroundWithBall,
		OnGroundWithoutBall,
		Low,
		Mid,
		High,
	}

	public enum EJumpState 
	{
		Miss,
		Catch,
	}
	
	public enum EBallDiveState
	{
		Miss,
		Catch,
	}
	
	/// <summary>
	/// Returning true with an animation replaces the state-based choice in UpdateAnimation for that
	/// frame.
	/// </summary>
	public delegate bool AnimationOverrideDelegate(EDirection direction, UIPlayer player, out EAnimation animation);
	public delegate Vector3 AnimationDirectionDelegate();
	public delegate void AnimationCompletedDelegate(EAnimation animation);
	/// <summary>
	/// With several handlers attached, C# takes the return value and out value from the last
	/// handler invoked.
	/// </summary>
	public AnimationOverrideDelegate EventAnimationOverride;
	public AnimationCompletedDelegate EventAnimationCompleted;
	public System.Action EventOnAnimationChanged;
	private AnimationDirectionDelegate OnOverrideDirection;

	public tk2dSprite m_mainSprite;
	public tk2dSprite m_shadowSprite;
	public GameObject m_diveShadowSprite;
	public UIHair m_uihair;
	public tk2dSprite m_hairMainSprite;

	/// <summary>
	/// Compared with the squared velocity, so the speed needed to count as running is about 0.707.
	/// </summary>
	public float m_idleThreshold = 0.5f;
	public float m_dribbleNorthAlpha = 0.5f;
	/// <summary>
	/// Offset for the dive shadow while the goalkeeper is off the ground. UpdateShadow flips its
	/// sign for the right side and for South dives.
	/// </summary>
	public Vector2 m_diveShadowDisplacement = new Vector2(5, 5);

	// REFERENCES
	private Player m_player;
	private Transform m_transform;

	// INTERNAL 
	private EDirection m_lastDirection;
	/// <summary>
	/// Direction used on the previous frame. UpdateAnimation reuses it while the physics is not
	/// interactable, so the player keeps facing the same way.
	/// </summary>
	private EDirection m_lastDirectionSecond;
	private EAnimation m_lastAnimation;
	private bool m_lastRunning;
	private bool m_lastSliding;
	private bool m_lastHeading;
	/// <summary>
	/// Once set, nothing here clears it, so only the first fall while injured plays the Injured
	/// clip; later falls use Fall.
	/// </summary>
	private bool m_gotInjured;
	private bool m_lastFellOver;
	/// <summary>
	/// The index last passed to the base animator, including the goalkeeper prefix described at
	/// GetAnimationIndex.
	/// </summary>
	private int m_currentAnimationID;

	private Material m_playerMaterial;

	private OldDirectionData m_oldDirectionData = new OldDirectionData();
	
	public Material PlayerMaterial
	{
		get
		{
			return m_playerMaterial;
		}
		set
		{
			m_playerMaterial = value;
		}
	}

	public Player Player
	{
		get
		{
			return m_player;
		}
	}

	public tk2dSprite MainSprite
	{
		get
		{
			return m_mainSprite;
		}
	}

	public EAnimation LastAnimation
	{
		get
		{
			return m_lastAnimation;
		}
	}
	
	public bool IsGoalKeeper
	{
		get
		{
			return m_player.IsGoalKeeper;
		}
	}

	public UIHair Hair
	{
		get
		{
			return m_uihair;
		}
	}

	public int CurrentAnimationID
	{
		get
		{
			return m_currentAnimationID;
		}
	}

	public EDirection LastDirection
	{
		get
		{
			return m_lastDirection;
		}
	}
	
	/// <summary>
	/// Assigning null puts the local x axis back along world +y. A non-null callback instead sets
	/// the rotation every frame in UpdateSpritePosition.
	/// </summary>
	public AnimationDirectionDelegate OverrideDirectionCallback
	{
		set
		{
			OnOverrideDirection = value;
			if (OnOverrideDirection == null)
			{
				transform.right = new Vector3(0, 1, 0);
			}
		}
	}

	// PRIVATE
	protected override void Awake()
	{
		// m_transform caches the transform for the per-frame positioning in UpdateSpritePosition.
		base.Awake();
		m_transform = transform;
	}
	
	/// <summary>
	/// Each subscription below removes the handler before adding it. Start runs the same code, and
	/// removing a handler that is not attached does nothing, so the view ends up subscribed exactly
	/// once. This sets the field directly, not through OverrideDirectionCallback, so
	/// transform.right keeps its last value.
	/// </summary>
	void OnEnable()
	{
		DisableMarkers();
		if (m_uihair != null)
		{
			m_uihair.gameObject.SetActive(true);
		}
		m_shadowSprite.gameObject.SetActive(true);
		m_animator.AnimationCompleted += OnAnimationCompleted;
		OnOverrideDirection = null;
		if (GameGlobals.FoulCheck != null)
		{
			GameGlobals.FoulCheck.EventFoulOccurred -= OnFoulOccurred;
			GameGlobals.FoulCheck.EventFoulOccurred += OnFoulOccurred;
		}
		if (GameGlobals.OffsideCheck != null)
		{
			GameGlobals.OffsideCheck.EventOffsideOffense -= OnOffsideOffense;
			GameGlobals.OffsideCheck.EventOffsideOffense += OnOffsideOffense;
		}
	}

	/// <summary>
	/// Errors from hiding hair and shadow are logged instead of thrown, so the event
	/// unsubscriptions below still run.
	/// </summary>
	void OnDisable()
	{
		DisableMarkers();
		try
		{
			if (m_uihair != null)
			{
				m_uihair.gameObject.SetActive(false);
			}
			if (m_shadowSprite != null)
			{
				m_shadowSprite.gameObject.SetActive(false);
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		if (GameGlobals.FoulCheck != null)
		{
			GameGlobals.FoulCheck.EventFoulOccurred -= OnFoulOccurred;
		}
		if (GameGlobals.OffsideCheck != null)
		{
			GameGlobals.OffsideCheck.EventOffsideOffense -= OnOffsideOffense;
		}
		m_animator.AnimationCompleted -= OnAnimationCompleted;
	}
	
	// Use this for initialization
	void Start()
	{
		// Catches the case where FoulCheck or OffsideCheck was still null when OnEnable ran but
		// exists by the time Start runs.
		DisableMarkers();
		if (GameGlobals.FoulCheck != null)
		{
			GameGlobals.FoulCheck.EventFoulOccurred -= OnFoulOccurred;
			GameGlobals.FoulCheck.EventFoulOccurred += OnFoulOccurred;
		}
		if (GameGlobals.OffsideCheck != null)
		{
			GameGlobals.OffsideCheck.EventOffsideOffense -= OnOffsideOffense;
			GameGlobals.OffsideCheck.EventOffsideOffense += OnOffsideOffense;
		}
	}

	void OnDestroy()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// Setup has not supplied a player yet, and every update step reads m_player.
		if (m_player == null) return;
		UpdateAll();
	}
	
	/// <summary>
	/// UpdateSpritePosition reads the m_lastAnimation left by the previous frame. UpdateShadow runs
	/// after UpdateAnimation, so it sees this frame's clip and sprite bounds.
	/// </summary>
	public void UpdateAll()
	{
		UpdateSpritePosition();
		UpdateAnimation();
		UpdateShadow();
		UpdateZOrder();
	}

	/// <summary>
	/// A benched player's sprite stays wherever it was last placed.
	/// </summary>
	public void UpdateSpritePosition()
	{
		if (m_player.IsBenched)
		{
			return;
		}
		float height = m_player.Physics.CurrentPlayerHeight;

		// A diving goalkeeper is drawn at its ground position, with no height lift; the dive
		// shadow offset in UpdateShadow stands in for the height instead.
		var isDiving = m_player.IsGoalKeeper && IsDiveAnimation(m_lastAnimation);
		var pos2D = isDiving ? m_player.Physics.Position : (m_player.Physics.Position + height * m_player.Physics.HeightDisplacementDir);
		
		var pos = (Vector3)MathHelper.ConvertWorldPosToScreen(pos2D);
		// Rounds to the nearest pixel: 12.5 becomes 13, 12.49 becomes 12, and -1.5 becomes -1.
		pos.x = Mathf.Floor(pos.x + 0.5f);
		pos.y = Mathf.Floor(pos.y + 0.5f);
		pos.z = 0f;
		m_transform.localPosition = pos;

		if (OnOverrideDirection != null)
		{
			m_transform.right = OnOverrideDirection();
		}
	}
	
	/// <summary>
	/// Sort order comes from world x. This runs every frame, so it replaces any order set by
	/// SetSpriteLayer.
	/// </summary>
	private void UpdateZOrder()
	{
		m_mainSprite.SortingOrder = MathHelper.CalculateZOrder(m_player.Physics.Position.x);
		m_shadowSprite.SortingOrder = m_mainSprite.SortingOrder;
		m_hairMainSprite.SortingOrder = m_mainSprite.SortingOrder;
	}

	/// <summary>
	/// m_animations is empty only the first time; AnimationNameToIdentifier then builds the
	/// clip-to-index table. Later setups with a new kit only relink the clips.
	/// UpdateAnimation(true) needs m_player already set, and it fires OnAnimationChanged before the
	/// material is assigned.
	/// </summary>
	public void Setup(Player player, SpriteKit spriteKit, Material playerMaterial)
	{
		m_player = player;
		SetAnimationLibrary(spriteKit.AnimationLib);
		if (m_animations.Count == 0)
		{
			PrecacheAnimations(AnimationNameToIdentifier);
		}
		else
		{
			RelinkAnimationClips();
		}
		UpdateAnimation(true);
		
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		sprite.DisregardMaterialUpdate = true;
		m_playerMaterial = playerMaterial;
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.material = playerMaterial;
	}
	
	/// <summary>
	/// Collision point and bounce rectangle depend on the clip name and the current sprite bounds,
	/// so they are refreshed on every clip change. The bounce rect may stay null when the offsetter
	/// supplies none.
	/// </summary>
	void OnAnimationChanged(string animationName)
	{
		if (EventOnAnimationChanged != null)
		{
			EventOnAnimationChanged();
		}
		Rect ? bounceRect = null;
		Vector2 offset = CollisionPointOffsetter.GetOffset(animationName, GetSprite().GetBounds(), out bounceRect);
		if (m_player != null)
		{
			m_player.Physics.UpdateCollisionPointOffset(offset);
			m_player.Physics.SetBounceRect(bounceRect, true);
		}
	}
	
	/// <summary>
	/// The hair is placed one layer above the body, unlike UpdateZOrder, which gives both the same
	/// order.
	/// </summary>
	public void SetSpriteLayer(int layer)
	{
		m_mainSprite.SortingOrder = layer;
		m_hairMainSprite.SortingOrder = layer + 1;
	}

	// STATIC
	public static bool AnimationNameToIdentifier(string animName, AnimationController controller, out int index)
	{
		// Expects names like prefix_group_..._direction. "player_run_ne" gives Run and NorthEast,
		// which is RunNorthEast (9). "goalie_goal_run_s" gives GoalIdleNorth + 2 + 1, which is
		// GoalRunSouth (29), stored as 100029. Only the exact prefix "goalie" marks a goalkeeper
		// clip.
		index = -1;
		string[] comp = animName.Split('_');
		if (comp.Length < 3)
		{
			UnityEngine.Debug.LogError("Animation names must be built with a minimum of 3 parts! Min: prefix_group_direction, current: " + animName);
			return false;
		}
		bool isGoalKeeper = string.Compare(comp[0], "goalie") == 0;
		EAnimationGroup group = GetAnimationGroup(comp[1]);
		EDirection dir = EDirection.East;
		EAnimationGroup subGroup = EAnimationGroup.Invalid;
		// Jump names carry no direction suffix. Any other group reads its direction from the last
		// part, and GetAnimationDirection throws on an unknown suffix instead of returning false.
		if (group != EAnimationGroup.Jump) 
		{
			dir = GetAnimationDirection(comp[comp.Length - 1]);
		}

		if (group == EAnimationGroup.Goal)
		{
			if (comp.Length < 4)
			{
				UnityEngine.Debug.LogError("Goal animations needs to have 4 parts in its animation name!");
				return false;
			}
			subGroup = GetAnimationGroup(comp[2]);
		}

		EAnimation eAnim = EAnimation.IdleEast;
		
		// "goalie_dive_rs_high_n" gives right side and High: DiveRSMidNorth (50) + 6 =
		// DiveRSHighNorth (56). Any fourth part not listed below, such as "mid", keeps Mid. Any
		// side other than "ls" counts as the right side.
		if (group == EAnimationGroup.Dive)
		{
			if (comp.Length < 5)
			{
				UnityEngine.Debug.LogError("Dive animations needs to have 5 parts in its animation name!");
				return false;
			}
			bool isOnLeftSide = string.Compare(comp[2], "ls", true) == 0;
			EDiveState diveState = EDiveState.Mid;
			if (string.Compare(comp[3], "catch", true) == 0)
			{
				diveState = EDiveState.OnGroundWithBall;
			}
			else if (string.Compare(comp[3], "miss", true) == 0)
			{
				diveState = EDiveState.OnGroundWithoutBall;
			}
			else if (string.Compare(comp[3], "high", true) == 0)
			{
				diveState = EDiveState.High;
			}
			else if (string.Compare(comp[3], "low", true) == 0)
			{
				diveState = EDiveState.Low;
			}
			eAnim = GetDiveAnimation(diveState, dir, isOnLeftSide);
		}
		else if (group == EAnimationGroup.Jump)
		{
			if (comp.Length < 4)
			{
				UnityEngine.Debug.LogError("JUMP animations needs to have 4 parts in its animation name!");
				return false;
			}
			// "goalie_jump_ls_miss" gives JumpLSMiss. Any fourth part other than "miss" gives the
			// Catch clip.
			bool isOnLeftSide = string.Compare(comp[2], "ls", true) == 0;
			EJumpState jumpState = EJumpState.Catch;
			if (string.Compare(comp[3], "miss", true) == 0)
			{
				jumpState = EJumpState.Miss;
			}
			eAnim = GetJumpAnimation(jumpState, isOnLeftSide);
		}
		else if (group == EAnimationGroup.BallDive)
		{
			// Side comes from the direction: West selects the West pair, and every other suffix
			// selects East. For example, "goalie_balldive_catch_w" gives BallDiveCatchWest.
			EBallDiveState diveState = EBallDiveState.Catch;
			if (string.Compare(comp[2], "miss", true) == 0)
			{
				diveState = EBallDiveState.Miss;
			}
			eAnim = GetBallDiveAnimation(diveState, dir, dir != EDirection.West);
		}
	 	else
		{
			// An Invalid group from an unparsable name reaches the default case of GetAnimation
			// and throws.
			eAnim = GetAnimation(group, dir, subGroup);
		}

		index = GetAnimationIndex(eAnim, isGoalKeeper);
		UnityEngine.Debug.Log(string.Format("Matched: {0} to: {1} ({2})", animName, ((UIPlayer.EAnimation)index).ToString(), index));
		return true;
	}
	
	/// <summary>
	/// Dive returns InjuredEast at once. BallDive and Jump also yield InjuredEast, and the
	/// adjustment below leaves it unchanged because those groups never match it.
	/// </summary>
	public static EAnimation GetAnimation(EAnimationGroup group, EDirection direction, EAnimationGroup subGroup = EAnimationGroup.Invalid)
	{
		EAnimation eAnim = EAnimation.IdleNorth;
		switch (group)
		{
		case EAnimationGroup.Idle:
			eAnim = EAnimation.IdleNorth + (int)direction;
			break;
		case EAnimationGroup.Run:
			eAnim = EAnimation.RunNorth + (int)direction;
			break;
		case EAnimationGroup.Slide:
			eAnim = EAnimation.SlideNorth + (int)direction;
			break;
		case EAnimationGroup.Fall:
			eAnim = EAnimation.FallNorth + (int)direction;
			break;
		case EAnimationGroup.Heading:
			eAnim = EAnimation.HeadingNorth + (int)direction;
			break;
		case EAnimationGroup.Throw:
			eAnim = EAnimation.ThrowInNorth;
			break;
		case EAnimationGroup.Goal:
			eAnim = EAnimation.GoalIdleNorth;
			break;
		case EAnimationGroup.Injured:
			eAnim = EAnimation.InjuredEast;
			break;
		case EAnimationGroup.Dive:
			// need to pass in more parameters, so pass up
			Debug.LogError("GetAnimation does not support Dive animations, use GetDiveAnimation!");
			return EAnimation.InjuredEast;
		case EAnimationGroup.Hold:
			eAnim = EAnimation.HoldEast;
			break;
		case EAnimationGroup.BallDive:
			Debug.LogError("GetAnimation does not support BallDive animations, use GetBallDiveAnimation!");
			eAnim = EAnimation.InjuredEast;
			break;
		case EAnimationGroup.Jump:
			Debug.LogError("GetAnimation does not support Jump animations, use GetBallDiveAnimation!");
			eAnim = EAnimation.InjuredEast;
			break;
		case EAnimationGroup.Crouch:
			eAnim = EAnimation.CrouchEast;
			break;
		default:
			throw new UnityException("Can not get animation without correct group!");
		}
		// Selects the second member of each two-entry group. Throw is South only, so every other
		// direction gives North. Hold uses West for W, NW and SW. Injured and Crouch use West only
		// for W. Hold with North, for example, stays HoldEast.
		if ((group == EAnimationGroup.Throw && direction == EDirection.South)	||
			(group == EAnimationGroup.Hold && direction == EDirection.West)		||
			(group == EAnimationGroup.Hold && direction == EDirection.NorthWest)||
			(group == EAnimationGroup.Hold && direction == EDirection.SouthWest)||
			(group == EAnimationGroup.Injured && direction == EDirection.West)	||
			(group == EAnimationGroup.Crouch && direction == EDirection.West))
		{
			eAnim += 1;
		}
		else if (group == EAnimationGroup.Goal)
		{
			// Goal with a Run subgroup and South: GoalIdleNorth (26) + 2 + 1 = GoalRunSouth (29).
			if (subGroup == EAnimationGroup.Run)
			{
				eAnim += 2;
			}
			if (direction == EDirection.South)
			{
				eAnim += 1;
			}
		}
		return eAnim;
	}
	
	/// <summary>
	/// Any direction other than South picks the North clip. Example: OnGroundWithoutBall, South,
	/// left side gives 40 + 4 + 1 = 45, DiveLSMissSouth. Crouch skips the offsets entirely: left
	/// side gives CrouchEast, right side gives CrouchWest.
	/// </summary>
	public static EAnimation GetDiveAnimation(EDiveState diveState, EDirection direction, bool isOnLeftSide)
	{
		if (diveState == EDiveState.Crouch)
		{
			return isOnLeftSide ? EAnimation.CrouchEast : EAnimation.CrouchWest;
		}
		EAnimation eAnim = isOnLeftSide ? EAnimation.DiveLSMidNorth : EAnimation.DiveRSMidNorth;
		if (diveState == EDiveState.OnGroundWithBall)
		{
			eAnim += 2;
		}
		else if (diveState == EDiveState.OnGroundWithoutBall)
		{
			eAnim += 4;
		}
		else if (diveState == EDiveState.High)
		{
			eAnim += 6;
		}
		else if (diveState == EDiveState.Low)
		{
			eAnim += 8;
		}

		if (direction == EDirection.South)
		{
			eAnim += 1;
		}
		return eAnim;
	}
	
	public static EAnimation GetJumpAnimation(EJumpState jumpState, bool isOnLeftSide)
	{
		EAnimation eAnim = isOnLeftSide ? EAnimation.JumpLSMiss : EAnimation.JumpRSMiss;
		if (jumpState == EJumpState.Catch)
		{
			eAnim += 1;
		}

		return eAnim;
	}
	
	/// <summary>
	/// Left side selects the East pair; Catch adds one to reach the catch clip of that pair.
	/// </summary>
	public static EAnimation GetBallDiveAnimation(EBallDiveState diveState, EDirection direction, bool isOnLeftSide)
	{
		EAnimation eAnim = isOnLeftSide ? EAnimation.BallDiveMissEast : EAnimation.BallDiveMissWest;
		if (diveState == EBallDiveState.Catch)
		{
			eAnim += 1;
		}
		
		return eAnim;
	}

	/// <summary>
	/// Builds the goalkeeper index by joining digits, not by adding. IdleSouth (4) becomes "10004",
	/// which is 10004, and DiveRSHighNorth (56) becomes 100056. This keeps goalkeeper clips apart
	/// from outfield indices 0 to 79.
	/// </summary>
	private static int GetAnimationIndex(EAnimation animation, bool isGoalKeeper)
	{
		if (isGoalKeeper)
		{
			return Convert.ToInt32(string.Format("{0}{1}", 1000, (int)animation));
		}
		return (int)animation;
	}

	/// <summary>
	/// A name that matches no member is logged and mapped to Invalid rather than thrown.
	/// </summary>
	private static EAnimationGroup GetAnimationGroup(string groupName)
	{
		try
		{
			return (EAnimationGroup)Enum.Parse(typeof(EAnimationGroup), groupName, true);
		}
		catch {}
		UnityEngine.Debug.LogError("Failed to convert: " + groupName + " to valid group!");
		return EAnimationGroup.Invalid;
	}

	/// <summary>
	/// Matching is exact and lowercase, so "N" or "north" throws.
	/// </summary>
	private static EDirection GetAnimationDirection(string directionName)
	{
		switch (directionName)
		{
		case "n":
			return EDirection.North;
		case "ne":
			return EDirection.NorthEast;
		case "e":
			return EDirection.East;
		case "se":
			return EDirection.SouthEast;
		case "s":
			return EDirection.South;
		case "sw":
			return EDirection.SouthWest;
		case "w":
			return EDirection.West;
		case "nw":
			return EDirection.NorthWest;
		}
		throw new UnityException("Failed to convert: " + directionName + " to a valid direction!");
	}
	
	/// <summary>
	/// A null player counts as an outfield player. OnAnimationChanged fires only when the index
	/// actually changes or forceUpdate is set. On failure the stored ID is kept. m_lastAnimation is
	/// not touched here.
	/// </summary>
	public bool PlayAnimation(EAnimation animation, bool forceUpdate = false)
	{
		int index = GetAnimationIndex(animation, m_player != null && m_player.IsGoalKeeper);
		if (base.PlayAnimation(index))
		{
			if (m_currentAnimationID != index || forceUpdate)
			{
				m_currentAnimationID = index;
				OnAnimationChanged(CurrentAnimationName);
			}
			return true;
		}
		return false;
	}

	public void UpdateShadow()
	{
		Bounds bounds = GetSprite().GetBounds();
		float height = m_player.Physics.CurrentPlayerHeight;

		GameObject shadow = null;
		Vector2 offset = Vector2.zero;

		// Example: a displacement of (5,5), right side, South dive, in the air, gives (-5,-5).
		// When grounded the offset stays (0,0), so the flips have no effect.
		if (m_player.IsGoalKeeper && IsDiveAnimation(m_lastAnimation))
		{
			shadow = m_diveShadowSprite;
			m_shadowSprite.gameObject.SetActive(false);

			if (m_player.Physics.CurrentHeightStatus != PlayerMovement.EPlayerHeight.Grounded)
			{
				offset = m_diveShadowDisplacement;
			}
			if (!m_player.IsOnLeftSide)
			{
				offset.x *= -1;
			}
			if (IsDiveSouthAnimation(m_lastAnimation))
			{
				offset.y *= -1;
			}
		}
		else
		{
			shadow = m_shadowSprite.gameObject;
			m_diveShadowSprite.SetActive(false);
		}

		// Only the chosen shadow needs hiding here, because the other one was already turned off
		// above.
		if (m_player.FellOver || m_player.IsSliding)
		{
			shadow.SetActive(false);
			return;
		}

		bool showShadow = true;
		float actualX = bounds.center.x;
		float actualY = 0;
		if (m_player.IsBenched)
		{
			showShadow = false;
		}
		shadow.SetActive(showShadow);
		Vector3 position = new Vector3(actualX, actualY, 0.1f);
		position.x += offset.x;
		position.y += offset.y;

		// The height lift swaps axes: screen x takes the y part of HeightDisplacementDir and
		// screen y takes the x part. The extra 0.1 in z brings the total to 0.2.
		shadow.transform.localPosition = position + new Vector3(m_player.Physics.HeightDisplacementDir.y * height * GameGlobals.ToScreenYFactor, 
		                                                       m_player.Physics.HeightDisplacementDir.x * height * GameGlobals.ToScreenXFactor, 
		                                                     0.1f);
		
		// Height 0 gives scale 1 and height 2 gives 0.6. Height 4 or more stays at 0.2, and
		// negative heights clamp to 1.
		float scale = Mathf.Clamp(1f - height * 0.2f, 0.2f, 1f);
		
		shadow.transform.localScale = new Vector3(scale, scale, scale);
	}
	
	public void UpdateAnimation(bool forced = false)
	{
		Vector2 facingDirection = m_player.FacingDirectionReal;
		// While physics is not interactable, the facing stays as it was unless the player is
		// sliding or heading.
		EDirection currentDirection = m_player.Physics.NotInteractable && !m_player.IsSliding && !m_player.IsHeading ? m_lastDirection : GetDirection(facingDirection);
		
		bool isRunning = m_player.Physics.Velocity.sqrMagnitude > m_idleThreshold;
		bool isSliding = m_player.IsSliding;
		bool isHeading = m_player.IsHeading;
		bool fellOver = m_player.FellOver;
		
		bool updateAnimation = false;
		bool isOverride = false;
		EAnimation animationToPlay = EAnimation.IdleNorth;
		if (EventAnimationOverride != null && EventAnimationOverride(currentDirection, this, out animationToPlay))
		{
			updateAnimation = true;
			isOverride = true;
		}
		
		// An override skips all state logic and leaves the m_last flags unchanged for that frame.
		if (!isOverride)
		{
			// While a slide, fall or heading continues, these returns stop the clip from
			// restarting. They also come before m_lastDirection is updated, and forced does not
			// bypass them. When the flag clears, the else-if branch below picks the next clip.
			if (m_lastSliding == true && m_lastSliding == isSliding)
			{
				return;
			}
			if (m_lastFellOver == true && m_lastFellOver == fellOver)
			{
				return;
			}
			if (m_lastHeading == true && m_lastHeading == isHeading)
			{
				return;
			}
			// The onset of a fall is the only place the Injured clip can be chosen. The running,
			// sliding and heading flags are not saved on this path.
			if (m_lastFellOver != fellOver && fellOver)
			{ 
				if (m_player.IsInjured && !m_gotInjured)
				{
					animationToPlay = GetAnimation(EAnimationGroup.Injured, currentDirection);
					ShowInjuryMarker();
					m_gotInjured = true;
					updateAnimation = true;
				}
				else
				{
					animationToPlay = GetAnimation(EAnimationGroup.Fall, currentDirection);
					updateAnimation = true;
				}
			}
			else if (m_player.IsGoalKeeper || currentDirection != m_lastDirection || m_lastHeading != isHeading || m_lastSliding != isSliding || m_lastRunning != isRunning || m_lastFellOver != fellOver || forced)
			{
				EAnimationGroup group = EAnimationGroup.Idle;
				if (isSliding)
				{
					group = EAnimationGroup.Slide;
				}
				else if (isHeading)
				{
					group = EAnimationGroup.Heading;
				}
				else if (isRunning)
				{
					group = EAnimationGroup.Run;
				}
				else if (fellOver)
				{
					group = EAnimationGroup.Fall;
				}
				animationToPlay = GetAnimation(group, currentDirection);
				updateAnimation = true;
				m_lastRunning = isRunning;
				m_lastSliding = isSliding;
				m_lastHeading = isHeading;
			}
			m_lastFellOver = fellOver;
		}
		
		// Without forced, a choice equal to the current clip is not replayed.
		if (updateAnimation && m_lastAnimation == animationToPlay)
		{
			updateAnimation = false;
		}
		
		wantToPlayAnim = animationToPlay;
		m_lastDirectionSecond = m_lastDirection;
		m_lastDirection = currentDirection;
		// cant just update animation with idle, because then one wont dribble the ball
		if (updateAnimation || forced)
		{
			PlayAnimation(animationToPlay);
			m_lastAnimation = animationToPlay;
		}
	}

	private EAnimation wantToPlayAnim;

	/// <summary>
	/// The frame is rotated against the names: facing -x gives North, +x gives South, +y gives East
	/// and -y gives West. Example: (0.6, 0.8) fails both 0.85 tests, counts as east (0.6 &gt; 0.35)
	/// with a positive y part, and gives SouthEast. A zero vector falls through to West.
	/// </summary>
	public static EDirection GetDirection(Vector2 facingDirection)
	{
		Vector2 nvec = Vector2.up;
		Vector2 evec = Vector2.right;
		float ndotf = Vector2.Dot(facingDirection, nvec);
		float edotf = Vector2.Dot(facingDirection, evec);
		if (Mathf.Abs(edotf) >= 0.85f)
		{
			return edotf < 0 ? EDirection.North : EDirection.South;
		}
		if (Mathf.Abs(ndotf) >= 0.85f)
		{
			return ndotf > 0 ? EDirection.East : EDirection.West;
		}


		bool east = edotf > 0.35f;
		bool west = edotf < -0.35f;

		if (ndotf > 0)
		{
			if (west)
			{
				return EDirection.NorthEast;
			}
			if (east)
			{
				return EDirection.SouthEast;
			}
			return EDirection.East;
		}
		else
		{
			if (west)
			{
				return EDirection.NorthWest;
			}
			if (east)
			{
				return EDirection.SouthWest;
			}
			return EDirection.West;
		}
	}

	private void DisableMarkers()
	{
		if (UIPlayerMarkers.Instance == null)
		{
			return;
		}
		UIPlayerMarkers.Instance.DisableMarkerFor(m_player);
	}

	/// <summary>
	/// OnFoulOccurred filters out NoCard, so any card that is not yellow shows the red marker.
	/// </summary>
	private void ShowCard(FoulCheck.ECardType cardType)
	{
		if (UIPlayerMarkers.Instance == null)
		{
			return;
		}
		if (cardType == FoulCheck.ECardType.YellowCard)
		{
			UIPlayerMarkers.Instance.ShowMarker(UIPlayerMarkers.EType.YellowCard, m_player);
		}
		else
		{
			UIPlayerMarkers.Instance.ShowMarker(UIPlayerMarkers.EType.RedCard, m_player);
		}
	}

	private void ShowInjuryMarker()
	{
		if (UIPlayerMarkers.Instance == null)
		{
			return;
		}
		UIPlayerMarkers.Instance.ShowMarker(UIPlayerMarkers.EType.Injury, m_player);
	}

	private void ShowOffsideMarker()
	{
		if (UIPlayerMarkers.Instance == null)
		{
			return;
		}
		UIPlayerMarkers.Instance.ShowMarker(UIPlayerMarkers.EType.Offside, m_player);
	}

	/// <summary>
	/// Reacts only to fouls by this view's own player that carry a card.
	/// </summary>
	private void OnFoulOccurred(Player penalizedPlayer, Player victim, FoulCheck.EFoulType foulType, FoulCheck.ECardType cardType, Vector2 foulPosition)
	{
		if (penalizedPlayer == m_player && cardType != FoulCheck.ECardType.NoCard)
		{
			ShowCard(cardType);
		}
	}

	private void OnOffsideOffense(Player offsidePlayer, Vector2 offensePosition)
	{
		if (offsidePlayer == m_player)
		{
			ShowOffsideMarker();
		}
	}

	/// <summary>
	/// Passes m_lastAnimation, which only UpdateAnimation sets, not the clip that just finished.
	/// </summary>
	private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (EventAnimationCompleted != null)
		{
			EventAnimationCompleted(m_lastAnimation);
		}
	}

	/// <summary>
	/// True for the twenty entries from DiveLSMidNorth (40) to DiveRSLowSouth (59).
	/// </summary>
	private bool IsDiveAnimation(EAnimation animation)
	{
		if (animation == EAnimation.DiveLSCatchNorth	||
		    animation == EAnimation.DiveLSCatchSouth	||
		    animation == EAnimation.DiveLSMidNorth		||
		    animation == EAnimation.DiveLSMidSouth		||
		    animation == EAnimation.DiveLSMissNorth	||
		    animation == EAnimation.DiveLSMissSouth	||
		    animation == EAnimation.DiveLSHighNorth	||
		    animation == EAnimation.DiveLSHighSouth	||
		    animation == EAnimation.DiveLSLowNorth		||
		    animation == EAnimation.DiveLSLowSouth)
		{
			return true;
		}
		else if (animation == EAnimation.DiveRSCatchNorth	||
		         animation == EAnimation.DiveRSCatchSouth	||
		         animation == EAnimation.DiveRSMidNorth		||
		         animation == EAnimation.DiveRSMidSouth		||
		         animation == EAnimation.DiveRSMissNorth	||
		         animation == EAnimation.DiveRSMissSouth	||
		         animation == EAnimation.DiveRSHighNorth	||
		         animation == EAnimation.DiveRSHighSouth	||
		         animation == EAnimation.DiveRSLowNorth		||
		         animation == EAnimation.DiveRSLowSouth)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True for the South half of each dive pair, which is the odd values from 41 to 59.
	/// </summary>
	private bool IsDiveSouthAnimation(EAnimation animation)
	{
		if (animation == EAnimation.DiveLSCatchSouth	||
		    animation == EAnimation.DiveLSMidSouth		||
		    animation == EAnimation.DiveLSMissSouth	||
		    animation == EAnimation.DiveLSHighSouth	||
		    animation == EAnimation.DiveLSLowSouth)
		{
			return true;
		}
		else if (animation == EAnimation.DiveRSCatchSouth	||
		         animation == EAnimation.DiveRSMidSouth	  ||
		         animation == EAnimation.DiveRSMissSouth  ||
		         animation == EAnimation.DiveRSHighSouth  ||
		         animation == EAnimation.DiveRSLowSouth)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Catch and Miss dive clips, which GetDiveAnimation selects for OnGroundWithBall and
	/// OnGroundWithoutBall.
	/// </summary>
	private bool IsDiveGroundAnimation(EAnimation animation)
	{
		if (animation == EAnimation.DiveLSCatchNorth	||
		   animation == EAnimation.DiveLSCatchSouth	||
		    animation == EAnimation.DiveLSMissNorth	||
		    animation == EAnimation.DiveLSMissSouth)		
		{
			return true;
		}
		else if (animation == EAnimation.DiveRSCatchNorth	||
		        animation == EAnimation.DiveRSCatchSouth	||
		         animation == EAnimation.DiveRSMissNorth	||
		         animation == EAnimation.DiveRSMissSouth)
		{
			return true;
		}
		return false;
	}
}
