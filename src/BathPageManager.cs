/*
 * Scene entry for the bath page: Awake publishes the singleton that the tools and UI use, Start
 * begins the base preload, and when preloading completes the loading overlay is removed if present
 * and the model is initialised.
 */
using UnityEngine;

public class BathPageManager : BasePageManager
{
    public static BathPageManager Instance;

    public BathtubController bathtubController;
    public BathModelController modelController;
    public BathPageUIController uiController;

    private SceneLoading2 m_sceneLoading2;

    void Awake()
    {
        Instance = this;
    }

    void Start()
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
            m_sceneLoading2 = null;//加载完后不需要该脚本
        }

        modelController.InitModel();
    }
}
