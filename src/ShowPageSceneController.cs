/*
 * Controls the photo stage's backdrop, its sparkle effects and its companion figures. Exactly one
 * backdrop in bgs is active, and it is tracked in m_currentBg. Its children whose names contain
 * "people" are the figure slots. Switching backdrop hides the effects, empties the slots and
 * resets the effect toggles through the UI controller.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Show page scene controller.
/// </summary>
public class ShowPageSceneController : MonoBehaviour
{
	public ParticleSystem[] particles;
	public Transform[] bgs;
	public Transform showPeopleParticlePrefab;
	private Transform m_currentBg;

	void Start ()
	{
		for (int i = 0; i < bgs.Length; i++) {
			bgs [i].gameObject.SetActive (false);
		}

		if (BasePageManager.sharedData.ContainsKey ("bgindex")) {
			// A "bgindex" entry from an earlier screen picks the starting backdrop and is then
			// removed; its string form must parse to an index within bgs.
			m_currentBg = bgs [int.Parse (BasePageManager.sharedData ["bgindex"].ToString ())];
			BasePageManager.sharedData.Remove ("bgindex");
		} else {
			m_currentBg = bgs [0];
		}
		
		m_currentBg.gameObject.SetActive (true);
	}

	public void ToggleParticle (Toggle btn)
	{
		// The toggle's name must end in a digit from 1 to 9: a name ending in 3 drives
		// particles[2].
		int index = int.Parse (btn.name.Substring (btn.name.Length - 1, 1)) - 1;
		ParticleSystem particle = particles [index];

		if (btn.isOn) {
			particle.gameObject.SetActive (true);
			particle.Play ();
			AudioManager.Instance.PlayMusic ("UI/magic", 1);
			ShowPageManager.Instance.modelController.PlayRandomSound ();
		} else if (particle.gameObject.activeSelf) {
			particle.Stop ();
			particle.gameObject.SetActive (false);
			AudioManager.Instance.PlaySoundEffect ("UI/button_common2");
		}
	}

	public void ShowBg (int index)
	{
		for (int i = 0; i < particles.Length; i++) {
			particles [i].gameObject.SetActive (false);
		}
		
		// Figure sprites are cleared on the old backdrop before it is hidden.
		for (int i = 0; i < m_currentBg.childCount; i++) {
			Transform child = m_currentBg.GetChild (i);
			if (child.name.IndexOf ("people") > -1) {
				child.GetComponent<SpriteRenderer> ().sprite = null;
			}
		}

		for (int i = 0; i < bgs.Length; i++) {
			bgs [i].gameObject.SetActive (false);
		}
		bgs [index].gameObject.SetActive (true);
		m_currentBg = bgs [index];

		ShowPageManager.Instance.uiController.SetParticleBtnsDefault ();
	}

	public void ShowPeople (int index)
	{
		for (int i = 0; i < m_currentBg.childCount; i++) {
			Transform child = m_currentBg.GetChild (i);
			if (child.name.IndexOf ("people") > -1) {
				child.GetComponent<SpriteRenderer> ().sprite = null;
			}
		}

		// Index 0 means no figure, and the slots stay empty. Otherwise slot "people"+index is
		// filled; for example, 2 fills people2 with Show/people_2.png and parents a sparkle burst
		// to it.
		if (index > 0) {
			Transform people = m_currentBg.FindChild ("people" + index);
			people.GetComponent<SpriteRenderer> ().sprite = BasePageManager.cacheSprite ["Show/people_" + index + ".png"];

			Transform particle = Instantiate (showPeopleParticlePrefab);
			particle.parent = people;
			particle.localPosition = Vector3.zero;
			AudioManager.Instance.PlaySoundEffect ("UI/magic");
		}
	}
}
