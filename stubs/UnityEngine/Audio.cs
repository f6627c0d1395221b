// Stand-in for the Unity engine (AudioSource, AudioClip): written from the project's callers; not Unity's source.
namespace UnityEngine
{
    /// <summary>A silent placeholder clip with a name and a length in seconds.</summary>
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;

        AudioClip() { }

        /// <summary>A silent clip of that length (the host's placeholder sound).</summary>
        public static AudioClip Create(string name, float length)
        {
            return new AudioClip { name = name, m_Length = length };
        }

        public float length { get { return m_Length; } }
    }

    /// <summary>Plays silently: isPlaying stays true for the clip's length (forever when loop), advancing with
    /// game time while enabled and active. playOnAwake plays the clip when the source is enabled.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Loop;
        bool m_Playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        /// <summary>Clamped to 0..1.</summary>
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        float time;

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            time = 0f;
            m_Playing = m_Clip != null && isActiveAndEnabled;
        }

        public void Stop()
        {
            m_Playing = false;
            time = 0f;
        }

        internal override void DoEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        internal override void DoDisable() { m_Playing = false; }

        internal override void OnEngineFrame()
        {
            if (!m_Playing) return;
            time += Time.deltaTime;
            if (time < m_Clip.length) return;
            if (m_Loop && m_Clip.length > 0f) time %= m_Clip.length;
            else Stop();
        }
    }
}
