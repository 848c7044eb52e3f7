/*
 * Plays three kinds of sound: one background track, looping music keyed by Resources path, and a
 * list of effects. Each sound is a child GameObject named after its path and holding one
 * AudioSource. Every sound is created by CreateSource, which loads the clip, sets own volume times
 * master volume, records the own volume and starts it. The stop methods destroy that child, and
 * Update clears effects that have finished. The lazily made instance survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 声音管理：背景音乐、循环音乐（按路径）、音效；音频从 Resources 按路径加载
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_Instance;

    /// <summary>
    /// There is only one background slot; a new PlayBgMusic replaces it.
    /// </summary>
    private AudioSource m_BgMusic;
    private Dictionary<string, AudioSource> m_Musics = new Dictionary<string, AudioSource>();
    private List<AudioSource> m_Effects = new List<AudioSource>();
    // 每个声音自己的音量（播放时传入的 vol），总音量乘在它上面
    private Dictionary<AudioSource, float> m_OwnVolumes = new Dictionary<AudioSource, float>();
    private float m_Volume = 1f;

    public static AudioManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponent<AudioManager>();
            }
            return m_Instance;
        }
    }

    // 总音量
    public float volume
    {
        get { return m_Volume; }
        set
        {
            m_Volume = value;
            // Depends on every child source having an entry, which CreateSource records when it
            // creates the source.
            foreach (AudioSource source in GetComponentsInChildren<AudioSource>())
            {
                source.volume = m_OwnVolumes[source] * m_Volume;
            }
        }
    }

    private AudioSource CreateSource(string path, float vol, bool loop)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        // When the clip is missing, no object is made and null is returned, so every caller checks
        // for null before keeping the source.
        if (clip == null)
        {
            Debug.LogWarning("AudioManager: no audio at " + path);
            return null;
        }
        // The path becomes the object name, which PlayBgMusic and StopSoundEffect compare against.
        GameObject go = new GameObject(path);
        go.transform.SetParent(transform);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.volume = vol * m_Volume;
        // The keys are copied so entries can be removed during the loop. Unity's == null is true
        // for sources already destroyed.
        foreach (AudioSource old in new List<AudioSource>(m_OwnVolumes.Keys))
        {
            if (old == null)
            {
                m_OwnVolumes.Remove(old);
            }
        }
        m_OwnVolumes[source] = vol;
        source.Play();
        return source;
    }

    public void PlayBgMusic(string path, bool loop = true, bool keepIfSame = true)
    {
        // With keepIfSame false, or once the track has ended, the same path is stopped and created
        // again, which restarts it.
        if (keepIfSame && m_BgMusic != null && m_BgMusic.name == path && m_BgMusic.isPlaying)
        {
            return;
        }
        StopBgMusic();
        m_BgMusic = CreateSource(path, 1f, loop);
    }

    public void StopBgMusic()
    {
        if (m_BgMusic != null)
        {
            m_BgMusic.Stop();
            Destroy(m_BgMusic.gameObject);
            m_BgMusic = null;
        }
    }

    public void PlayMusic(string path, float vol = 1f, bool loop = true, bool restart = false, bool unique = true)
    {
        AudioSource source;
        // With unique false, the check is skipped and the new source overwrites the dictionary
        // entry. StopMusicByPath then reaches only the newest source.
        if (unique && m_Musics.TryGetValue(path, out source) && source != null && source.isPlaying)
        {
            if (!restart)
            {
                return;
            }
            StopMusicByPath(path);
        }
        source = CreateSource(path, vol, loop);
        if (source != null)
        {
            m_Musics[path] = source;
        }
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (m_Musics.TryGetValue(path, out source))
        {
            m_Musics.Remove(path);
            if (source != null)
            {
                source.Stop();
                Destroy(source.gameObject);
            }
        }
    }

    public void PlaySoundEffect(string path, float vol = 1f, float delay = 0f, bool overlap = true, bool loop = false)
    {
        if (delay > 0)
        {
            // The coroutine waits and re-enters with delay 0. StopAll's StopAllCoroutines cancels
            // effects still waiting.
            StartCoroutine(PlayDelayed(path, vol, delay, overlap, loop));
            return;
        }
        if (!overlap)
        {
            // Removes every effect with the same path before the new one starts.
            StopSoundEffect(path);
        }
        AudioSource source = CreateSource(path, vol, loop);
        if (source != null)
        {
            m_Effects.Add(source);
        }
    }

    private IEnumerator PlayDelayed(string path, float vol, float delay, bool overlap, bool loop)
    {
        yield return new WaitForSeconds(delay);
        PlaySoundEffect(path, vol, 0, overlap, loop);
    }

    public void StopSoundEffect(string path)
    {
        foreach (AudioSource source in m_Effects.ToArray())
        {
            if (source == null || source.name == path)
            {
                m_Effects.Remove(source);
                if (source != null)
                {
                    Destroy(source.gameObject);
                }
            }
        }
    }

    public void StopAll(bool stopBgMusic)
    {
        StopAllCoroutines();
        // The keys are copied because StopMusicByPath removes entries.
        foreach (string path in new List<string>(m_Musics.Keys))
        {
            StopMusicByPath(path);
        }
        foreach (AudioSource source in m_Effects)
        {
            if (source != null)
            {
                Destroy(source.gameObject);
            }
        }
        m_Effects.Clear();
        // The background track survives unless asked for.
        if (stopBgMusic)
        {
            StopBgMusic();
        }
    }

    // 播完的音效回收
    void Update()
    {
        // Looping effects keep playing and so stay listed until they are stopped.
        foreach (AudioSource source in m_Effects.ToArray())
        {
            if (source == null || !source.isPlaying)
            {
                m_Effects.Remove(source);
                if (source != null)
                {
                    Destroy(source.gameObject);
                }
            }
        }
    }
}
