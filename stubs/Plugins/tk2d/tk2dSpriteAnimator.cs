// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays a clip's frames onto the sprite beside it as game time passes; a Once clip ends with AnimationCompleted.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] private tk2dSpriteAnimation m_library;
    private tk2dSpriteAnimationClip m_currentClip;
    private float m_clipTime;
    private bool m_playing;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    public float ClipFps { get; set; }
    public bool Paused { get; private set; }
    public tk2dSpriteAnimationClip CurrentClip { get { return m_currentClip; } }
    public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }

    public tk2dSpriteAnimation Library
    {
        get { return m_library; }
        set { m_library = value; }
    }

    // The current clip again, else the library's first.
    public void Play()
    {
        Play(m_currentClip ?? (m_library != null && m_library.clips.Length > 0 ? m_library.clips[0] : null));
    }

    // Starts the clip from its first frame at its own speed.
    public void Play(tk2dSpriteAnimationClip clip)
    {
        m_currentClip = clip;
        m_clipTime = 0f;
        m_playing = clip != null;
        Paused = false;
        if (clip != null)
        {
            ClipFps = clip.fps;
            ShowFrame(0);
        }
    }

    public void Pause()
    {
        Paused = true;
    }

    public void Resume()
    {
        Paused = false;
    }

    private void Update()
    {
        if (!m_playing || Paused)
        {
            return;
        }
        m_clipTime += Time.deltaTime * ClipFps;
        int frame = (int)m_clipTime;
        int count = m_currentClip.frames.Length;
        // Clips that are not Once loop here; 2D Toolkit's clip wrap modes also include ping-pong,
        // section loops and random frames, which this stub lacks.
        if (m_currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && frame >= count)
        {
            ShowFrame(count - 1);
            m_playing = false;
            if (AnimationCompleted != null)
            {
                AnimationCompleted(this, m_currentClip);
            }
        }
        else if (count > 0)
        {
            ShowFrame(frame % count);
        }
    }

    private void ShowFrame(int index)
    {
        tk2dBaseSprite sprite = Sprite;
        if (sprite != null && index >= 0 && index < m_currentClip.frames.Length)
        {
            tk2dSpriteAnimationFrame frame = m_currentClip.frames[index];
            sprite.SetSprite(frame.spriteCollection, frame.spriteId);
        }
    }
}
