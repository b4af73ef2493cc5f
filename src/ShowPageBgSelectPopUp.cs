/*
 * Backdrop picker pop-up. Show registers the caller's callback and pops in the mask, the panel and
 * the bottles with staggered delays. Picking a bottle plays a burst at it, triggers the stage
 * flash, calls back with the bottle's index and closes. The behaviour's enabled flag is the guard
 * that lets only one pick or close run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Show page bg select pop up.
/// </summary>
public class ShowPageBgSelectPopUp : MonoBehaviour
{
	public Image mask;
	public RectTransform container;
	public Transform[] bottles;
	public ParticleSystem particle;

	public event System.Action<int> OnCallBack;

	private void Awake ()
	{
		Color temp = mask.color;
		temp.a = 0;
		mask.color = temp;
		container.localScale = Vector3.zero;
	}

	public void Show (System.Action<int> callBack)
	{
		OnCallBack += callBack;

		mask.DOFade (0.5f, 0.25f);
		container.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutBack).SetDelay (0.2f);

		for (int i = 0; i < bottles.Length; i++) {
			bottles [i].localScale = Vector3.zero;
			// Bottle i starts growing 0.3 + 0.1·i s in, so the third bottle starts at 0.5 s.
			bottles [i].DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack).SetDelay (0.3f + 0.1f * i);
		}
		StartCoroutine (PlayShowSound ());
	}

	private IEnumerator PlayShowSound ()
	{
		yield return new WaitForSeconds (0.1f);
		AudioManager.Instance.PlaySoundEffect ("UI/button2");
		yield return new WaitForSeconds (0.2f);
		AudioManager.Instance.PlaySoundEffect ("UI/button2");
		yield return new WaitForSeconds (0.2f);
		AudioManager.Instance.PlaySoundEffect ("UI/button2");
	}

	public void OnClickBottle (int index)
	{
		// Cleared right away, so further bottle or close clicks during the effect are ignored.
		if (enabled) {
			enabled = false;

			AudioManager.Instance.PlaySoundEffect ("Tools/magic");
			
			StartCoroutine (ShowBottleEffect (index));
		}
	}

	private IEnumerator ShowBottleEffect (int index)
	{
		particle.transform.position = bottles [index].position;
		particle.Play ();

		// With the stage manager present, the callback waits until the flash is fully white (0.5
		// s), so the backdrop swaps while it is covered.
		yield return new WaitForSeconds (0.5f);
		if (ShowPageManager.Instance) {
			ShowPageManager.Instance.uiController.ShowMask(0.5f, 0.4f);
			yield return new WaitForSeconds (0.5f);
		}

		if (OnCallBack != null) {
			OnCallBack (index);
		}

		Close ();
	}

	public void OnClickClose ()
	{
		if (enabled) {
			AudioManager.Instance.PlaySoundEffect ("UI/button_shop_pop");

			Close ();
		}
	}

	private void Close ()
	{
		enabled = false;

		mask.DOFade (0, 0.3f);
		container.DOScale (Vector3.zero, 0.4f).SetEase (Ease.InBack).OnComplete (delegate {
			// The callback is dropped before destruction, so it cannot fire again.
			OnCallBack = null;
			Destroy(gameObject);
		});
	}
}
