/*
 * Plays the guide page's music and, when the app is paused, freezes its animators and animation
 * audio. On resume it shows a SceneLoading2 overlay with an ads controller, and restarts the
 * animators and audio only once that overlay is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuideOverPageManager : MonoBehaviour
{
    public AudioClip bgMusic;

    public Animator[] animators;
    public AnimationAudios[] animAudios;

    private SceneLoading2 m_adLoading;
    // Use this for initialization
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        AudioManager.Instance.PlayBgMusic(bgMusic);
    }



    void OnRemoveAdLoading()
    {
        // Clearing the reference lets the next resume create a new overlay.
        m_adLoading = null;
        foreach (var item in animators)
        {
            item.enabled = true;
        }

        foreach (var item in animAudios)
        {
            item.ResumeAudio();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            foreach (var item in animators)
            {
                item.enabled = false;
            }

            foreach (var item in animAudios)
            {
                item.StopAudio();
            }
        }
        else
        {
            // No overlay is added if this page already has one or if any object tagged
            // SceneLoading exists, so repeated resumes do not stack overlays.
            if (! m_adLoading && GameObject.FindGameObjectWithTag("SceneLoading") == null)
            {
                GameObject go = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("SceneLoading2"));
                m_adLoading = go.GetComponent<SceneLoading2>();
                m_adLoading.OnRemoved += OnRemoveAdLoading;
                go.AddComponent<SceneLoadingAdsController>();
            }
        }
    }

}
