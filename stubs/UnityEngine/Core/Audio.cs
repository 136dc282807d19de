// Stand-in for UnityEngine's AudioClip and AudioSource: no sound is played; a source keeps its settings and its
// play state, and its time runs with the frame loop's real time (as audio does, whatever Time.timeScale is).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream argument is ignored in this stub.
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool m_playing;
        private bool m_paused;
        private float m_startTime;
        private float m_pausedAt;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public int priority = 128;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;

        // Seconds into the clip.
        public float time
        {
            // This stub gives time only a getter, while Unity's AudioSource.time can also be set
            // to seek.
            get
            {
                if (!m_playing || clip == null)
                {
                    return 0f;
                }
                float played = ((m_paused ? m_pausedAt : Time.unscaledTime) - m_startTime) * pitch;
                return loop && clip.length > 0f ? played % clip.length : Mathf.Min(played, clip.length);
            }
        }

        public bool isPlaying
        {
            get { return m_playing && !m_paused && clip != null && (loop || time < clip.length); }
        }

        public void Play()
        {
            if (m_paused)
            {
                m_startTime += Time.unscaledTime - m_pausedAt;
                m_paused = false;
                return;
            }
            m_playing = true;
            m_startTime = Time.unscaledTime;
        }

        public void Pause()
        {
            if (m_playing && !m_paused)
            {
                m_paused = true;
                m_pausedAt = Time.unscaledTime;
            }
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }
    }
}
