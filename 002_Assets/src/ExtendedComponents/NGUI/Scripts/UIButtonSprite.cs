/*
 * On click, shows the click sprite for m_clickShowTime seconds and then restores the normal one.
 * Only after that does it tell an attached DelayedButtonSend that the click may be sent. The
 * object stays registered with that component while it is enabled.
 */
using UnityEngine;
using System.Collections;

/**
 * UI BUTTON SPRITE
 * 
 * World: 2d menu 
 * Player: 2d menu
 * 
 */

public class UIButtonSprite : MonoBehaviour
{
    public UISprite m_sprite = null;

    public string m_nameNormal = string.Empty;
    public string m_nameClick = string.Empty;

    public float m_clickShowTime = 1.0f;

    private DelayedButtonSend m_sendComponent = null;

    private void OnClick()
    {
        StartCoroutine(ChangeSpriteRoutine( m_nameClick, m_nameNormal, m_clickShowTime));
    }

    private void OnEnable()
    {
        if(m_sendComponent == null)
        {
            m_sendComponent = GetComponent<DelayedButtonSend>();
        }

        // Resetting here keeps the button from reappearing with the click image if it was hidden
        // partway through a click.
        m_sprite.spriteName = m_nameNormal;

        if(m_sendComponent != null)
        {
            m_sendComponent.Register(gameObject);
        }
    }

    private void OnDisable()
    {
        if(m_sendComponent != null)
        {
            m_sendComponent.Unregister(gameObject);
        }
    }

    private IEnumerator ChangeSpriteRoutine(string fromSprite, string toSprite, float delay)
    {
        m_sprite.spriteName = fromSprite;
        yield return new WaitForSeconds(delay);
        m_sprite.spriteName = toSprite;

        if(m_sendComponent != null)
        {
            // Sending waits until the click image has finished, so the action follows the visual
            // feedback.
            m_sendComponent.ReadyForSend(gameObject, null);
        }
    }
}
