/*
 * Plays sounds and music through a pool of reusable audio clip objects, and keeps the mute flags
 * and master volume in PlayerPrefs. PlaySoundObject fetches a clip from the pool, configures its
 * AudioSource from a PlayableSoundObject and starts it. The clip is then tracked in m_soundClips
 * until Update sees it has stopped without being paused, and returns it to the pool. The stop,
 * pause, fade and volume methods find a clip by the sound object it was initialized with, and act
 * only on the first match.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Velverix.Utilities;

/// <summary>
/// Scene singleton: Awake registers the instance, and Instance throws until that has happened, so
/// use HasInstance to check first.
/// </summary>
public class SoundManager : MonoBehaviour {

    private static SoundManager s_instance;

    private bool m_soundEffectsMuted;
    private bool m_musicMuted;
    private static readonly string MasterVolumeSaveKey = "sound_master_volume";
    private float m_masterVolume = 1.0f;

    public static SoundManager Instance {
        get {
            if (s_instance == null) throw new UnityException("SoundManager.cs: Missing instance!");
            return s_instance;
        }
    }

    public static bool HasInstance { get { return s_instance != null; } }

    public bool IsSoundEffectsMuted { get { return m_soundEffectsMuted; } }
    public bool IsMusicMuted { get { return m_musicMuted; } }
    public float MasterVolume { get { return m_masterVolume; } set { m_masterVolume = value; } }

    private List<SoundClip> m_soundClips = new List<SoundClip>();

    private ObjectPool<SoundClip> m_soundPool;
    private GameObject m_poolParent;
    private GameObject m_originalSoundClip;

    private void Awake() {

        if (s_instance != null) {
            throw new UnityException("SoundManager.cs: Only one instance allowed!");
        } else {
            s_instance = this;
        }

        // Stored flags are ints where 1 means muted, matching what ToggleSoundEffects and
        // ToggleMusic write.
        if (PlayerPrefs.HasKey("mute_sound")) {
            m_soundEffectsMuted = Convert.ToBoolean(PlayerPrefs.GetInt("mute_sound"));
        }

        if (PlayerPrefs.HasKey("mute_music")) {
            m_musicMuted = Convert.ToBoolean(PlayerPrefs.GetInt("mute_music"));
        }

        if (PlayerPrefs.HasKey(MasterVolumeSaveKey)) {
            m_masterVolume = PlayerPrefs.GetFloat(MasterVolumeSaveKey);
        }

        // NGUI's own UI sounds follow the sound effects mute as well.
        if (m_soundEffectsMuted) {
            NGUITools.soundVolume = 0.0f;
        }
    }

    private void Update() {

        // Walks backwards so RemoveAt does not shift entries that are still to be visited.
        for (int i = m_soundClips.Count - 1; i >= 0; i--) {
            SoundClip clip = m_soundClips[i];
            if (clip == null) {
                m_soundClips.RemoveAt(i); // destroyed with its sound object
            } else if (!clip.m_audioSource.isPlaying && !clip.IsPaused) {
                m_soundPool.RecycleObject(m_soundClips[i]);
                m_soundClips.RemoveAt(i);
            }
        }
    }

    private SoundClip GetAvailableSoundClip() {

        // The pool is created lazily on the first play request.
        if (m_soundPool == null) CreateSoundObjectPool();

        SoundClip clip = m_soundPool.FetchObject();
        m_soundClips.Add(clip);
        return clip;
    }

    private void CreateSoundObjectPool() {

        // Rebuilding returns every tracked clip to the old pool before destroying it and its
        // objects, so no clip stays in m_soundClips.
        if (m_soundPool != null) {
            foreach (SoundClip clip in m_soundClips) {
                m_soundPool.RecycleObject(clip);
            }
            m_soundClips.Clear();
            m_soundPool.DestroyObjects();
            m_soundPool = null;

            if (m_poolParent != null) Destroy(m_poolParent);
            if (m_originalSoundClip != null) Destroy(m_originalSoundClip);
        }

        m_poolParent = new GameObject("(Object Pool) Unused sound clips");
        m_originalSoundClip = new GameObject();
        m_originalSoundClip.transform.parent = m_poolParent.transform;
        m_originalSoundClip.name = "Original Sound Clip Object";

        AudioSource audioSrc = m_originalSoundClip.AddComponent<AudioSource>();
        // The template stays silent and inactive, so pooled copies made from it do not play until
        // PlaySoundObject starts them.
        audioSrc.playOnAwake = false;

        SoundClip originalClip = m_originalSoundClip.AddComponent<SoundClip>();
        originalClip.m_audioSource = audioSrc;

        m_soundClips.Add(originalClip);
        m_originalSoundClip.SetActive(false);

        m_soundPool = new ObjectPool<SoundClip>(originalClip, 10, m_poolParent.transform);
    }





    /// <summary>
    /// onOff true means enabled, so the stored value is its inverse: false writes 1, meaning muted.
    /// Unmuting does not restart stopped music.
    /// </summary>
    public void ToggleMusic(bool onOff) {
        m_musicMuted = !onOff;
        PlayerPrefs.SetInt("mute_music", Convert.ToInt32(!onOff));
        if (!onOff) {
            StopAllSoundsOfType(ESoundType.Music);
        }
    }

    public void ToggleSoundEffects(bool onOff) {
        m_soundEffectsMuted = !onOff;
        PlayerPrefs.SetInt("mute_sound", Convert.ToInt32(!onOff));
        if (!onOff) {
            NGUITools.soundVolume = 0.0f;
            StopAllSoundsOfType(ESoundType.SoundEffect);
        } else {
            NGUITools.soundVolume = 1.0f;
        }
    }

    /// <summary>
    /// Stopped clips are not removed here; the next Update sees them not playing and recycles them.
    /// </summary>
    public void StopAllSoundsOfType(ESoundType type) {
        foreach (SoundClip clip in m_soundClips) {
            if (clip.SoundObject.m_soundType == type) {
                clip.m_audioSource.Stop();
            }
        }
    }

    public void MuteAllSounds() {
        ToggleSoundEffects(false);
        ToggleMusic(false);
    }

    public void UnmuteAllSounds() {
        ToggleSoundEffects(true);
        ToggleMusic(true);
    }

    public void SetClipVolume(PlayableSoundObject objectToChange, float volumePercentage, bool fade) {
        foreach (SoundClip clip in m_soundClips) {
            if (clip.SoundObject == objectToChange) {
                clip.SetVolume(volumePercentage, fade);
                break;
            }
        }
    }

    /// <summary>
    /// Unlike the MasterVolume setter, this writes the value to PlayerPrefs and saves it at once.
    /// Neither changes clips that are already playing, because master volume is applied only in
    /// PlaySoundObject.
    /// </summary>
    public void SetMasterVolume(float masterVolume) {
        m_masterVolume = masterVolume;
        PlayerPrefs.SetFloat(MasterVolumeSaveKey, m_masterVolume);
        PlayerPrefs.Save();
    }

    public void ForceFadeOut(PlayableSoundObject objectToFade) {
        foreach (SoundClip clip in m_soundClips) {
            if (clip.SoundObject == objectToFade) {
                clip.ForceFadeOut();
                break;
            }
        }
    }

    public void ForceFadeIn(PlayableSoundObject objectToFade) {
        foreach (SoundClip clip in m_soundClips) {
            if (clip.SoundObject == objectToFade) {
                clip.ForceFadeIn();
                break;
            }
        }
    }

    private SoundClip FindSoundClip(PlayableSoundObject playableObject) {

        foreach (SoundClip clip in m_soundClips) {
            if (clip.SoundObject == playableObject) {
                return clip;
            }
        }
        return null;
    }

    /// <summary>
    /// Clip selection matches FindSoundClip, so this acts on the first clip playing the object, if
    /// several exist.
    /// </summary>
    public void StopSoundClip(PlayableSoundObject objectToStop) {
        SoundClip clip = FindSoundClip(objectToStop);
        if (clip != null) {
            clip.m_audioSource.Stop();
        }
    }



    public void PauseSoundClip(PlayableSoundObject objectToPause) {
        SoundClip clip = FindSoundClip(objectToPause);
        if (clip != null) {
            clip.Pause();
        }
    }

    /// <summary>
    /// If no clip is tracked, for example because it was stopped and already recycled, the sound is
    /// started again from the beginning.
    /// </summary>
    public void ResumeSoundClip(PlayableSoundObject objectToResume) {
        SoundClip clip = FindSoundClip(objectToResume);
        if (clip != null) {
            clip.Resume();
        } else {
            PlaySoundObject(objectToResume);
        }
    }



    public void PlaySoundObject(PlayableSoundObject obj) {

        // When the matching category is muted, the call returns without fetching a clip, so
        // nothing is tracked.
        if (obj.m_soundType == ESoundType.SoundEffect && m_soundEffectsMuted) return;

        if (obj.m_soundType == ESoundType.Music && m_musicMuted) return;

        SoundClip clip = GetAvailableSoundClip();

        clip.m_audioSource.clip = obj.m_audioClip;

        // Volume is the sound object's volume scaled by the master volume, for example 0.8 × 0.5 =
        // 0.4.
        clip.m_audioSource.volume = obj.m_volume * m_masterVolume;
        clip.m_audioSource.loop = obj.m_loop;
        clip.m_audioSource.pitch = obj.m_pitch;
        clip.m_audioSource.priority = obj.m_priority;
        // Initialize runs before Play, so the clip's SoundObject is set before any lookup can
        // match it.
        clip.Initialize(obj);
        clip.m_audioSource.Play();
    }

    /// <summary>
    /// Any tracked clip counts, including paused clips and stopped ones that Update has not yet
    /// recycled.
    /// </summary>
    public bool IsPlaying(PlayableSoundObject obj) {

        foreach (SoundClip clip in m_soundClips) {
            if (clip.SoundObject == obj) {
                return true;
            }
        }

        return false;
    }
}
