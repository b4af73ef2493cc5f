/*
 * Two seconds after the scene starts, activates the assigned SceneLoading object through a
 * string-named Invoke.
 */
using UnityEngine;


public class LanchPageViewController : MonoBehaviour {
    public SceneLoading sceneLoading;

    // Use this for initialization
    void Start () {
        Invoke("OnLauchAnimOver", 2.0f);
    }

    void OnLauchAnimOver()
    {
        sceneLoading.gameObject.SetActive(true);
    }
}
