/*
 * Survives the scene change, covers the screen with a CanvasGroup, loads nextScene asynchronously,
 * then fades the cover out and destroys itself, raising OnLoadStart, OnLoading and OnLoadEnd along
 * the way. When loadedFade is false, it fades in before loading and waits for isDone. When it is
 * true, it holds back activation, waits until progress reaches 0.9, fades in, and then activates
 * the scene.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoading : MonoBehaviour
{
	public CanvasGroup group;
	public float tweenTime = 0.5f;
	public float delay;
	public string nextScene;
	public bool loadedFade;
	public event System.Action OnLoadStart;
	public event System.Action OnLoading;
	public event System.Action OnLoadEnd;
	private AsyncOperation m_ao;

	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	IEnumerator Start()
	{
		group.alpha = 0;
		yield return new WaitForSeconds(delay);
		if (OnLoadStart != null)
		{
			OnLoadStart();
		}

		if (!loadedFade)
		{
			yield return group.DOFade(1f, tweenTime).WaitForCompletion();
		}

		if (OnLoading != null)
		{
			OnLoading();
		}

		m_ao = SceneManager.LoadSceneAsync(nextScene);//开始异步加载
		if (loadedFade)
		{
			m_ao.allowSceneActivation = false;//加载完成后不自动进入新场景，通过手动设置allowSceneActivation的值，可以来控制新场景的进入时机
		}

		if (loadedFade)
		{
			// While allowSceneActivation is false, Unity stops progress at 0.9 until activation is
			// allowed, so 0.9 means loaded but not yet shown.
			while (m_ao.progress < 0.9f)
			{
				print("Loading scene ..." + m_ao.progress * 100);
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			while (!m_ao.isDone)
			{
				yield return 0;
			}
		}

		if (loadedFade)
		{
			yield return group.DOFade(1f, tweenTime).WaitForCompletion();
			m_ao.allowSceneActivation = true;//手动设置为true后立马进入新场景
		}
		m_ao = null;
		Resources.UnloadUnusedAssets();

		// This fade-out runs in the new scene, which works because Awake marked the object
		// DontDestroyOnLoad.
		yield return group.DOFade(0f, tweenTime).SetDelay(0.2f).WaitForCompletion();

		if (OnLoadEnd != null)
		{
			OnLoadEnd();
		}
		Destroy(this.gameObject);
	}

	void Update()
	{
		if (m_ao != null && !loadedFade)
		{
		    print("Loading scene ..." + m_ao.progress);
		}
	}
}
