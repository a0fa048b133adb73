/*
 * Keeps a fixed pool of AudioSources on a persistent GameObject for one-shot and looping sound
 * effects. Init creates sourceCount sources. PlaySound starts a clip from the ResourcesLib library
 * on the first idle source and returns its index, which StopSound takes to stop it.
 */
using UnityEngine;
using Refugees.Common;
using Refugees.Util;

namespace Refugees.Sound
{
    public static class SoundController
    {
        static _sound_helper_mb m_helper;

        static AudioSource[] m_sources;

        /// <summary>
        /// This must not change after Init, since PlaySound uses it as the loop bound over the
        /// array that Init sized.
        /// </summary>
        public static int sourceCount = 16;

        public static float baseVolume = 1;

        public static void Init()
        {
            var obj = new GameObject("_sound_controller_");

            GameObject.DontDestroyOnLoad(obj);

            m_sources = new AudioSource[sourceCount];

            for (int i = 0; i < sourceCount; i++)
            {
                m_sources[i] = obj.AddComponent<AudioSource>();
            }

            m_helper = obj.AddComponent<_sound_helper_mb>();
        }

        public static int PlaySound(string clipName, float volume = 1f, bool loop = false)
        {
            RDEBUG.ASSERT(sourceCount == 0, "0 sourceCount!!!");
			var clip = ResourcesLibrary.LoadAudioClip("ResourcesLib", clipName);
            RDEBUG.ASSERT(clip == null, "Coudn't find clip \"{0}\"!", clipName);

            AudioSource source = null;
            int id = -1;

            for (int i = 0; i < sourceCount; i++)
            {
                var cs = m_sources[i];

                if (!cs.isPlaying)
                {
                    source = cs;
                    id = i;
                    break;
                }
            }

            // With every source busy, source 0 is reused and whatever it was playing is cut off.
            if (source == null)
            {
                source = m_sources[0];
                id = 0;
            }

            source.clip = clip;
            source.volume = volume * baseVolume;
            source.loop = loop;

            source.Play();

            return id;
        }

        public static void StopSound(int id)
        {
            var c = m_sources[id];

            c.Stop();
        }

        public static void SetVolume(float v)
        {
            // Sounds already playing keep their volume; the new value applies from the next
            // PlaySound.
            baseVolume = v;
        }

        class _sound_helper_mb : MonoBehaviour
        {
        }
    }
}
