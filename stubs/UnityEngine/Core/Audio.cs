// Stand-in for the Unity engine (UnityEngine): AudioSource and AudioClip keep their state and play nothing.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        // A blank placeholder lasts 0 seconds.
        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

        // A clip plays for its length (0 for a placeholder), or until stopped when it loops.
        internal float m_playTime;

        public bool isPlaying
        {
            get
            {
                if (!m_playing || clip == null) return false;
                if (loop) return true;
                return Time.realtimeSinceStartup - m_playTime < clip.length;
            }
        }

        public void Play()
        {
            m_playing = true;
            m_playTime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            m_playing = false;
        }
    }
}
