/*
 * Plays looping background music from an ordered clip list, and short sound effects over a pool of
 * AudioSources that Awake adds to this GameObject. Effects are looked up by name in a dictionary
 * built from the inspector list; entries that share a name form a group, and one clip is picked
 * from it at random. Awake must run before Start, because NextMusic and the volume setters use the
 * sources it creates. Update calls NextMusic whenever the music source is not playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : SingletonClass<AudioManager>
{
    private AudioSource _musicSource;
    public List<AudioClip> _musicClips = new List<AudioClip>();
    /// <summary>
    /// Starts at -1 so that the first NextMusic call lands on index 0.
    /// </summary>
    [SerializeField] private int musicIndex = -1;
    private List<AudioSource> _audioSources;
    /// <summary>
    /// Sets how many effect sources Awake creates; changing it after Awake does not resize the
    /// pool.
    /// </summary>
    public int channels = 8;
    [System.Serializable]
    public class NamedClip
    {
        public string name;
        public AudioClip clip;
    }
    [Header("SFXs")]
    public List<NamedClip> sfxClips = new List<NamedClip>();
    /// <summary>
    /// Maps a name to every clip listed under it, so two entries named "Hit" give one list of two
    /// clips.
    /// </summary>
    private Dictionary<string, List<AudioClip>> _sfxDict = new Dictionary<string, List<AudioClip>>();

    private float _musicVolume = .22f;
    public float MusicVolume
    {
        get => _musicVolume;
        set
        {
            // Out-of-range values are clamped, so 1.5 becomes 1; the source is updated only once
            // Awake has created it.
            _musicVolume = Mathf.Clamp01(value);
            if (_musicSource != null)
            {
                _musicSource.volume = _musicVolume;
            }
        }
    }

    private float _sfxVolume = .6f;
    public float SFXVolume
    {
        get => _sfxVolume;
        set
        {
            _sfxVolume = Mathf.Clamp01(value);
            if (_audioSources != null)
            {
                foreach (var source in _audioSources)
                {
                    source.volume = _sfxVolume;
                }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Create one background music source
        _musicSource = gameObject.AddComponent<AudioSource>();
        _musicSource.volume = _musicVolume;
        _musicSource.loop = true; // Important for BGM
        _audioSources = new List<AudioSource>();
        for (int i = 0; i < channels; i++)
        {
            _audioSources.Add(gameObject.AddComponent<AudioSource>());
            _audioSources[i].volume = _sfxVolume;
        }
        foreach (var clip in sfxClips)
        {
            if (_sfxDict.ContainsKey(clip.name))
            {
                _sfxDict[clip.name].Add(clip.clip);
            }
            else
            {
                _sfxDict.Add(clip.name, new List<AudioClip>());
                _sfxDict[clip.name].Add(clip.clip);
            }
        }
    }
    private void Start()
    {
        NextMusic();
    }

    private void Update()
    {
        if (!_musicSource.isPlaying)
            NextMusic();
    }
    public void PlaySFX(AudioClip clip)
    {
        // Takes the first idle source; if every channel is busy, the clip is dropped rather than
        // cutting off a sound that is playing.
        foreach (AudioSource source in _audioSources)
        {
            if (!source.isPlaying)
            {
                source.clip = clip;
                source.volume = _sfxVolume;
                source.Play();
                return;
            }
        }
    }

    public void PlaySFX(string clipName)
    {
        if (!_sfxDict.ContainsKey(clipName))
        {
            Debug.LogError($"No such clipname as {clipName}");
            return;
        }
        var clips = _sfxDict[clipName];
        // Random.Range with ints excludes the upper bound, so a group of two clips picks index 0
        // or 1.
        PlaySFX(clips[Random.Range(0, clips.Count)]);
    }

    public void NextMusic()
    {
        if (_musicClips.Count == 0)
            return;

        // Wraps around, so with three clips the index goes 0, 1, 2, 0. A null entry stops the
        // source, so Update calls this again on the next frame and moves past that entry.
        musicIndex = (musicIndex + 1) % _musicClips.Count;
        if(_musicClips[musicIndex] != null)
        {
            _musicSource.clip = _musicClips[musicIndex];
            _musicSource.Play();
        }
        else
        {
            _musicSource.Stop();
        }
        
    }
}
