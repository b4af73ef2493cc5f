/*
 * Entry point for the spa page: Awake registers it as the static Instance so tools can reach the
 * model and UI controllers. Start begins preloading, and when preloading ends it removes any
 * loading screen and initializes the model.
 */
using UnityEngine;

public class SpaPageManager : BasePageManager
{
    public static SpaPageManager Instance;
    public SpaModelController   modelController;
    public SpaPageUIController  uiController;

    private SceneLoading2       m_sceneLoading2;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        m_sceneLoading2 = FindObjectOfType<SceneLoading2>();
        StartPreLoad();
    }

    protected override void PreLoadComplete()
    {
        base.PreLoadComplete();

        if (m_sceneLoading2)
        {
            m_sceneLoading2.StartCoroutine(m_sceneLoading2.RemoveLoading());
            m_sceneLoading2 = null;
        }

        modelController.InitModel();
    }
}
