/*
 * Starts the map's background music through AudioManager after a 0.1-second wait.
 */
using UnityEngine;
using System.Collections;

public class MapPageManager : MonoBehaviour
{
    public AudioClip bgMusic;

    // Use this for initialization
    IEnumerator Start ()
    {
        yield return new WaitForSeconds(0.1f);
        AudioManager.Instance.PlayBgMusic(bgMusic);
    }
}
