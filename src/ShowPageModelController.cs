/*
 * Puts the dressed model on the photo stage and voices it. If the dressing screen passed a model
 * object through the shared data, that object takes over this placeholder's parent, position and
 * scale, and the placeholder destroys itself. Otherwise the placeholder fills any empty hair,
 * dress and shoe slots with defaults. All voice lines go through PlayModelSound.
 */
using UnityEngine;

/// <summary>
/// Show page model controller.
/// </summary>
public class ShowPageModelController : MonoBehaviour
{
	public SpriteRenderer hairStyle;
	public SpriteRenderer dress;
	public SpriteRenderer shoe;
	
	private AudioSource m_modelAudio;

	void Start ()
	{
		m_modelAudio = GetComponent<AudioSource> ();
	}

	public void InitModel ()
	{
		if (BasePageManager.sharedData.ContainsKey ("model")) {
			Transform model = (BasePageManager.sharedData ["model"] as GameObject).transform;
			// Clears every shared entry, not only "model".
			BasePageManager.sharedData.Clear ();

			model.parent = transform.parent;
			model.position = transform.position;
			model.localScale = transform.localScale;
			DressModelController dressModelController = model.GetComponent<DressModelController> ();
			if (dressModelController != null) {
				dressModelController.PlayModelSound ("ShowPage/photo_leadinline");
				dressModelController.InitModel ();
			}
			
			Destroy (gameObject);
		} else {
			ShowDefault ();
			PlayModelSound ("ShowPage/photo_leadinline");
		}
	}

	private void ShowDefault ()
	{
		// Only empty slots get a default, so sprites already set in the scene are kept.
		if (hairStyle.sprite == null) {
			hairStyle.sprite = BasePageManager.cacheSprite ["Makeup/hair_style/1.png"];
		}
		
		if (dress.sprite == null) {
			dress.sprite = BasePageManager.cacheSprite ["Dress/dress/1.png"];
		}
		
		if (shoe.sprite == null) {
			shoe.sprite = BasePageManager.cacheSprite ["Dress/shoes/1.png"];
		}
	}

	public void PlayRandomSound ()
	{
		// About 40% of calls play nothing, since any roll above 0.6 returns here.
		if (Random.value > 0.6f) {
			return;
		}
		
		// A second roll picks the line: for example 0.75 plays it_looks_so_good_on_me, and a roll
		// of 0.2 or below plays nothing.
		float temp = Random.value;
		if (temp > 0.9f) {
			PlayModelSound ("Model/so_different_now");
		} else if (temp > 0.8f) {
			PlayModelSound ("Model/nice");
		} else if (temp > 0.7f) {
			PlayModelSound ("Model/it_looks_so_good_on_me");
		} else if (temp > 0.6f) {
			PlayModelSound ("Model/aha_i_like_lt");
		} else if (temp > 0.5f) {
			PlayModelSound ("Model/this_is_just_wonderful");
		} else if (temp > 0.4f) {
			PlayModelSound ("Model/cool");
		} else if (temp > 0.3f) {
			PlayModelSound ("Model/so_pretty");
		} else if (temp > 0.2f) {
			PlayModelSound ("Model/wow_look_at_me");
		}
	}

	public void PlayModelSound (string path)
	{
		// A new line is dropped rather than queued while the source is playing.
		if (!m_modelAudio.isPlaying) {
			m_modelAudio.PlayOneShot (Resources.Load<AudioClip> (path));
		}
	}
}
