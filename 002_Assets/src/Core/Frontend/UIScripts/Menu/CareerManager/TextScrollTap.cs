/*
 * Makes a text scroll advance on tap: it clears the scroll's show time, pauses the scroll whenever
 * it starts, and resumes it when NGUI sends the OnClick message.
 */
using UnityEngine;

public class TextScrollTap : MonoBehaviour
{
    public TextScroll m_scroll;

    private bool m_clicked = false;

    private void Awake()
    {
        if (m_scroll == null)
            m_scroll = GetComponent<TextScroll>();

        if (m_scroll == null)
        {
            Debug.LogError("Failed to find TextScroll!");
            Destroy(this);
            return;
        }

        m_scroll.OnStart += OnScrollStart;
        m_scroll.m_showTime = 0;
    }

    private void OnScrollStart(TextScroll s)
    {
        m_scroll.PauseScroll = true;
    }

    private void OnClick()
    {
        m_scroll.PauseScroll = false;
    }
}
