/*
 * Shows the swap button's state: SetActive and SetInactive switch its colour and IsActive, while
 * StartBounce and StopBounce pulse its scale with an NGUI TweenScale.
 */
using UnityEngine;

/// <summary>
/// The swap button of the formation screens: dimmed until a player is picked, bouncing while it waits for the second.
/// </summary>
public class UIFormationSwapButton : MonoBehaviour
{
    public UISprite m_sprite;
    public Color m_activeColor = Color.white;
    public Color m_inactiveColor = new Color(1f, 1f, 1f, 0.4f);
    public float m_bounceScale = 1.15f;
    public float m_bounceTime = 0.4f;

    public bool IsActive { get; private set; }

    public void SetActive()
    {
        IsActive = true;
        SetColor(m_activeColor);
    }

    public void SetInactive()
    {
        IsActive = false;
        // Stopping the bounce first leaves a dimmed button at its normal size instead of frozen
        // mid-pulse.
        StopBounce();
        SetColor(m_inactiveColor);
    }

    public void StartBounce()
    {
        TweenScale tween = TweenScale.Begin(gameObject, m_bounceTime, Vector3.one, Vector3.one * m_bounceScale);
        // PingPong runs the scale from one to m_bounceScale and back repeatedly, e.g. 1 to 1.15
        // over 0.4 seconds each way.
        tween.style = UITweener.Style.PingPong;
    }

    public void StopBounce()
    {
        TweenScale tween = GetComponent<TweenScale>();
        if (tween != null)
        {
            tween.enabled = false;
        }
        // Disabling the tween leaves the scale wherever it stopped, so the scale is reset to one
        // here.
        transform.localScale = Vector3.one;
    }

    private void SetColor(Color color)
    {
        if (m_sprite != null)
        {
            m_sprite.color = color;
        }
    }
}
