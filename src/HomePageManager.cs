/*
 * Waits 0.1 seconds after the scene starts, then gives the assigned clip to the AudioManager as
 * background music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HomePageManager : MonoBehaviour
{
    public AudioClip bgMusic;

    // Use this for initialization
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        AudioManager.Instance.PlayBgMusic(bgMusic);
    }
}
