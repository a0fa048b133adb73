/*
 * Plays background music through two AudioSources on one persistent GameObject, so a new track can
 * fade in on the idle source while the current one fades out. Init must run first, since every
 * other call uses the sources and the helper it creates. Clips are loaded from the ResourcesLib
 * library on first use and cached by name. Which source is current is not stored; GetAudiosources
 * works it out each time by matching the currentClip clip against the second source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Refugees.Common;

namespace Refugees.Sound
{
    public static class MusicController
    {

        static string currentClip;

        static AudioSource audioSource1;
        static AudioSource audioSource2;
        static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

        static float m_volume = 1;
        public static float baseVolume = 1;

        static _mbHelper helper;

        public static void Init()
        {
            var obj = new GameObject("_music_controller_");

            GameObject.DontDestroyOnLoad(obj);

            audioSource1 = obj.AddComponent<AudioSource>();
            audioSource2 = obj.AddComponent<AudioSource>();

            helper = obj.AddComponent<_mbHelper>();
        }

        public static void SetVolume(float vol)
        {
            m_volume = vol;

            AudioSource source1, source2;
            GetAudiosources(out source1, out source2);

            // Only the current source is set here, and a running fade overwrites this value on its
            // next frame.
            source1.volume = vol * baseVolume;
        }

        public static float GetVolume()
        {
            return m_volume;
        }

        static void LoadClip(string clipName)
        {
            var clip = ResourcesLibrary.LoadAudioClip("ResourcesLib", clipName);
            clips.Add(clipName, clip);
        }

        static AudioClip GetClip(string clipName)
        {
            if (!clips.ContainsKey(clipName))
                LoadClip(clipName);
            return clips[clipName];
        }

        static void GetAudiosources(out AudioSource first, out AudioSource second)
        {
            var clip = currentClip == null ? null : GetClip(currentClip);
            // Before any track has played, currentClip is null and audioSource2.clip is null too,
            // so audioSource2 counts as the current source.
            if (audioSource2.clip == clip)
            {
                first = audioSource2;
                second = audioSource1;
            }
            else
            {
                first = audioSource1;
                second = audioSource2;
            }
        }

        public static void Play(string clipName, bool loop, float crossafade)
        {
            var clip = GetClip(clipName);

            AudioSource source1, source2;
            GetAudiosources(out source1, out source2);
            source1.loop = loop;
            source2.loop = loop;

            source2.clip = clip;
            currentClip = clipName;

            // Stopping the previous fade first keeps two coroutines from writing the volumes at
            // the same time.
            helper.StopAllCoroutines();
            helper.StartCoroutine(_crossfade(source2, source1, crossafade));
        }

        public static void Play(string clipName, bool loop)
        {
            var clip = GetClip(clipName);

            AudioSource source1, source2;
            GetAudiosources(out source1, out source2);

            source1.clip = clip;
            source1.loop = loop;
            source1.Play();
            source2.loop = loop;
            source2.Stop();
            source2.clip = null;

            currentClip = clipName;
        }

        /// <summary>
        /// Each frame the volumes follow t / time, capped at m_volume. With time 2, t 0.2 and
        /// m_volume 0.8, the incoming source gets 0.1 and the outgoing one gets 0.8 instead of 0.9.
        /// A time of zero or less skips straight to full volume.
        /// </summary>
        static IEnumerator _crossfade(AudioSource source1, AudioSource source2, float time)
        {
            source1.Play();

            float t = 0;
            while (t < time)
            {
                float blend1 = t / time;
                float blend2 = 1 - blend1;

                source1.volume = Mathf.Clamp(blend1, 0, m_volume) * baseVolume;
                source2.volume = Mathf.Clamp(blend2, 0, m_volume) * baseVolume;

                t += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            source1.volume = Mathf.Clamp(1, 0, m_volume) * baseVolume;

            source2.Stop();
            source2.clip = null;
        }

        public static string GetCurrent()
        {
            return currentClip;
        }

        class _mbHelper : MonoBehaviour
        {
        }
    }
}
