/*
 * Draws the ball sprite each frame at the ball's ground collision point in screen space, sets the
 * spin animation speed from ball speed and moves the shadow by the ball's height. In LateUpdate it
 * picks a sorting order from possession, the goal state in GameGlobals.BallOut, height, or x
 * position. Speed and height are cached so the animation and shadow are only touched when they
 * change.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class UIBall : MonoBehaviour
{
    public Ball         m_ball;
    public float        m_minFPS;
    public float        m_maxFPS = 10.0f;
    public float        m_maxVelocity = 10.0f;
    public float        m_minHeight = 0.15f;
    public GameObject   m_shadow;
    public float        m_shadowZ = 0.1f;
    public float        m_topLayerValue = -1.2f;

    private tk2dSprite              m_sprite;
    private tk2dSpriteAnimator      m_spriteAnim;
    private float                   m_lastKnownVelocity;
    private float                   m_lastKnowHeight;
    private float                   m_toScreenX;
    private float                   m_toScreenY;

    //---------------------------------------------

    //---------------------------------------------

    private void Awake()
    {
        m_spriteAnim = GetComponent<tk2dSpriteAnimator>();
        m_sprite = GetComponent<tk2dSprite>();

        // Squared once because it is compared with Velocity.sqrMagnitude; 10 becomes 100.
        m_maxVelocity *= m_maxVelocity;
    }

    private void Start()
    {
        m_toScreenX = GameGlobals.ToScreenXFactor;
        m_toScreenY = GameGlobals.ToScreenYFactor;
    }

    private void OnEnable()
    {
        // Playing and pausing at zero fps leaves the clip stopped on its first frame.
        m_spriteAnim.ClipFps = 0;
        m_spriteAnim.Play();
        m_spriteAnim.Pause();

        // Skipped until the ball and pitch exist, since positioning needs both.
        if (Ball.HasInstance && GameGlobals.Pitch != null)
        {
            UpdateBallPosition();
        }
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        UpdateBallPosition();
    }

    private void LateUpdate()
    {
        UpdateZOrder();
    }

    private void UpdateBallPosition()
    {
        transform.localPosition = MathHelper.ConvertWorldPosToScreen(m_ball.CollisionPoint);

        float velocity = m_ball.Velocity.sqrMagnitude;
        if (!Mathf.Approximately(velocity, m_lastKnownVelocity))
        {
            // Squared speed maps linearly to fps; with min 0, max 10 and m_maxVelocity 100, a
            // speed of 5 gives 25/100 = 0.25 and 2.5 fps. Results at or below 0.1 pause the clip.
            float lerpedFPS = Mathf.Lerp(m_minFPS, m_maxFPS, Mathf.Clamp01(velocity / m_maxVelocity));
            if (lerpedFPS <= 0.1)
            {
                m_spriteAnim.Pause();
            }
            else
            {
                m_spriteAnim.ClipFps = lerpedFPS;
                if (m_spriteAnim.Paused)
                {
                    m_spriteAnim.Resume();
                }
            }

            m_lastKnownVelocity = velocity;
        }

        float height = m_ball.Height;
        if (!Mathf.Approximately(height, m_lastKnowHeight))
        {
            // The shadow sits opposite HeightDisplacementDir, scaled to screen units, and never
            // closer than m_minHeight so it stays visible on the ground.
            float loweredHeight = Mathf.Max(height, m_minHeight);
            m_shadow.transform.localPosition = new Vector3(-m_ball.HeightDisplacementDir.x * loweredHeight * m_toScreenX, 
                                                           -m_ball.HeightDisplacementDir.y * loweredHeight * m_toScreenY, 
                                                           m_shadowZ);
            
            m_lastKnowHeight = height;
        }
    }

    private void UpdateZOrder()
    {
        bool hasOrder = false;

        if (m_ball.PlayerInPossession != null)
        {
            //! Controller/Host has ball.

            UIPlayer uiPlayer = m_ball.PlayerInPossession.PlayerUI;
            UIPlayer.EDirection dir = uiPlayer.LastDirection;

            // A held ball sorts one below its player's sprite when facing South, NorthWest or
            // NorthEast, and one above otherwise.
            m_sprite.SortingOrder = uiPlayer.MainSprite.SortingOrder
                + ((dir == UIPlayer.EDirection.South || dir == UIPlayer.EDirection.NorthWest || dir == UIPlayer.EDirection.NorthEast) ? -1 : 1);

            hasOrder = true;
        }

        if (!hasOrder)
        {
            // A ball in the goal gets order 0, a ball above InAirHeight gets 200, and any other
            // ball sorts by its ground x.
            if (GameGlobals.BallOut.BallIsInGoal)
            {
                //! Always in front.
                m_sprite.SortingOrder = 0;
            }
            else if (m_ball.Height > m_ball.InAirHeight)
            {
                //! Always on top.
                m_sprite.SortingOrder = 200;
            }
            else
            {
                //! Sort based on X-position.
                m_sprite.SortingOrder = MathHelper.CalculateZOrder(m_ball.CollisionPoint.x);
            }
        }
    }
}
