// Stand-in for the Unity engine API: audio components keep their settings; no sound is played.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioBehaviour : Behaviour { }

    public class AudioSource : AudioBehaviour
    {
        bool m_playing;
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        /// <summary>A placeholder clip has no length: only a looping play lasts until Stop.</summary>
        public bool isPlaying => m_playing && clip != null && loop;

        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
    }
}
