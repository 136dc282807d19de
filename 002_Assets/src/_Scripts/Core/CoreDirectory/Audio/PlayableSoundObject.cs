/*
 * Holds playback settings for one sound on a scene object and forwards play, stop, pause, resume,
 * fade and volume requests to the shared SoundManager. The manager does the actual playback on
 * pooled clips and finds them by comparing against this object. Before each request,
 * CanUseAudioClip checks that a clip is assigned and that a manager reference can be found; if
 * either check fails it logs an error and nothing happens. The manager is looked up in Start and
 * again lazily on first use, so a manager created after this object is still found.
 */
using UnityEngine;

public class PlayableSoundObject : MonoBehaviour {

	public bool m_loop;
	public float m_volume = 1f;
	public float m_pitch = 1f;
	/// <summary>
	/// Copied onto AudioSource.priority at play time; 128 is the AudioSource default.
	/// </summary>
	public int m_priority = 128;
    /// <summary>
    /// Seconds used by SoundClip in two ways: as the window before the clip's end where the
    /// automatic fade-out starts, and, plus one, as the divisor of each per-frame volume step.
    /// </summary>
    public float m_fadeTime = 1.0f;
    public AudioClip m_audioClip;
    public ESoundType m_soundType = ESoundType.SoundEffect;
    public bool m_fadeIn;
    public bool m_fadeOut;

    private SoundManager m_soundManager;

    private void Start() {
        GetSoundManager();
    }

    private bool GetSoundManager() {
        if (SoundManager.HasInstance) {
            m_soundManager = SoundManager.Instance;
        }
        return m_soundManager != null;
    }

    /// <summary>
    /// A missing clip is reported before any manager lookup is attempted.
    /// </summary>
    private bool CanUseAudioClip() {
        if (m_audioClip != null) {
            if (m_soundManager == null) {
                if (!GetSoundManager()) {
                    Debug.LogError("(PlayableSoundObject) : Could not get SoundManager!");
                    return false;
                }
            }
            return true;
        } else {
            Debug.LogError("(PlayableSoundObject) : No audio clip set!");
        }
        return false;
    }

    public void PlaySound() {
        if (CanUseAudioClip()) {
            m_soundManager.PlaySoundObject(this);
        }
    }

    public void StopSound() {
        if (CanUseAudioClip()) {
            m_soundManager.StopSoundClip(this);
        }
    }

    public void PauseSound() {
        if (CanUseAudioClip()) {
            m_soundManager.PauseSoundClip(this);
        }
    }

    public void ResumeSound() {
        if (CanUseAudioClip()) {
            m_soundManager.ResumeSoundClip(this);
        }
    }

    public void ForceFadeOut() {
        if (CanUseAudioClip()) {
            m_soundManager.ForceFadeOut(this);
        }
    }

    public void ForceFadeIn() {
        if (CanUseAudioClip()) {
            m_soundManager.ForceFadeIn(this);
        }
    }

    public void SetVolume(float volumePercentage, bool fade) {
        if (CanUseAudioClip()) {
            m_soundManager.SetClipVolume(this, volumePercentage, fade);
        }
    }
}
