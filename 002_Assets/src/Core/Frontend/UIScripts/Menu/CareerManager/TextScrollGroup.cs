/*
 * Plays a set of text scrolls one at a time, in turn. Each scroll's start and end events pause it
 * unless it is the current scroll starting for the first time. Each frame, once every scroll is
 * paused, the next non-idle scroll from the current index is unpaused and the index moves on.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextScrollGroup : MonoBehaviour
{
    public TextScroll[] m_scrolls;
    private int m_currentIndex = 0;
	public bool m_autoPlay = true;
    private List<TextScroll> m_initialCheck = new List<TextScroll>();

    private void Start()
    {
        foreach (TextScroll scroll in m_scrolls) {
            scroll.OnStart += OnScrollStart;
            scroll.OnEnd += OnScrollEnd;
        }
    }
    /// <summary>
    /// Disabling restarts the cycle from the first scroll.
    /// </summary>
    private void OnDisable()
    {
        m_currentIndex = 0;
    }
    private void Update()
    {
		if (m_autoPlay == false)
			return;

        // A scroll that is still running means one is already playing, so nothing new starts this
        // frame.
        foreach (TextScroll scroll in m_scrolls) {
            if (!scroll.PauseScroll) {
                return;
            }
        }

        TextScroll scrollToPlay = m_scrolls[m_currentIndex];
        int totalItr = m_scrolls.Length;

        // Each scroll is checked at most once; with three scrolls all idle, the index wraps back
        // to where it began and the method returns.
        while (scrollToPlay.IsIdle) {
            if (m_currentIndex + 1 >= m_scrolls.Length) m_currentIndex = 0;
            else                                        m_currentIndex++;

            scrollToPlay = m_scrolls[m_currentIndex];
            totalItr--;
            if (totalItr == 0)
                return;
        }

        scrollToPlay.PauseScroll = false;

        m_currentIndex++;
        if (m_currentIndex >= m_scrolls.Length) m_currentIndex = 0;
    }

    private void OnScrollStart(TextScroll scroll)
    {
        if (scroll != m_scrolls[m_currentIndex] || scroll.HasScrolled) {
            scroll.PauseScroll = true;
        }
    }
    private void OnScrollEnd(TextScroll scroll)
    {
        scroll.PauseScroll = true;
    }

    private int GetIndex(TextScroll scroll)
    {
        for (int i = 0; i < m_scrolls.Length; ++i) {
            if (m_scrolls[i] == scroll) {
                return i;
            }
        }
        return -1;
    }
}
