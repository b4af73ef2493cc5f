using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 声音管理：背景音乐、音效（PlayOneShot）和可按 id 停止的音乐
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager m_instance;

    public static AudioManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                var obj = new GameObject("[AudioManager]");
                return obj.AddComponent<AudioManager>();
            }
            return m_instance;
        }
    }

    private AudioSource m_bgSource;
    private AudioSource m_effectSource;
    private Dictionary<string, AudioSource> m_musicSources = new Dictionary<string, AudioSource>();

    private void Awake()
    {
        if (m_instance)
        {
            Destroy(gameObject);
            return;
        }
        m_instance = this;
        DontDestroyOnLoad(gameObject);

        m_bgSource = gameObject.AddComponent<AudioSource>();
        m_bgSource.loop = true;
        m_effectSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlayBgMusic(AudioClip clip)
    {
        m_bgSource.clip = clip;
        m_bgSource.Play();
    }

    public void PlaySoundEffect(AudioClip clip, float volume = 1f)
    {
        m_effectSource.PlayOneShot(clip, volume);
    }

    public void PlaySoundEffect(string path, float volume = 1f)
    {
        PlaySoundEffect(Resources.Load<AudioClip>(path), volume);
    }

    /// <summary>
    /// 在单独的 AudioSource 上播放，返回用于 StopMusicByGUID 的 id
    /// </summary>
    public string PlayMusic(AudioClip clip, float volume = 1f, bool loop = false, bool flag = false)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();

        string id = System.Guid.NewGuid().ToString();
        m_musicSources[id] = source;
        return id;
    }

    public string PlayMusic(string path, float volume = 1f, bool loop = false, bool flag = false)
    {
        return PlayMusic(Resources.Load<AudioClip>(path), volume, loop, flag);
    }

    public void StopMusicByGUID(string id)
    {
        AudioSource source;
        if (m_musicSources.TryGetValue(id, out source))
        {
            m_musicSources.Remove(id);
            if (source)
            {
                source.Stop();
                Destroy(source);
            }
        }
    }
}
