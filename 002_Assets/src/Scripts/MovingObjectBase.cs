using UnityEngine;

/// <summary>
/// Base class for all objects that algorithmically move around,
/// contains base variables for positioning and velocity.
/// </summary>
public abstract class MovingObjectBase : MonoBehaviour
{
    // The objects friction
    public float m_friction;

    // Bounding box width used for culling
    public float m_boundingBoxWidth = 5f;

    // Bounding box height used for culling
    public float m_boundingBoxHeight = 5f;

    // Offset for the sprite gameobject
    public Vector2 m_spriteOffset = Vector2.zero;

    // The minimum velocity in any direction for the object to keep moving
    protected float m_minVelocity;

    // Offset for when objects collision circle is not directly on the gameobjects transform.position
    protected Vector2 m_collisionOffset = Vector2.zero;

    // Radius of the objects collision circle
    protected float m_radius;

    // The direction to move the sprite plane on when doing height movement from left side-view to right-side-view
    protected Vector2 m_heightDisplacementDir = new Vector2(-1, 0);

    // Vector that does position tracking that's not .transform.position
    protected Vector2 m_position = Vector2.zero;

    // Velocity vector
    protected Vector2 m_velocity = Vector2.zero;

    // Vector used to know where a collision occurred
    protected Vector2 m_collisionPoint = Vector2.zero;

    // Rect used to reflect off of when hitting goal/walls etc
    protected Rect? m_bounceRect = null;

    // Implementation for setting basic properties
    protected abstract void SetupBaseMembers();

    // To know wether you can interact with this object or not
    public abstract bool NotInteractable { get; }

    /// <summary>
    /// X and Y position of the object, based on its position in, but
    /// not correlated to the transform.position.
    /// Starts at position zero an is updated by the UpdatePosition method.
    /// </summary>
    public Vector2 Position { get { return m_position; } }

    /// <summary>
    /// The current velocity of the object in x and y direction. X is playing direction,
    /// Y goes to the sky (height).
    /// </summary>
    public Vector2 Velocity { get { return m_velocity; } set { m_velocity = value; } }

    /// <summary>
    /// X and Y position where the previous collision occurred.
    /// </summary>
    public Vector2 CollisionPoint { get { return m_collisionPoint; } }

    /// <summary>
    /// Bouding rectangle for the sprite, used for culling.
    /// </summary>
    public Rect BoundingRect
    {
        // The origin is the position minus the sprite offset, and the size comes from the box
        // fields. Example: position (10, 2), offset (1, 0.5) and a 5 by 5 box give a rect at (9,
        // 1.5) sized 5 by 5.
        get { return new Rect(m_position.x - m_spriteOffset.x, m_position.y - m_spriteOffset.y, m_boundingBoxWidth, m_boundingBoxHeight); }
    }

    /// <summary>
    /// The direction to move the sprite plane on when doing height movement from left side-view to right-side-view.
    /// </summary>
    public Vector2 HeightDisplacementDir { get { return m_heightDisplacementDir; } }

    public virtual float Radius
    {
        get { return m_radius; }
        set { m_radius = value; }
    }

    /// <summary>
    /// Gets the objects friction.
    /// </summary>
    public float Friction { get { return m_friction; } }

    /// <summary>
    /// If this object has a bouncing rect this is returned.
    /// </summary>
    public Rect? BounceRect { get { return m_bounceRect; } }

    /// <summary>
    /// Gets the bounce rect with information about position properly inserted
    /// If the object has no bounce rect, this returns an empty rect.
    /// </summary>
    public virtual Rect GetPositionedRect()
    {

        // The stored bounce rect is relative to m_position. Example: position (10, 2) with bounce
        // rect (-1, 0, 2, 3) gives (9, 2, 2, 3).
        Rect returnRect;
        if (m_bounceRect != null)
        {
            returnRect = m_bounceRect.Value;
            returnRect.x = m_position.x + m_bounceRect.Value.x;
            returnRect.y = m_position.y + m_bounceRect.Value.y;
        }
        else
        {
            returnRect = new Rect();
        }
        return returnRect;
    }

    protected virtual void Start()
    {
        SetupBaseMembers();
    }

    protected virtual void Update()
    {
        // Velocity is updated first, so this frame's friction already affects this frame's
        // movement.
        UpdateVelocity();
        UpdatePosition();

        // The collision point is basically where this object should be when it enters
        // a collision.
        m_collisionPoint = m_position + m_collisionOffset;

        if (m_bounceRect != null)
        {
            DebugUtility.DrawRect(GetPositionedRect(), Color.green, true);
        }
    }

    /// <summary>
    /// Null clears the rect. TransformDirection applies rotation only, not scale or translation.
    /// The result is stored once, so later rotation of the transform does not update it. A flip can
    /// make width or height negative: 180° about Y turns width 2 into -2.
    /// </summary>
    public void SetBounceRect(Rect? bounceRect, bool transformDirection = true)
    {
       // Using TransformDirection for the bounce rect, to get it correct and facing
       // after the perspective flips things around in-game.

        m_bounceRect = bounceRect;
        if (transformDirection && m_bounceRect != null)
        {
            Vector2 pos = new Vector2(m_bounceRect.Value.x, m_bounceRect.Value.y);
            pos = transform.TransformDirection(pos);
            Vector2 width = new Vector2(m_bounceRect.Value.width, m_bounceRect.Value.height);
            width = transform.TransformDirection(width);
            m_bounceRect = new Rect(pos.x, pos.y, width.x, width.y);
        }
    }

    /// <summary>
    /// Updates the object position, based on current velocity.
    /// </summary>
    protected virtual void UpdatePosition()
    {
        // Moves m_position only; the transform is not touched here.
        m_position += m_velocity*Time.smoothDeltaTime;
    }

    /// <summary>
    /// Updates the object velocity, taking friction into account.
    /// </summary>
    protected virtual void UpdateVelocity()
    {
        // Friction is added along the direction of travel, so it must be negative to slow the
        // object. Example: velocity (4, 0), friction -2 and a step of 0.5 give (3, 0). At or below
        // m_minVelocity the object stops dead.
        bool areWeMoving = m_velocity.magnitude > m_minVelocity;
        if (areWeMoving)
        {
            m_velocity += m_velocity.normalized * m_friction * Time.smoothDeltaTime;
        }
        else
        {
            m_velocity = Vector3.zero;
        }
    }
    
}
