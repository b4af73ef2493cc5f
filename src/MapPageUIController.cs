/*
 * Runs the map screen's guide intro. When the previous scene left the "guideOverScene" marker in
 * the shared data, the guide slides in and her narration starts; otherwise the bottom group
 * holding her is hidden. The intro ends through DestroyGirl, either when the narration reaches the
 * end of its clip or when skip is pressed. When the app resumes from a pause, an ad loading
 * overlay is created, and the narration resumes only when that overlay is removed. A banner ad is
 * requested on every start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// OnMap page UI Controller.
/// </summary>
public class MapPageUIController : MonoBehaviour
{
	/// <summary>
	/// The bottom anchor.
	/// </summary>
	public RectTransform bottomAnchor;

	/// <summary>
	/// The girl.
	/// </summary>
	public RectTransform girl;

	/// <summary>
	/// The girl audio.
	/// </summary>
	public AudioSource girlAudio;

	/// <summary>
	/// The mask.
	/// </summary>
	public Image mask;

	/// <summary>
	/// The button skip.
	/// </summary>
	public RectTransform btnSkip;

	/// <summary>
	/// The m_ad loading.
	/// </summary>
	private SceneLoading2 m_adLoading;

	/// <summary>
	/// Whether the narration was playing at the last Update.
	/// </summary>
	private bool m_girlTalking;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// The marker is consumed here, so a later visit to this screen skips the intro unless the
		// marker is set again.
		if (BasePageManager.sharedData.ContainsKey("currentScene") && BasePageManager.sharedData["currentScene"] == ("guideOverScene")) {
			BasePageManager.sharedData.Remove("currentScene");
			
			// Slides the guide to x = -200 over 0.75 s after a 0.5 s delay; if an ad overlay is up
			// when the slide ends, OnRemoveAdLoading starts the narration instead.
			girl.DOAnchorPosX (-200, 0.75f).SetDelay (0.5f).OnComplete (() => {
				if (m_adLoading == null && girlAudio) {
					girlAudio.Play ();
				}
			});
		} else {
			bottomAnchor.gameObject.SetActive (false);
		}

		SDKManager.GetInstance().RequestAd(AdType.ShowBanner);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// A clip that plays to its end stops and goes back to 0; a pause keeps its time.
		if (girlAudio && m_girlTalking && !girlAudio.isPlaying && girlAudio.time == 0) {
			DestroyGirl();
		}
		m_girlTalking = girlAudio && girlAudio.isPlaying;
	}

	/// <summary>
	/// Raises the click skip event.
	/// </summary>
	public void OnClickSkip ()
	{
		if (girlAudio) {
			AudioManager.Instance.PlaySoundEffect ("UI/button2");
			DestroyGirl ();
		}
	}

	/// <summary>
	/// Destroies the girl.
	/// </summary>
	private void DestroyGirl ()
	{
		// girlAudio doubles as a run-once flag: destroying the component and nulling the field
		// makes later calls from Update or OnClickSkip do nothing.
		if (girlAudio) {
			Destroy (girlAudio);
			girlAudio = null;

			mask.DOFade (0, 0.3f);
			btnSkip.DOScale (Vector3.zero, 0.5f).SetEase (Ease.InBack);
			// Slides the guide off to x = -611 over 1 s, then destroys the bottomAnchor object
			// that was hidden or shown in Start.
			girl.DOAnchorPosX (-611, 1).OnComplete (() => {
				Destroy (bottomAnchor.gameObject);
			});
		}
	}

	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	/// <param name="pauseStatus">True when the application is paused.</param>
	void OnApplicationPause (bool pauseStatus)
	{
		if (pauseStatus) {
			if (girlAudio && girlAudio.gameObject.activeSelf) {
				girlAudio.Pause ();
			}
		} else {
			// Only one overlay exists at a time; its OnRemoved event clears m_adLoading and
			// resumes the narration.
			if (!m_adLoading) {
				GameObject adLoading = Instantiate (Resources.Load<GameObject> ("SceneLoading2"));
				m_adLoading = adLoading.GetComponent<SceneLoading2> ();
				m_adLoading.OnRemoved += OnRemoveAdLoading;
				adLoading.AddComponent<SceneLoadingAdsController> ();
			}
		}
	}

	/// <summary>
	/// Raises the remove ad loading event.
	/// </summary>
	private void OnRemoveAdLoading ()
	{
		m_adLoading = null;
		if (girlAudio && girlAudio.gameObject.activeSelf) {
			girlAudio.Play ();
		}
	}
}
