/*
 * Sets itself as Instance, starts the base preload, then removes the loading screen and calls
 * InitModel once preloading completes.
 */
using UnityEngine;

public class MakeupPageManager : BasePageManager
{
    public static MakeupPageManager Instance;

    public MakeupModelController modelController;
    public MakeupPageUIController uiController;

    SceneLoading2 m_sceneLoading2;
    private void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start ()
    {
        m_sceneLoading2 = GameObject.FindObjectOfType<SceneLoading2>();
        StartPreLoad();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();

        if (m_sceneLoading2)
        {
            // The removal coroutine runs on the loading object itself; the field is nulled so this
            // happens once.
            m_sceneLoading2.StartCoroutine(m_sceneLoading2.RemoveLoading());
            m_sceneLoading2 = null;
        }

        modelController.InitModel();
    }
}
