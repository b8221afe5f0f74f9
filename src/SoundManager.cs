/*
 * Plays music and sound effects by handing clips to a reusable pool of AudioSource objects and
 * sets volumes through exposed AudioMixer parameters. Start reads the saved volumes, builds the
 * pool, then groups the inspector-assigned SoundHolders by type and id and plays those flagged to
 * auto-play. PlayMusic and PlaySFX look up an id, pick one holder at random from its group, and
 * hand it to the first free pooled source, adding a new source if none is free. Each source frees
 * itself when playback ends unless its holder loops, and the Stop methods free sources early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Sirenix.OdinInspector;

public class SoundManager : MonoBehaviour
{
    public AudioMixerGroup MasterGroup,SFXMixerGroup,MusicMixerGroup;

    /// <summary>
    /// Set by the first instance to run Awake; pooled sources read mixer groups and start
    /// coroutines through it, so it must be set before anything plays.
    /// </summary>
    public static SoundManager SharedInstance;

    public List<SoundHolder> sounds = new List<SoundHolder>();

    /// <summary>
    /// Built from sounds in InitializeSounds; both stay null until Start has run.
    /// </summary>
    private List<SoundHolder> m_music;
    private List<SoundHolder> m_sfx;

    /// <summary>
    /// Maps an id to every holder sharing it, so several clips under one id are chosen between at
    /// random on each play.
    /// </summary>
    private Dictionary<string, List<SoundHolder>> m_musicDict;
    private Dictionary<string, List<SoundHolder>> m_sfxDict;

    [BoxGroup("SoundManager AudioSource Pool Settings")]
    public int basePoolAmount = 10;

    /// <summary>
    /// Grows without limit: a source is added whenever every existing one is in use, and none is
    /// ever removed.
    /// </summary>
    List<AudioSourceObject> poolSources = new List<AudioSourceObject>();

    /// <summary>
    /// Scratch fields shared by AddToPool and PlaySound; their values only matter during a single
    /// call.
    /// </summary>
    private GameObject tempObj;
    private AudioSourceObject m_sourceObject;
    private SoundHolder m_sourceHolder;

    /// <summary>
    /// Converts a 0 to 1 slider value to decibels, with 0.0001 or less clamped to -80 dB (the
    /// mixer's silence floor); for example 1 gives log10(0.1) * 20 = -20 dB and 0.5 gives about -26
    /// dB.
    /// </summary>
    private float TransformVolume(float volume) //takes 0 to 1 range
    {
        return volume <= 0.0001f ?
            -80f :
            Mathf.Log10(volume / 10) * 20;
    }

    public void SetMusicVolume(float volume)
    {
        float transformedVolume = TransformVolume(volume);

        // The name must match a parameter exposed on the mixer asset, or SetFloat changes nothing.
        MasterGroup.audioMixer.SetFloat("VolumeMusic", transformedVolume);
    }

    public void SetSFXVolume(float volume)
    {
        float transformedVolume = TransformVolume(volume);

        MasterGroup.audioMixer.SetFloat("VolumeSFX", transformedVolume);
    }

    /// <summary>
    /// A second instance, such as one in a reloaded scene, destroys its own GameObject and returns
    /// before DontDestroyOnLoad, leaving the first instance in place.
    /// </summary>
    void Awake()
    {
        if (SharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            SharedInstance = this;
        }

        DontDestroyOnLoad(gameObject);
    }


    /// <summary>
    /// Volumes come from DataManager first; the pool is built before InitializeSounds because that
    /// method ends by playing auto-play sounds.
    /// </summary>
    void Start()
    {
        InitVolumes();

        InitPools();

        InitializeSounds();
    }

    void InitVolumes()
    {
        SetMusicVolume(DataManager.SharedInstance.GetMusicVolume());
        SetSFXVolume(DataManager.SharedInstance.GetSFXVolume());
    }

    #region Initialization

    void InitializeSounds()
    {
        // Holders whose type is neither Music nor SFX land in neither list and can never be
        // played.
        m_music = sounds.FindAll(s => s.type == SoundType.Music);
        m_sfx = sounds.FindAll(s => s.type == SoundType.SFX);

        m_musicDict = new Dictionary<string, List<SoundHolder>>();
        m_sfxDict = new Dictionary<string, List<SoundHolder>>();

        // Adds each holder to the list under its id, creating the list the first time that id is
        // seen.
        foreach (SoundHolder music in m_music)
        {
            if (!m_musicDict.ContainsKey(music.id))
            {
                m_musicDict[music.id] = new List<SoundHolder>();
            }

            m_musicDict[music.id].Add(music);
        }

        foreach (SoundHolder sfx in m_sfx)
        {
            if (!m_sfxDict.ContainsKey(sfx.id))
            {
                m_sfxDict[sfx.id] = new List<SoundHolder>();
            }

            m_sfxDict[sfx.id].Add(sfx);
        }

        StartAutoPlays();
    }


    /// <summary>
    /// Plays by id, so a group with one auto-play holder may still start a different holder of the
    /// same id chosen at random.
    /// </summary>
    void StartAutoPlays()
    {
        foreach (SoundHolder music in m_music)
        {
            if (music.autoPlayOnApplicationStart)
            {
                PlayMusic(music.id);
            }
        }

        foreach (SoundHolder sfx in m_sfx)
        {
            if (sfx.autoPlayOnApplicationStart)
            {
                PlaySFX(sfx.id);
            }
        }
    }

    void InitPools()
    {
        for (int i = 0; i < basePoolAmount; i++)
        {
            AddToPool();
        }
    }
    #endregion Initialization

    #region PoolManagement

    /// <summary>
    /// The new GameObject is created with an AudioSource component already attached; parenting it
    /// to this object makes it survive scene loads as well.
    /// </summary>
    AudioSourceObject AddToPool()
    {
        tempObj = new GameObject("AudioSource", new System.Type[]
            {
                typeof(AudioSource)
            });

        tempObj.transform.parent = transform;

        AudioSourceObject output = new AudioSourceObject(tempObj.GetComponent<AudioSource>());

        poolSources.Add(output);

        return output;
    }

    public void StopAllSounds()
    {
        foreach (AudioSourceObject source in poolSources)
        {
            source.FreeHolder();
        }
    }

    public void StopAllSFX()
    {
        foreach (AudioSourceObject source in poolSources)
        {
            if (source.holder != null && source.holder.type == SoundType.SFX)
            {
                source.FreeHolder();
            }
        }
    }

    public void StopAllMusic()
    {
        foreach (AudioSourceObject source in poolSources)
        {
            if (source.holder != null && source.holder.type == SoundType.Music)
            {
                source.FreeHolder();
            }
        }
    }
    #endregion PoolManagement

    #region Play

    /// <summary>
    /// Returns null for an empty list; with one entry the random call is skipped.
    /// </summary>
    SoundHolder GetRandomSound(List<SoundHolder> soundList)
    {
        if (soundList.Count > 0)
        {
            if (soundList.Count == 1)
            {
                return soundList[0];
            }
            else
            {
                // The integer overload excludes the upper bound, so with three holders the index
                // is 0, 1 or 2.
                return soundList[Random.Range(0, soundList.Count)];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns quietly if the dictionaries are not built yet, which is the case before Start has
    /// run.
    /// </summary>
    void PlaySound(string soundID, Dictionary<string, List<SoundHolder>> dict)
    {
        if (dict == null)
            return;

        if (!dict.ContainsKey(soundID))
        {
            Debug.LogWarning("No sound with key: " + soundID);
            return;
        }

        // Takes the first free source in pool order, so earlier sources are reused before later
        // ones.
        m_sourceObject = poolSources.Find(s => !s.isUsed);

        if (m_sourceObject == null)
        {
            m_sourceObject = AddToPool();
        }

        m_sourceHolder = GetRandomSound(dict[soundID]);

        if (m_sourceHolder != null)
        {
            m_sourceObject.AssignHolder(m_sourceHolder);
        }
        else
        {
            Debug.LogError("No sounds in list of that type");
        }

        m_sourceObject.Play();
    }

    /// <summary>
    /// Stops every playing source whose holder has this id, which may be several if the id was
    /// played repeatedly.
    /// </summary>
    void StopSound(string soundID, Dictionary<string, List<SoundHolder>> dict)
    {
        if (!dict.ContainsKey(soundID))
        {
            Debug.LogWarning("No sound with key: " + soundID);
            return;
        }

        // Only used sources are checked, and FreeHolder clears holder together with isUsed.
        List<AudioSourceObject> sources = poolSources.FindAll(s => s.isUsed && s.holder.id == soundID);
        if (sources != null && sources.Count > 0)
        {
            foreach (AudioSourceObject found in sources)
            {
                found.Stop();

                found.FreeHolder();
            }
        }
    }

    public void PlayMusic(string soundID)
    {
        PlaySound(soundID, m_musicDict);
    }

    public void StopMusic(string soundID)
    {
        StopSound(soundID, m_musicDict);
    }

    public void PlaySFX(string soundID)
    {
        PlaySound(soundID, m_sfxDict);
    }

    public void StopSFX(string soundID)
    {
        StopSound(soundID, m_sfxDict);
    }

    /// <summary>
    /// Uses the same -80 dB floor as TransformVolume; UnMuteAll sets 0 dB rather than restoring a
    /// saved level.
    /// </summary>
    public void MuteAll()
    {
        MasterGroup.audioMixer.SetFloat("VolumeMaster", -80);
    }

    public void UnMuteAll()
    {
        MasterGroup.audioMixer.SetFloat("VolumeMaster", 0);
    }

    #endregion Play

    void Update()
    {

    }

    /// <summary>
    /// Wraps one pooled AudioSource; isUsed marks it as taken from AssignHolder until FreeHolder.
    /// </summary>
    class AudioSourceObject
    {
        public bool isUsed;
        AudioSource source;
        public SoundHolder holder;

        public AudioSourceObject(AudioSource audioSource)
        {
            source = audioSource;
        }

        /// <summary>
        /// Must be called before Play, since it sets clip, loop, volume, mixer group and pitch from
        /// the holder.
        /// </summary>
        public void AssignHolder(SoundHolder newHolder)
        {
            isUsed = true;
            holder = newHolder;

            // Stops whatever the reused source was playing before its settings are replaced.
            source.Stop();
            source.playOnAwake = false;
            source.clip = holder.clip;
            source.loop = holder.settings.looping;
            source.volume = holder.settings.initVolume;

            // An override mixer group on the holder takes precedence over the manager's Music and
            // SFX groups.
            if (holder.settings.overrideMixer != null)
            {
                source.outputAudioMixerGroup = holder.settings.overrideMixer;
            }
            else
            {
                if (holder.type == SoundType.Music)
                {
                    source.outputAudioMixerGroup = SoundManager.SharedInstance.MusicMixerGroup;
                }
                else if (holder.type == SoundType.SFX)
                {
                    source.outputAudioMixerGroup = SoundManager.SharedInstance.SFXMixerGroup;
                }
            }

            // The pitch is drawn once per assignment, between randomPitch.x and randomPitch.y.
            if (holder.settings.usePitchRandomizer)
            {
                source.pitch = Random.Range(holder.settings.randomPitch.x, holder.settings.randomPitch.y);
            }
            else
            {
                source.pitch = holder.settings.initPitch;
            }
        }

        /// <summary>
        /// Each call starts a new watcher coroutine on the manager, because this nested class is
        /// not a MonoBehaviour.
        /// </summary>
        public void Play()
        {
            source.Play();
            SoundManager.SharedInstance.StartCoroutine(UpdateOnPlayEnd());
        }

        IEnumerator UpdateOnPlayEnd()
        {
            // Polls once per frame until the source stops, either because the clip ended or
            // because Stop or FreeHolder was called.
            while (source.isPlaying)
            {
                yield return null;
            }

            // A looping holder restarts through Play, which starts a fresh watcher, and this one
            // ends.
            if (holder != null && holder.settings != null && holder.settings.looping)
            {
                Play();
                yield break;
            }

            FreeHolder();
        }

        public void Pause()
        {
            source.Pause();
        }

        public void UnPause()
        {
            source.UnPause();
        }

        public void Stop()
        {
            source.Stop();
        }

        /// <summary>
        /// Stops the source and returns it to the pool; PlaySound can then pick it again.
        /// </summary>
        public void FreeHolder()
        {
            source.Stop();
            isUsed = false;
            holder = null;
        }
    }
}
