using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 动画的声音：暂停时停止，恢复时继续
/// </summary>
public class AnimationAudios : MonoBehaviour
{
    private List<AudioSource> m_pausedAudios = new List<AudioSource>();

    public void StopAudio()
    {
        foreach (var audio in GetComponentsInChildren<AudioSource>())
        {
            if (audio.isPlaying)
            {
                audio.Pause();
                m_pausedAudios.Add(audio);
            }
        }
    }

    public void ResumeAudio()
    {
        foreach (var audio in m_pausedAudios)
        {
            if (audio)
            {
                audio.UnPause();
            }
        }
        m_pausedAudios.Clear();
    }
}
