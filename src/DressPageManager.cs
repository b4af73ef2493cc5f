/*
 * Runs the dress-up scene. After preloading, it removes any loading overlay and initializes the
 * model. NextScene lets the player pick a background, then carries that choice and the model into
 * the ShowPage scene through BasePageManager.sharedData.
 */
using UnityEngine;
/// <summary>
/// 换装主场景
/// </summary>
public class DressPageManager : BasePageManager
{
    static public DressPageManager Instance;

    public DressModelController modelController;

    public DressPageUIController uicontroller;

    public Transform bgSelectPopPrefab;

    private SceneLoading2 m_sceneLoading2;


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

        // Model setup waits for preloading, so ShowDefault's cacheSprite lookups only run after it
        // has finished.
        modelController.InitModel();
    }

    public void NextScene()
    {
        if (enabled) {

            Transform temp = Instantiate<Transform>(bgSelectPopPrefab);
            temp.SetParent(GameObject.Find("/Canvas").transform);
            temp.localPosition = Vector3.zero;
            temp.localScale = Vector3.one;
            temp.GetComponent<ShowPageBgSelectPopUp>().Show((index) =>
            {
                BasePageManager.sharedData["bgindex"] = index;
                // The model is detached first because DontDestroyOnLoad keeps only root objects;
                // it then survives the scene load and is stored for InitModel to use.
                modelController.transform.parent = null;
                DontDestroyOnLoad(modelController.gameObject);
                BasePageManager.sharedData["model"] = modelController.gameObject;

                GameObject go = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("SceneLoading2"));
                go.name = "[SceneLoading2]";
                go.GetComponent<SceneLoading2>().delay = 0.75f;
                SceneLoadingAdsController sceneAdsController = go.AddComponent<SceneLoadingAdsController>();
                sceneAdsController.nextScene = "ShowPage";
             });
            
        }
}

  
}
