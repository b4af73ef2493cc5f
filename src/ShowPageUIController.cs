/*
 * Drives the photo stage's buttons: a fan of effect toggles, the backdrop, figure and camera
 * pop-ups, and a white full-screen flash. At start, each effect button's designed anchored
 * position is stored, then the button is collapsed to x = 0 and hidden. Showing the fan tweens the
 * buttons out to their stored x; hiding it tweens them back to 0 and deactivates them.
 * m_isShowParticleBtns records the last requested state, so one button can toggle the fan. Each
 * pop-up is created under this transform and reports the player's pick to the scene controller
 * through a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Show page UI controller.
/// </summary>
public class ShowPageUIController : MonoBehaviour
{
	public RectTransform[] particleBtns;
	private Vector2[] m_particleBtnsPos;
	private bool m_isShowParticleBtns;

	public Image mask;
	public Transform bgSelectPopPrefab;
	public Transform peopleSelectPopPrefab;
	public Transform screenshotPopPrefab;

	void Start ()
	{
		mask.gameObject.SetActive (false);

		// Show and hide read m_particleBtnsPos, so this must run before either of them.
		m_particleBtnsPos = new Vector2[particleBtns.Length];
		for (int i = 0; i < particleBtns.Length; i++) {
			m_particleBtnsPos [i] = particleBtns [i].anchoredPosition;
			particleBtns [i].anchoredPosition = new Vector2 (0, particleBtns [i].anchoredPosition.y);
			particleBtns [i].gameObject.SetActive (false);
		}
	}

	public void ShowOrHideParticleBtns ()
	{
		if (m_isShowParticleBtns) {
			HideParticleBtns ();
		} else {
			ShowParticleBtns ();
		}
	}

	private void ShowParticleBtns ()
	{
		AudioManager.Instance.PlaySoundEffect ("UI/button1");
		
		m_isShowParticleBtns = true;
		for (int i = 0; i < particleBtns.Length; i++) {
			RectTransform btn = particleBtns [i];
			btn.gameObject.SetActive (true);

			// Killing running tweens lets a show interrupt a half-finished hide, whose OnComplete
			// would otherwise deactivate the button.
			btn.DOKill ();
			btn.DOAnchorPosX (m_particleBtnsPos [i].x, 0.3f).SetEase (Ease.OutBack);
		}
	}

	public void HideParticleBtns ()
	{
		AudioManager.Instance.PlaySoundEffect ("UI/button1");

		m_isShowParticleBtns = false;
		for (int i = 0; i < particleBtns.Length; i++) {
			RectTransform btn = particleBtns [i];
			// The button is reactivated so the retract tween stays visible even if it was already
			// hidden.
			btn.gameObject.SetActive (true);

			btn.DOKill ();
			btn.DOAnchorPosX (0, 0.3f).SetEase (Ease.InBack).OnComplete (() => {
				btn.gameObject.SetActive (false);
			});
		}
	}

	public void SetParticleBtnsDefault ()
	{
		// Resets the toggles, state and positions at once, with no tweens or sound; ShowBg calls
		// this after a backdrop change.
		m_isShowParticleBtns = false;
		for (int i = 0; i < particleBtns.Length; i++) {
			RectTransform btn = particleBtns [i];
			btn.GetComponent<Toggle> ().isOn = false;

			btn.gameObject.SetActive (false);
			btn.DOKill ();
			btn.anchoredPosition = new Vector2 (0, btn.anchoredPosition.y);
		}
	}

	public void OnClickBgSelectButton ()
	{
		AudioManager.Instance.PlaySoundEffect ("UI/button1");
		Transform bgSelectPop = Instantiate (bgSelectPopPrefab);
		// The pop-up is parented under this transform with zero position and unit scale, so it
		// sits at this transform's origin.
		bgSelectPop.SetParent (transform);
		bgSelectPop.localPosition = Vector3.zero;
		bgSelectPop.localScale = Vector3.one;
		bgSelectPop.GetComponent<ShowPageBgSelectPopUp> ().Show (delegate (int index) {
			ShowPageManager.Instance.sceneController.ShowBg (index);
		});
	}

	public void OnClickPeopleSelectButton ()
	{
		AudioManager.Instance.PlaySoundEffect ("UI/button1");
		Transform peopleSelectPop = Instantiate (peopleSelectPopPrefab);
		peopleSelectPop.SetParent (transform);
		peopleSelectPop.localPosition = Vector3.zero;
		peopleSelectPop.localScale = Vector3.one;
		peopleSelectPop.GetComponent<ShowPagePeopleSelectPopUp> ().Show (delegate(int index) {
			ShowPageManager.Instance.sceneController.ShowPeople (index);
		});
	}

	public void OnClickCamera ()
	{
		AudioManager.Instance.PlaySoundEffect ("UI/button_camera");
		Transform screenshotPop = Instantiate (screenshotPopPrefab);
		screenshotPop.SetParent (transform);
		screenshotPop.localPosition = Vector3.zero;
		screenshotPop.localScale = Vector3.one;
	}

	/// <summary>
	/// Fades a white overlay in to full opacity over 'during', holds it for 'delay', then fades it
	/// out over 'during' and hides it. The defaults take 0.5 + 0.4 + 0.5 = 1.4 s.
	/// </summary>
	public void ShowMask (float during = 0.5f, float delay = 0.4f)
	{
		mask.gameObject.SetActive (true);
		// Moved to the last sibling so it draws over all the other UI.
		mask.transform.SetAsLastSibling ();
		mask.color = new Color (1, 1, 1, 0);
		mask.DOFade (1, during).OnComplete (() => {
			mask.DOFade (0, during).SetDelay (delay).OnComplete (() => {
				mask.gameObject.SetActive (false);
			});
		});
	}
}
