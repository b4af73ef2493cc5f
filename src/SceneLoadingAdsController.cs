/*
 * Drives a SceneLoading2 on the same object: Start subscribes to its load start and end events and
 * shows the loading screen. Two seconds after loading starts, it either removes the overlay when
 * nextScene is empty, or hands nextScene to the loader and starts the scene load. On load end it
 * removes the overlay if isAutoRemoveLoading is set.
 */
using UnityEngine;

/// <summary>
/// Scene loading ads controller
/// </summary>
/// Require SceneLoading2
[RequireComponent(typeof(SceneLoading2))]
public class SceneLoadingAdsController : MonoBehaviour
{

    private SceneLoading2 m_loading;
    public string nextScene;

    public bool isAutoRemoveLoading = true;

    public SceneLoading2 loading { get { return m_loading; } }

    void Start()
    {
        m_loading = GetComponent<SceneLoading2>();
        m_loading.OnLoadStart += OnLoadStart;
        m_loading.OnLoadEnd += OnLoadEnd;

        m_loading.StartCoroutine(m_loading.ShowLoading());
    }

    void OnLoadStart()
    {
        // Invoked by name after a fixed 2 s delay.
        Invoke ("OnAdsClose", 2f);
    }

    void OnLoadEnd()
    {
        if(isAutoRemoveLoading)
        {
            m_loading.StartCoroutine(m_loading.RemoveLoading());
        }
    }

    /// <summary>
    /// 广告展示完毕
    /// </summary>
    void OnAdsClose()
    {
        if (string.IsNullOrEmpty(nextScene))
        {
                m_loading.StartCoroutine(m_loading.RemoveLoading());
        }
        else
        {
            m_loading.nextScene = nextScene;
            m_loading.StartCoroutine(m_loading.LoadScene());
        }
    }
}
