/*
 * A confirmation dialog created by CreateAlert from the ConfirmPopUp resource under the root
 * Canvas. Show sets the text, adds the callback and animates the mask and box in. The YES and NO
 * buttons store the result and start Close. The callback receives the result only after the shrink
 * tween finishes, and then the dialog destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpController : MonoBehaviour
{
	public Image mask;
	public RectTransform container;
	public Text txtInfo;

	public event System.Action<bool> OnCallBack;

	void Awake()
	{
		var panelColor = mask.color;
		panelColor.a = 0;
		mask.color = panelColor;

		container.localScale = Vector3.zero;
	}

	public void Show(string info, System.Action<bool> callBack)
	{
		txtInfo.text = info;
		// Callbacks accumulate with +=; all of them are called once with the same result and then
		// cleared.
		OnCallBack += callBack;
		mask.DOFade(0.5f, 0.25f);
		container.DOScale(Vector3.one, 0.3f).SetDelay(0.2f).SetEase(Ease.OutBack);
	}

	private bool m_result;
	
	public void OnClickYES()
	{
		if (enabled)
		{
			AudioManager.Instance.PlaySoundEffect("UI/button1");
			m_result = true;
			Close();
		}
	}

	public void OnClickNO()
	{
		if (enabled)
		{
			AudioManager.Instance.PlaySoundEffect("UI/button1");
			m_result = false;
			Close();
		}
	}

	private void Close()
	{
		// Disabling first makes any button press during the closing tween do nothing.
		enabled = false;
		mask.DOFade(0, 0.25f);
		container.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
		{
			if (OnCallBack != null)
			{
				OnCallBack(m_result);
			}
			OnCallBack = null;
			Destroy(this.gameObject);
		});
	}


	public static ConfirmPopUpController CreateAlert()
	{
		// Returns null if the prefab cannot be loaded; after reparenting, the instance is reset to
		// unit scale and centred.
		RectTransform prefab = Resources.Load<RectTransform>("ConfirmPopUp");
		if (prefab)
		{
			RectTransform confirmPopUp = Instantiate<RectTransform>(prefab);
			confirmPopUp.SetParent(GameObject.Find("/Canvas").transform);

			confirmPopUp.localScale = Vector3.one;
			confirmPopUp.localPosition = Vector3.zero;
			
			return confirmPopUp.GetComponent<ConfirmPopUpController>();
		}
		return null;
	}
}
