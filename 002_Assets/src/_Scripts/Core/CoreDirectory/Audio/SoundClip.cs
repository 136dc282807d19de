/*
 * Plays one PlayableSoundObject's clip on a pooled AudioSource and adjusts its volume each frame
 * for fade-in, fade-out and volume changes. SoundManager first sets the source's clip, volume,
 * loop, pitch and priority, then calls Initialize, then Play. That order matters because
 * Initialize reads the current volume as the maximum. Update acts only while the source is
 * playing. One chain handles the rising cases (automatic fade-in, forced fade-in, faded increase)
 * and a second chain handles the falling cases (end-of-clip fade-out, forced fade-out, faded
 * decrease), so one rise and one fall can both run in the same frame.
 */
using UnityEngine;

public class SoundClip : MonoBehaviour {

    public AudioSource m_audioSource;
    private PlayableSoundObject m_soundObject;
    /// <summary>
    /// Holds the volume SoundManager set before Initialize (object volume times master volume);
    /// fade-ins climb to it and SetVolume percentages scale it.
    /// </summary>
    private float m_maxVolume = 1.0f;
    private float m_desiredVolume = 1.0f;
    private float m_audioClipLength;

    private bool m_fadeInDone;
    private bool m_fadeOutDone;
    private bool m_forceFadeOut;
    private bool m_forceFadeIn;
    private bool m_decreaseVolume;
    private bool m_increaseVolume;
    private bool m_isPaused;

    public PlayableSoundObject SoundObject { get { return m_soundObject; } }

    public bool IsPaused { get { return m_isPaused; } }

    public void Initialize(PlayableSoundObject soundObject) {
        this.m_soundObject = soundObject;
        // Cached so Update can start the automatic fade-out once playback time passes the clip
        // length minus the fade time.
        m_audioClipLength = soundObject.m_audioClip.length;
        m_fadeInDone = false;
        m_fadeOutDone = false;
        m_forceFadeOut = false;
        m_forceFadeIn = false;
        m_increaseVolume = false;
        m_decreaseVolume = false;
        m_isPaused = false;

        gameObject.name = m_soundObject.m_audioClip.name;
        Transform clipTransform = transform;
        // Parenting under the sound object keeps the clip with its owner in the hierarchy;
        // position is then set in world space, not relative to the parent.
        clipTransform.parent = soundObject.transform;
        clipTransform.position = Vector3.zero;
        clipTransform.rotation = Quaternion.identity;
        clipTransform.localScale = Vector3.one;

        m_maxVolume = m_audioSource.volume;
        m_desiredVolume = m_maxVolume;

        if (soundObject.m_fadeIn) {
            // Starts silent so Update's fade-in ramps the volume from zero up to m_maxVolume.
            m_audioSource.volume = 0.0f;
        }
    }

    public void ForceFadeOut() {
        m_forceFadeOut = true;
        m_fadeOutDone = false;
    }

    public void ForceFadeIn() {
        m_forceFadeIn = true;
        m_fadeInDone = false;
        m_audioSource.volume = 0.0f;
    }

    public void SetVolume(float volumePercentage, bool fade) {
        // Example: a max of 0.8 and a percentage of 0.5 give a desired volume of 0.4.
        m_desiredVolume = m_maxVolume * volumePercentage;

        if (!fade) {
            m_audioSource.volume = m_desiredVolume;
            return;
        }

        // When desired and current volume are equal, neither flag changes, so a faded change
        // already in progress keeps running.
        if (m_desiredVolume > m_audioSource.volume) {
            m_increaseVolume = true;
            m_decreaseVolume = false;
        } else if (m_desiredVolume < m_audioSource.volume) {
            m_decreaseVolume = true;
            m_increaseVolume = false;
        }
    }

    public void Pause() {
        if (m_audioSource.isPlaying) {
            m_audioSource.Pause();
            m_isPaused = true;
        }
    }

    public void Resume() {
        m_audioSource.Play();
        // Clearing the flag lets SoundManager.Update recycle this clip once the source is no
        // longer playing.
        m_isPaused = false;
    }

    private void UpdateFadeOut() {

        if (m_audioSource.volume > 0) {
            // Each frame's step is deltaTime / (fadeTime + 1). Example: with fadeTime 1, a
            // full-volume source loses 0.5 per second and reaches zero after about two seconds.
            m_audioSource.volume -= (Time.deltaTime / (m_soundObject.m_fadeTime + 1.0f));
        } else {
            m_audioSource.volume = 0.0f;
            m_fadeOutDone = true;
            // Stopping leaves the source neither playing nor paused, so SoundManager.Update
            // returns this clip to the pool.
            m_audioSource.Stop();
        }
    }

    private void UpdateFadeIn() {

        if (m_audioSource.volume < m_maxVolume) {
            m_audioSource.volume += (Time.deltaTime / (m_soundObject.m_fadeTime + 1.0f));
        } else {
            m_audioSource.volume = m_maxVolume;
            m_fadeInDone = true;
            // The forced flag is cleared so a later ForceFadeIn can run again; the automatic
            // fade-in is held off by m_fadeInDone instead.
            m_forceFadeIn = false;
        }
    }

    private void Update() {

        // Pooled instances that have not been initialized have no sound object and are skipped.
        if (m_soundObject == null) return;

        if (m_audioSource.isPlaying) {

            if (m_soundObject.m_fadeIn && !m_fadeInDone) {
                UpdateFadeIn();

            } else if (m_forceFadeIn && !m_fadeInDone) {
                UpdateFadeIn();
            } else if (m_increaseVolume) {

                if (m_audioSource.volume < m_desiredVolume) {
                    m_audioSource.volume += (Time.deltaTime / (m_soundObject.m_fadeTime + 1.0f));
                } else {
                    m_audioSource.volume = m_desiredVolume;
                    m_increaseVolume = false;
                }
            }

            // A forced fade-out takes precedence over the automatic one and is handled by the next
            // branch.
            if (m_soundObject.m_fadeOut && !m_fadeOutDone && !m_forceFadeOut) {
                // Example: a 10-second clip with fadeTime 1 starts fading out once playback passes
                // 9 seconds.
                if (m_audioSource.time > m_audioClipLength - m_soundObject.m_fadeTime) {
                    UpdateFadeOut();
                }
            } else if (m_forceFadeOut && !m_fadeOutDone) {
                UpdateFadeOut();
            } else if (m_decreaseVolume) {

                if (m_audioSource.volume > m_desiredVolume) {
                    m_audioSource.volume -= (Time.deltaTime / (m_soundObject.m_fadeTime + 1.0f));
                } else {
                    m_audioSource.volume = m_desiredVolume;
                    m_decreaseVolume = false;
                }
            }
        }
    }
}
