/*
 * A shop dialog that fades its mask to half alpha and scales its box in from zero on start. On
 * close, it ignores further clicks, reverses both animations and destroys itself when the shrink
 * finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopPopUpController : MonoBehaviour
{
	public Image mask;
	public RectTransform container;

	void Awake()
	{
		var panelColor = mask.color;
		panelColor.a = 0;
		mask.color = panelColor;

		// Awake hides the mask and box before the first frame so that the Start tweens begin from
		// invisible.
		container.localScale = Vector3.zero;
	}

	// Use this for initialization
	void Start ()
	{
		mask.DOFade(0.5f, 0.25f);
		container.DOScale(Vector3.one, 0.3f).SetDelay(0.2f).SetEase(Ease.OutBack);
	}

	public void OnClickClose()
	{
		if (enabled)
		{
			Close();
		}
	}

	private void Close()
	{
		enabled = false;
		mask.DOFade(0, 0.25f);
		container.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
		{
			Destroy(this.gameObject);
		});
	}

}
