/*
 * Holds a stadium section's entry flag and side, and owns at most one crowd sprite placed under
 * its seat parent.
 */
using UnityEngine;

public class StadiumSection : MonoBehaviour
{
    public bool m_isEntry = false;
    public Transform m_seatParent = null;

    public enum ESide
    {
        North,
        South,
        East,
        West
    }

    private tk2dSprite m_currentSeatSprite = null;

    public bool IsEntry
    {
        get { return m_isEntry; }
    }

    public ESide Side { get; set; }

    /// <summary>
    /// Destroys the previous sprite's GameObject before taking the new one, which is reparented
    /// with a reset local transform; passing null just removes the current sprite.
    /// </summary>
    public void AddCrowdSeatSprite(tk2dSprite crowdSprite)
    {
        // Destroy current crowd seat sprite
        if (m_currentSeatSprite != null)
        {
            Destroy(m_currentSeatSprite.gameObject);
            m_currentSeatSprite = null;
        }

        m_currentSeatSprite = crowdSprite;
        if (m_currentSeatSprite != null)
        {
            m_currentSeatSprite.transform.parent = m_seatParent;
            m_currentSeatSprite.transform.localPosition = Vector3.zero;
            m_currentSeatSprite.transform.localRotation = Quaternion.identity;
            m_currentSeatSprite.transform.localScale = Vector3.one;
        }
    }
}
