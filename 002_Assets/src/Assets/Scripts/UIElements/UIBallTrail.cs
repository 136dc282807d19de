/*
 * Shows a TrailRenderer behind shots and passes and ends it after the renderer's own trail time,
 * on a bounce, on a new possessor or when the ball stops. While the trail is on, a spinning ball
 * fades its tint towards the aftertouch colour. Shot and pass handlers stay subscribed from Awake
 * to OnDestroy; bounce and possession handlers only while enabled.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TrailRenderer))]
public class UIBallTrail : MonoBehaviour
{
    public Ball                 m_ball;
    public Color                m_trailNormalTint = Color.white;
    public Color                m_trailAftertouchTint = Color.blue;

    private TrailRenderer       m_trailRenderer;
    private float               m_fadeTime = 0.3f;
    private float               m_tintTime = 0.3f;
    private float               m_trailCounter;
    private bool                m_trailIsEnabled;
    private bool                m_isTinted;
    private float               m_tintTimer;

    //----------------------------------------

    //----------------------------------------

    private void Awake()
    {
        m_trailRenderer = GetComponent<TrailRenderer>();

        // The renderer's configured time is both the display duration and the value restored after
        // StopTrail shrinks it.
        m_fadeTime = m_trailRenderer.time;
        m_trailRenderer.enabled = false;

        Ball.EventBallShot += OnBallShot;
        Ball.EventBallPassed += OnBallPassed;
    }

    private void OnEnable()
    {
        Ball.EventBallBounced += OnBallBounce;
        Ball.EventBallPossessionChanged += OnBallPossessionChanged;
    }

    private void OnDisable()
    {
        Ball.EventBallBounced -= OnBallBounce;
        Ball.EventBallPossessionChanged -= OnBallPossessionChanged;

        // Stopping coroutines mid-fade would leave a shortened time, so it is restored here.
        StopAllCoroutines();
        m_trailRenderer.time = m_fadeTime;
        m_trailRenderer.enabled = false;
        m_trailIsEnabled = false;
    }

    private void OnDestroy()
    {
        Ball.EventBallShot -= OnBallShot;
        Ball.EventBallPassed -= OnBallPassed;
    }

    private void Update()
    {
        if (m_trailIsEnabled)
        {
            m_trailCounter += Time.deltaTime;
            // The counter runs from the last EnableTrail; the trail ends once it reaches
            // m_fadeTime, or when the ball stops or is held.
            if (m_trailCounter >= m_fadeTime || m_ball.IsStill2D
                || m_ball.PlayerInPossession != null)
            {
                DisableTrail();
            }
            else if (!m_isTinted && m_ball.IsSpinning)
            {
                // Tinting starts at most once per EnableTrail, since m_isTinted is reset only
                // there.
                StartCoroutine(TintTrail());
            }
        }
        else if (m_trailRenderer.enabled && m_ball.IsStill2D)
        {
            m_trailRenderer.enabled = false;
        }
    }

    public void EnableTrail(float trailDuration)
    {
        if (!m_trailIsEnabled)
        {
            m_trailRenderer.enabled = true;
            m_trailIsEnabled = true;
        }

        m_trailCounter = 0.0f;
        // Each enable resets the tint to normal so a previous aftertouch colour does not carry
        // over.
        m_trailRenderer.material.SetColor("_TintColor", m_trailNormalTint);
        m_isTinted = false;
    }

    public void DisableTrail()
    {
        if (m_trailIsEnabled)
        {
            m_trailIsEnabled = false;
            m_trailCounter = 0.0f;

            // Coroutines cannot start on an inactive object, so the trail is reset directly
            // instead.
            if (gameObject.activeSelf)
            {
                StartCoroutine(StopTrail());
            }
            else
            {
                m_trailRenderer.time = m_fadeTime;
                m_trailRenderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Shortens the trail by one frame's time each frame until it is gone; with 0.3 at 60 fps that
    /// takes about 18 frames. It stops early if the object goes inactive or the ball stops, then
    /// restores the time and hides the renderer.
    /// </summary>
    private IEnumerator StopTrail()
    {
        while (m_trailRenderer.time > 0.0f)
        {
            if (!gameObject.activeSelf)
            {
                break;
            }

            if (Ball.Instance.IsStill2D)
            {
                break;
            }

            m_trailRenderer.time -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        m_trailRenderer.time = m_fadeTime;
        m_trailRenderer.enabled = false;
    }

    private IEnumerator TintTrail()
    {
        m_isTinted = true;
        m_tintTimer = 0.0f;
        while (m_trailRenderer.enabled && m_tintTimer < m_tintTime)
        {
            m_tintTimer += Time.deltaTime;
            // The colour blends linearly; halfway through m_tintTime it is half normal, half
            // aftertouch.
            Color lerpedColor = Color.Lerp(m_trailNormalTint, m_trailAftertouchTint, m_tintTimer / m_tintTime);

            m_trailRenderer.material.SetColor("_TintColor", lerpedColor);
            yield return null;
        }
    }

    private void OnBallShot(Player player, Vector2 ballPosition, Vector2 direction, float force)
    {
        EnableTrail(3.0f);
    }

    private void OnBallPassed(Player from, Player to, Vector2? passDestination)
    {
        // The pass vector goes to the given destination or else the receiver; the force is for the
        // full distance, and the time is to 85% of it, so a 20-unit pass is timed to a point 17
        // units out.
        Vector2 passing = ((passDestination != null) ? passDestination.Value : to.Physics.Position) - from.Physics.Position;
        float passForce = m_ball.ForceToCoverDistance(passing.magnitude, m_ball.Friction);
        float neededTime = m_ball.TimeToCoverDistance(from.Physics.Position + passing.normalized * (passing.magnitude * 0.85f), passForce, false);

        EnableTrail(neededTime);
    }

    /// <summary>
    /// Any bounce ends an active trail.
    /// </summary>
    private void OnBallBounce()
    {
        if (m_trailIsEnabled)
        {
            DisableTrail();
        }
    }

    private void OnBallPossessionChanged(Player player, Player previousPlayer)
    {
        if (m_trailIsEnabled && player != null)
        {
            DisableTrail();
        }
    }
}
