// Stand-in for UnityEngine's audio (AudioSource, AudioClip, UnityEngine.Audio's mixer): not the engine; only what this game calls.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = lengthSamples / (float)frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1, pitch = 1;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        bool playing, paused;
        float end, left;

        /// <summary>
        /// In this stub, playback ends by unscaled time after the clip's length, and pitch is
        /// ignored; Unity tracks the actual playback, which pitch speeds up or slows down.
        /// </summary>
        public bool isPlaying => playing && (loop || Time.unscaledTime < end);

        public void Play()
        {
            paused = false;
            if (playing = clip) end = Time.unscaledTime + clip.length;
        }

        public void Stop() => playing = paused = false;

        public void Pause()
        {
            if (!isPlaying) return;
            left = end - Time.unscaledTime;
            playing = false;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            end = Time.unscaledTime + left;
            playing = true;
            paused = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly AudioMixerSnapshot[] snapshots;
        public AudioMixerSnapshot snapshot;

        public AudioMixer(params string[] snapshotNames)
        {
            snapshots = Array.ConvertAll(snapshotNames, n => new AudioMixerSnapshot { name = n, mixer = this });
        }

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);

        public AudioMixerSnapshot FindSnapshot(string name) => Array.Find(snapshots, s => s.name == name);
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer mixer;

        /// <summary>
        /// This stub switches to the snapshot at once and ignores timeToReach; Unity blends to the
        /// snapshot over that time.
        /// </summary>
        public void TransitionTo(float timeToReach) => mixer.snapshot = this;
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; }

        public AudioMixerGroup(AudioMixer mixer) => audioMixer = mixer;
    }
}
