/*
 * Provides on-screen debug output: a rolling text log plus four single-line labels, reached
 * through static Log methods that route to the one instance registered in Start. Start also hooks
 * ball possession changes, so Update can track the highest ball height reached while nobody holds
 * the ball; the height resets to zero when a player gains possession. Log calls made before Start
 * are dropped because the queue does not exist yet.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameDebug : MonoBehaviour
{
    private static GameDebug m_this = null;

    public GUIText m_playerText;
    public GUIText m_logText;
    public UILabel m_logLabel1;
    public UILabel m_logLabel2;
    public UILabel m_logLabel3;
    public UILabel m_logLabel4;

    private Player m_currentPlayer;
    private float m_topHeight;

    /// <summary>
    /// Sets the maximum number of messages kept; CheckQueueLength discards the oldest first.
    /// </summary>
    public int m_logRows = 7;
    private static Queue<string> s_logQueue;

    private void Start()
    {
        s_logQueue = new Queue<string>();
        m_this = this;
        Ball.EventBallPossessionChanged += OnBallPossessionChanged;
    }

    private void OnBallPossessionChanged(Player obj, Player previous)
    {
        m_currentPlayer = obj;
        if (m_currentPlayer != null)
        {
            m_topHeight = 0;
        }
    }

    private void Update()
    {
        if (m_currentPlayer == null && Ball.Instance.Height > m_topHeight)
        {
            m_topHeight = Ball.Instance.Height;
        }
    }

    private void UpdatePlayerText()
    {
        if (m_playerText != null)
        {
            if (m_currentPlayer != null && Ball.Instance.PlayerInPossession != null)
            {
                m_playerText.text = "Player: " + Ball.Instance.PlayerInPossession.PlayerName;
                m_playerText.text += "\nMove speed: " + Ball.Instance.PlayerInPossession.MoveSpeedSkill;
                m_playerText.text += "\nTechnique: " + Ball.Instance.PlayerInPossession.TechniqueSkill;
                m_playerText.text += "\nShoot skill: " + Ball.Instance.PlayerInPossession.ShootSkill;
                m_playerText.text += "\nPass skill: " + Ball.Instance.PlayerInPossession.PassSkill;
                m_playerText.text += "\nTackle skill: " + Ball.Instance.PlayerInPossession.TacklingSkill;
                m_playerText.text += "\nStrength skill: " + Ball.Instance.PlayerInPossession.StrengthSkill;
            }
        }
    }

    public void UpdateLogText()
    {
        if (s_logQueue == null || s_logQueue.Count == 0)
        {
            return;
        }

        // Rebuilds the whole text from the queue on every call, oldest message first, one per
        // line.
        string[] messages = s_logQueue.ToArray();
        m_logText.text = messages[0];
        for (int i = 1; i < messages.Length; i++)
        {
            m_logText.text += "\n" + messages[i];
        }
    }

    public static void Log(string logString)
    {
        if (s_logQueue == null)
        {
            return;
        }

        // Enqueues, trims, then redraws. With m_logRows at 7, the eighth message pushes out the
        // first before the rebuild, so the text shows messages two to eight.
        s_logQueue.Enqueue(logString);
        m_this.CheckQueueLength();
        m_this.UpdateLogText();
    }

    /// <summary>
    /// Replaces the text of one of the four labels. Numbers outside 1 to 4 and unassigned labels
    /// are ignored. Unlike the queued Log, it relies on m_this already being set.
    /// </summary>
    public static void Log(string logString, int label)
    {
        switch (label)
        {
            case 1:
                if (m_this.m_logLabel1 != null)
                {
                    m_this.m_logLabel1.text = logString;
                }
                break;

            case 2:
                if (m_this.m_logLabel2 != null)
                {
                    m_this.m_logLabel2.text = logString;
                }
                break;

            case 3:
                if (m_this.m_logLabel3 != null)
                {
                    m_this.m_logLabel3.text = logString;
                }
                break;

            case 4:
                if (m_this.m_logLabel4 != null)
                {
                    m_this.m_logLabel4.text = logString;
                }
                break;
        }
    }

    public void CheckQueueLength()
    {
        while (s_logQueue.Count > m_logRows)
        {
            s_logQueue.Dequeue();
        }
    }
}
