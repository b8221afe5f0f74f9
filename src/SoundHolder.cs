/*
 * Serializable description of one sound: its clip, id, category and playback settings, where pitch
 * is either a fixed value or a min–max range, chosen by usePitchRandomizer.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class SoundHolder
{
    public SoundType type;
    public string id;

    public AudioClip clip;

    public SoundSettings settings;
    
    public bool autoPlayOnApplicationStart;
    
    [System.Serializable]
    public class SoundSettings
    {
        public float initVolume = 1f;

        

        public bool looping;

        public bool usePitchRandomizer;
        
        [Sirenix.OdinInspector.HideIf("usePitchRandomizer", true)]
        public float initPitch = 1f;
        [Sirenix.OdinInspector.ShowIf("usePitchRandomizer", true)]
        [Sirenix.OdinInspector.MinMaxSlider(0f, 2f, true)]
        public Vector2 randomPitch;

        public AudioMixerGroup overrideMixer;
    }
}

public enum SoundType
{
    Music,
    SFX
}
