/*
 * Destroys its GameObject delay seconds after Start; Reset restarts that countdown.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {

	public float delay;

	void Start() {
		Invoke("DestroyThis", delay);
	}

	void DestroyThis() {
		ParticleSystem m = GetComponent<ParticleSystem>();
		if (m) {
			m.Stop();
			// A 2 s particle duration delays destruction by 1 s.
			Destroy(gameObject, m.duration * 0.5f);
		} else {
			Destroy(gameObject);
		}
	}

	public void Reset() {
		CancelInvoke();
		Invoke("DestroyThis", delay);
	}
}
