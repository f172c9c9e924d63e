// Stand-in for Audio Toolkit (ClockStone: AudioController, AudioObject, AudioItem, AudioSubItem,
// SingletonMonoBehaviour): remembers what plays, the current music and the category volumes; plays nothing.
// No audio data ships, so every audio ID stands for a blank item whose clip has no length: a sound ends on the
// next frame (its completelyPlayedDelegate then fires), music plays until it is stopped or replaced.
using System.Collections.Generic;
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    public static bool DoesInstanceExist()
    {
        return _instance != null;
    }

    internal static T GetOrCreate()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType<T>();
            if (_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
        }
        return _instance;
    }
}

public class AudioSubItem
{
    public AudioClip Clip;
}

public class AudioItem
{
    public string Name;
    public AudioSubItem[] subItems;
}

public class AudioObject
{
    public delegate void AudioEventDelegate(AudioObject audioObject);

    public AudioEventDelegate completelyPlayedDelegate;
    internal readonly bool isMusic;
    internal float volume, startAt;
    internal bool playing, paused;
    internal AudioObject after;

    internal AudioObject(AudioItem item, float volume, float delay, bool isMusic)
    {
        audioItem = item;
        this.volume = volume;
        this.isMusic = isMusic;
        startAt = Time.time + delay;
        playing = true;
    }

    public AudioItem audioItem { get; private set; }

    public string audioID
    {
        get { return audioItem.Name; }
    }

    public bool IsPlaying()
    {
        return playing && !paused && after == null;
    }

    public void Play()
    {
        if (!playing)
        {
            startAt = Time.time;
            playing = true;
            AudioController.Track(this);
        }
        paused = false;
    }

    public void Pause()
    {
        paused = true;
    }

    public void Stop()
    {
        playing = false;
        paused = false;
        after = null;
    }
}

public class AudioController : SingletonMonoBehaviour<AudioController>
{
    static readonly Dictionary<string, AudioItem> _items = new Dictionary<string, AudioItem>();
    static readonly Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();
    static readonly HashSet<string> _pausedCategories = new HashSet<string>();
    static readonly List<AudioObject> _objects = new List<AudioObject>();
    static AudioObject _music;

    public static bool IsValidAudioID(string audioID)
    {
        return !string.IsNullOrEmpty(audioID);
    }

    public static AudioItem GetAudioItem(string audioID)
    {
        if (!IsValidAudioID(audioID))
        {
            return null;
        }
        AudioItem item;
        if (!_items.TryGetValue(audioID, out item))
        {
            var clip = AudioClip.Create(audioID, 0, 1, 44100, false);
            item = new AudioItem { Name = audioID, subItems = new[] { new AudioSubItem { Clip = clip } } };
            _items[audioID] = item;
        }
        return item;
    }

    public static AudioObject Play(string audioID)
    {
        return Play(audioID, 1f, 0f, 0f);
    }

    public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
    {
        return Start(audioID, volume, delay, false);
    }

    public static AudioObject PlayAfter(string audioID, AudioObject playingAudio, float volume = 1f)
    {
        var obj = Start(audioID, volume, 0f, false);
        if (obj != null && playingAudio != null && playingAudio.IsPlaying())
        {
            obj.after = playingAudio;
        }
        return obj;
    }

    public static AudioObject PlayMusic(string audioID, float volume = 1f, float delay = 0f, float startTime = 0f)
    {
        StopMusic();
        var obj = Start(audioID, volume, delay, true);
        if (obj != null)
        {
            _music = obj;
        }
        return obj;
    }

    public static AudioObject GetCurrentMusic()
    {
        return _music != null && _music.playing ? _music : null;
    }

    public static bool StopMusic()
    {
        return StopMusic(0f);
    }

    public static bool StopMusic(float fadeOut)
    {
        var music = GetCurrentMusic();
        _music = null;
        if (music == null)
        {
            return false;
        }
        music.Stop();
        return true;
    }

    public static bool PauseMusic(float fadeOut = 0f)
    {
        var music = GetCurrentMusic();
        if (music == null)
        {
            return false;
        }
        music.Pause();
        return true;
    }

    public static bool UnpauseMusic(float fadeIn = 0f)
    {
        var music = GetCurrentMusic();
        if (music == null || !music.paused)
        {
            return false;
        }
        music.paused = false;
        return true;
    }

    public static bool Stop(string audioID)
    {
        var stopped = false;
        foreach (var obj in _objects.ToArray())
        {
            if (obj.audioID == audioID && obj.playing)
            {
                obj.Stop();
                stopped = true;
            }
        }
        return stopped;
    }

    public static void StopAll()
    {
        foreach (var obj in _objects.ToArray())
        {
            obj.Stop();
        }
        _music = null;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        _categoryVolumes[name] = volume;
    }

    public static void PauseCategory(string categoryName, float fadeOut = 0f)
    {
        _pausedCategories.Add(categoryName);
    }

    public static void UnpauseCategory(string categoryName, float fadeIn = 0f)
    {
        _pausedCategories.Remove(categoryName);
    }

    static AudioObject Start(string audioID, float volume, float delay, bool isMusic)
    {
        var item = GetAudioItem(audioID);
        if (item == null)
        {
            Debug.LogWarning("AudioController: invalid audio ID '" + audioID + "'");
            return null;
        }
        var obj = new AudioObject(item, volume, delay, isMusic);
        Track(obj);
        return obj;
    }

    internal static void Track(AudioObject obj)
    {
        GetOrCreate();
        if (!_objects.Contains(obj))
        {
            _objects.Add(obj);
        }
    }

    // Ends the sounds whose (empty) clip has played and starts the ones queued after them.
    void Update()
    {
        foreach (var obj in _objects.ToArray())
        {
            if (!obj.playing)
            {
                _objects.Remove(obj);
                continue;
            }
            if (obj.after != null && !obj.after.IsPlaying())
            {
                obj.after = null;
                obj.startAt = Time.time;
            }
            if (obj.isMusic || obj.paused || obj.after != null || Time.time < obj.startAt)
            {
                continue;
            }
            obj.playing = false;
            _objects.Remove(obj);
            if (obj.completelyPlayedDelegate != null)
            {
                obj.completelyPlayedDelegate(obj);
            }
        }
    }
}
