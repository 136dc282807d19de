/*
 * Base for the tutorial hand animations: Play shows the given text on m_infoLabel, while Setup and
 * Stop do nothing here.
 */
using UnityEngine;

public class TutorialHandAnimation : MonoBehaviour
{
    public UILabel m_infoLabel = null;

    public virtual void Setup()
    {

    }

    public virtual void Play(string text)
    {
        m_infoLabel.text = text;
    }

    public virtual void Stop()
    {

    }
}
