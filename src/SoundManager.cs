/*
 * Plays sound effects and background music from clip arrays indexed by SoundType and MusicType. A
 * one-shot effect gets a temporary GameObject named "Audio: " plus the clip name, destroyed after
 * the clip's length; a looped effect gets a persistent object kept in loopSoundObject and found
 * again by that same name; music uses this component's own audio source. Effects can also be
 * queued so they play one after another through a coroutine. Volumes come from PlayerPrefs
 * "SoundVolume" and "BgmVolume" when those keys exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour 
{
    public AudioClip[] audioClip = new AudioClip[(int)SoundType.SoundCount];
    public AudioClip[] musicClip = new AudioClip[(int)MusicType.MusicCount];
    /// <summary>
    /// MusicCount marks no music playing, so any real type starts.
    /// </summary>
    public MusicType playingMusic = MusicType.MusicCount;
    public List<SoundType> SoundQueue = new List<SoundType>();

    public static SoundManager Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Created only in Awake of the surviving instance.
    /// </summary>
    private List<GameObject> loopSoundObject;

    // Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            loopSoundObject = new List<GameObject>();
        }
        else
        {
            Destroy(this);
            Destroy(gameObject);
        }
    }

    void Start()
    {
        
    }

    public void PlayAudioClip(SoundType type)
    {
        float soundVolume = 1.0f;

        if (PlayerPrefs.HasKey("SoundVolume"))
            soundVolume = PlayerPrefs.GetFloat("SoundVolume");

        Play(audioClip[(int)type], soundVolume);
    }

    public void PlayAudioClipLoop(SoundType type)
    {
        float soundVolume = 1.0f;

        if (PlayerPrefs.HasKey("SoundVolume"))
            soundVolume = PlayerPrefs.GetFloat("SoundVolume");

        // A clip already looping is not started a second time.
        if (!FindAudioClipLoop(type))
        {
            PlayLoop(audioClip[(int)type], soundVolume);
        }
    }

    public void StopAudioClipLoop(SoundType type)
    {
        // Loops are matched by object name, so SoundTypes sharing a clip share one loop; only the
        // first match is removed.
        string findObjectName = "Audio: " + audioClip[(int)type].name;

        for (int i = 0; i < loopSoundObject.Count; ++i)
        {
            if (loopSoundObject[i].name == findObjectName)
            {
                Destroy(loopSoundObject[i]);
                loopSoundObject.RemoveAt(i);
                break;
            }
        }
    }

    public bool FindAudioClipLoop(SoundType type)
    {
        string findObjectName = "Audio: " + audioClip[(int)type].name;
        
        for (int i = 0; i < loopSoundObject.Count; ++i)
        {
            if (loopSoundObject[i].name == findObjectName)
            {
                return true;
            }
        }
        return false;
    }

    public void PlayMusic(MusicType type)
    {
        if (playingMusic != type)
        {
            PlayMusic(musicClip[(int)type]);
            // StopMusic resets playingMusic, so the same track can be started again.
            playingMusic = type;
        }
    }

    public AudioSource Play(AudioClip clip)                        { return Play(clip, 1, 1); }
    public AudioSource Play(AudioClip clip, float volume)        { return Play(clip, volume, 1); }
    public AudioSource PlayLoop(AudioClip clip, float volume)
    {
        GameObject go = new GameObject( "Audio: " + clip.name );
        DontDestroyOnLoad(go);

        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = 1f;
        source.loop = true;
        source.Play();

        loopSoundObject.Add(go);

        return source;
    }

    public AudioSource PlayMusic(AudioClip clip)
    {
        return PlayMusic(clip, 1f);

    }

    public AudioSource Play(AudioClip clip, float volume, float pitch)
    {
        GameObject go = new GameObject( "Audio: " + clip.name );

        DontDestroyOnLoad(go);
        AudioSource source = go.AddComponent<AudioSource>();

        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.PlayOneShot(clip);
        // The object is destroyed after clip.length seconds.
        Destroy(go, clip.length);

        return source;
    }

    public AudioSource PlayMusic(AudioClip clip, float volume)
    {
        audio.clip = clip;
        // Without a stored "BgmVolume" the source keeps its current volume; with one it is scaled
        // by 0.6.
        if(PlayerPrefs.HasKey("BgmVolume"))
            audio.volume = PlayerPrefs.GetFloat("BgmVolume") * 0.6f;
        audio.Play();
        return audio;
    }

    public AudioSource Play(AudioClip clip, Vector3 point)        { return Play(clip, point, 1); }
    public AudioSource Play(AudioClip clip, Vector3 point, float volume)    { return Play(clip, point, volume, 1); }
    /// <summary>
    /// This variant is not kept across scene loads, unlike the others.
    /// </summary>
    public AudioSource Play(AudioClip clip, Vector3 point, float volume, float pitch)
    {

        GameObject go = new GameObject( "Audio: " + clip.name );
        go.transform.position = point;
        AudioSource source = go.AddComponent<AudioSource>();

        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;

        source.PlayOneShot(clip);
        Destroy(go, clip.length);

        return source;
    }

    public void SetMusicVolume(float vol)
    {
        audio.volume = vol;
    }

    public void StopMusic()
    {
        audio.Stop();
        playingMusic = MusicType.MusicCount;
    }

    //Audio Quene
    bool isPlayQueue = false;
    public void PlayAudioClipByQueue(SoundType type)
    {
        SoundQueue.Add(type);

        // isPlayQueue keeps a single coroutine running; sounds added while it runs join the same
        // queue.
        if (isPlayQueue == false)
        {
            isPlayQueue = true;
            StartCoroutine(PlayAudioByQueue());
        }
    }

    IEnumerator PlayAudioByQueue()
    {
        float soundVolume = 1.0f;

        if (PlayerPrefs.HasKey("SoundVolume"))
            soundVolume = PlayerPrefs.GetFloat("SoundVolume");

            while (SoundQueue.Count > 0)
            {
                Play(audioClip[(int)SoundQueue[0]], soundVolume);
                // The head stays in the queue until its clip length has passed, so SoundQueue[0]
                // is the sound playing; volume is read once when the coroutine starts.
                yield return new WaitForSeconds(audioClip[(int)SoundQueue[0]].length);
                SoundQueue.RemoveAt(0);
            }
        
        isPlayQueue = false;
    }
}
