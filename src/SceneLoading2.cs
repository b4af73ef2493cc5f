/*
 * The loading overlay prefab's component (the prefab is tagged "SceneLoading"), driven by
 * SceneLoadingAdsController. ShowLoading keeps the overlay across scenes, waits delay, fades the
 * cover in and raises OnLoadStart. LoadScene loads nextScene and raises OnLoadEnd. RemoveLoading
 * fades the cover out, raises OnRemoved and destroys the overlay.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoading2 : MonoBehaviour
{
	public CanvasGroup group;
	public float tweenTime = 0.5f;
	public float delay;
	public string nextScene;
	public event System.Action OnLoadStart;
	public event System.Action OnLoadEnd;
	public event System.Action OnRemoved;

	public IEnumerator ShowLoading()
	{
		DontDestroyOnLoad(this.gameObject);
		group.alpha = 0;
		yield return new WaitForSeconds(delay);
		yield return group.DOFade(1f, tweenTime).WaitForCompletion();
		if (OnLoadStart != null)
		{
			OnLoadStart();
		}
	}

	public IEnumerator LoadScene()
	{
		AsyncOperation ao = SceneManager.LoadSceneAsync(nextScene);
		while (!ao.isDone)
		{
			yield return 0;
		}
		Resources.UnloadUnusedAssets();
		if (OnLoadEnd != null)
		{
			OnLoadEnd();
		}
	}

	public IEnumerator RemoveLoading()
	{
		yield return group.DOFade(0f, tweenTime).WaitForCompletion();
		if (OnRemoved != null)
		{
			OnRemoved();
		}
		Destroy(this.gameObject);
	}
}
