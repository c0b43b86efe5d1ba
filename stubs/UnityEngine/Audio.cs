// Stands in for Unity's UnityEngine audio here. There is no sound device: a source only keeps the
// engine time of what it plays.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// isPlaying is true from Play until the clip's length of engine time has passed, unless it
    /// loops; false while paused or stopped.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private bool m_playing;
        private bool m_paused;
        private double m_startTime;
        private double m_pauseTime;

        [field: SerializeField]
        public AudioClip clip { get; set; }

        [field: SerializeField]
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return m_playing && !m_paused && clip != null && (loop || Host.s_time - m_startTime < clip.length); }
        }

        public void Play()
        {
            m_playing = clip != null;
            m_paused = false;
            m_startTime = Host.s_time;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                m_paused = true;
                m_pauseTime = Host.s_time;
            }
        }

        public void UnPause()
        {
            if (m_paused)
            {
                m_paused = false;
                m_startTime += Host.s_time - m_pauseTime;
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
