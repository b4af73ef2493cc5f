/*
 * Stops the guide animators and audio when the app is paused. On resume it spawns a SceneLoading2
 * overlay with an ad controller. The animators and audio start again only when that overlay
 * reports its removal through OnRemoved.
 */
using UnityEngine;

public class GuideController : MonoBehaviour
{
    public Animator[] animators;
    public AnimationAudios[] animAudios;
    SceneLoading2 m_adLoading;

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            foreach (var a in animators)
            {
                a.enabled = false;
            }
            foreach (var a in animAudios)
            {
                a.StopAudio();
            }
        }
        else
        {
            // The null check stops repeated resumes from spawning a second overlay while one is
            // still showing.
            if (!m_adLoading)
            {
                GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("SceneLoading2"));
                m_adLoading = go.GetComponent<SceneLoading2>();
                m_adLoading.OnRemoved += OnRemoveAdLoading;
                go.AddComponent<SceneLoadingAdsController>();
            }
        }
    }

    void OnRemoveAdLoading()
    {
        // Clearing the reference lets the next resume create a fresh overlay.
        m_adLoading = null;

        foreach (var a in animators)
        {
            a.enabled = true;
        }
        foreach (var a in animAudios)
        {
            a.ResumeAudio();
        }
    }
}
