using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton that plays the game's sounds by name. Each sound gets its own AudioSource:
/// 2D sounds under this object, 3D sounds at a position or on a transform. A sound whose name holds
/// "loop" plays until it is stopped; the others are released after SoundDuration seconds. Music
/// plays the current playlist.
/// </summary>
public class Sound : MonoBehaviour
{
    public AudioSource Music;
    public float SoundDuration = 2f;

    private static Sound sInstance;
    public static Sound Get
    {
        get { return sInstance; }
    }

    Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();
    List<AudioSource> mSources = new List<AudioSource>();

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    public AudioSource Play(string soundName)
    {
        return Create(soundName, transform, transform.position);
    }

    public AudioSource Play3D(string soundName, Vector3 position)
    {
        return Create(soundName, transform, position);
    }

    /// <summary>
    /// With follow, the sound is parented to the transform and moves with it, and StopSound on that
    /// transform stops it.
    /// </summary>
    public AudioSource Play3DAndReturnSoundResult(string soundName, Transform target, bool follow)
    {
        return Create(soundName, follow ? target : transform, target.position);
    }

    public void StopSound(Transform target, string soundName)
    {
        foreach (AudioSource source in target.GetComponentsInChildren<AudioSource>())
        {
            if (mSources.Contains(source) && source.clip.name == soundName)
            {
                Release(source);
            }
        }
    }

    public void StopAllOfSound(string soundName)
    {
        foreach (AudioSource source in mSources.ToArray())
        {
            if (source == null || source.clip.name == soundName)
            {
                Release(source);
            }
        }
    }

    public void ChangeMusicVolume(float volume)
    {
        Music.volume = volume;
    }

    public void ChangePlaylist(string playlist)
    {
        Music.clip = Clip(playlist);
        Music.loop = true;
        Music.Play();
    }

    AudioClip Clip(string soundName)
    {
        AudioClip clip;
        if (!mClips.TryGetValue(soundName, out clip))
        {
            clip = new AudioClip { name = soundName };
            mClips[soundName] = clip;
        }
        return clip;
    }

    AudioSource Create(string soundName, Transform parent, Vector3 position)
    {
        if (string.IsNullOrEmpty(soundName))
        {
            return null;
        }

        mSources.RemoveAll(s => s == null);
        GameObject go = new GameObject(soundName);
        go.transform.SetParent(parent, false);
        go.transform.position = position;

        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Clip(soundName);
        source.loop = soundName.ToLowerInvariant().Contains("loop");
        source.Play();
        mSources.Add(source);

        if (!source.loop)
        {
            Destroy(go, SoundDuration);
        }
        return source;
    }

    void Release(AudioSource source)
    {
        mSources.Remove(source);
        if (source != null)
        {
            source.Stop();
            Destroy(source.gameObject);
        }
    }
}
