/*
 * Companion figure picker pop-up. Show pops in the mask, the panel and the figures with staggered
 * delays, and after 1 s a close button near the canvas's top-right corner. Unlike the backdrop
 * picker, the callback fires only at the end of the closing animation. A plain close therefore
 * also reports m_index, which stays 0 unless a figure was picked, and the scene controller reads 0
 * as no figure.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Show page people select pop up.
/// </summary>
public class ShowPagePeopleSelectPopUp : MonoBehaviour
{
	public Image mask;
	public Image btnClose;
	public RectTransform container;
	public Transform[] people;
	private int m_index;

	public event System.Action<int> OnCallBack;

	private void Awake ()
	{
		Color temp = mask.color;
		temp.a = 0;
		mask.color = temp;
		container.localScale = Vector3.zero;
		btnClose.transform.localScale = Vector3.zero;
	}

	public void Show (System.Action<int> callBack)
	{
		OnCallBack += callBack;

		mask.DOFade (0.5f, 0.25f);
		container.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutBack).SetDelay (0.2f);

		for (int i = 0; i < people.Length; i++) {
			people [i].localScale = Vector3.zero;
			people [i].DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack).SetDelay (0.3f + 0.1f * i);
		}

		StartCoroutine (PlayShowSound ());

		RectTransform canvasRT = GameObject.Find ("/Canvas").transform as RectTransform;
		// Places the button 50 units in from half the canvas size on each axis; a 1024×768 canvas
		// gives (462, 334).
		btnClose.rectTransform.anchoredPosition = new Vector2 (canvasRT.sizeDelta.x / 2 - 50, canvasRT.sizeDelta.y / 2 - 50);
		btnClose.transform.DOScale (Vector3.one, 0.5f).SetDelay (1f).SetEase (Ease.OutBounce);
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

	public void OnClickPeople (int index)
	{
		if (enabled) {
			AudioManager.Instance.PlaySoundEffect ("UI/button1");

			enabled = false;
			// The index is stored here because the callback only reads it once Close's fade
			// finishes.
			m_index = index;
			Close ();
		}
	}

	public void OnClickClose ()
	{
		if (enabled) {
			AudioManager.Instance.PlaySoundEffect ("UI/button1");
			Close ();
		}
	}

	private void Close ()
	{
		enabled = false;

		for (int i = 0; i < people.Length; i++) {
			// Figure i starts shrinking 0.2 + 0.1·i s in, and the mask fade waits 1 s, so most
			// figures are gone before the callback runs.
			people [i].DOScale (Vector3.zero, 0.5f).SetDelay (0.2f + 0.1f * i).SetEase (Ease.InBack);
		}
		btnClose.transform.DOScale (Vector3.zero, 0.5f).SetEase (Ease.InBack);

		mask.DOFade (0, 0.25f).SetDelay (1f).OnComplete (delegate {
			if (OnCallBack != null) {
				OnCallBack (m_index);
			}
			OnCallBack = null;
			Destroy (gameObject);
		});
	}
}
