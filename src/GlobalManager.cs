/*
 * Keeps one persistent GlobalManager across scene loads, sets 60 fps and single touch, and on app
 * resume shows an ad loading screen in scenes other than build indices 0, 2 and 3.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalManager : MonoBehaviour {

	private static GlobalManager m_instance;

	public static GlobalManager Instance {
		get {
			if (m_instance == null) {
				var obj = new GameObject("[GlobalManager]");
				// AddComponent runs Awake at once, which stores the new instance in m_instance.
				return obj.AddComponent<GlobalManager>();
			}
			return m_instance;
		}
	}
	
	private void Awake() {
		// A second copy, such as one placed in a later scene, removes itself.
		if (m_instance) {
			Destroy(gameObject);
			return;
		}
		
		m_instance = this;
		DontDestroyOnLoad(gameObject);
		
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = false;
	}

	private SceneLoading2 m_adLoading;

	// ad
	private void OnApplicationPause(bool pauseStatus) {
		
		if (pauseStatus) {
			return;
		}

		int sceneIndex = SceneManager.GetActiveScene().buildIndex;
		
		if (sceneIndex == 0 || sceneIndex == 2 || sceneIndex == 3) {
			return;
		}
		
		// No second screen is spawned while one from here or one tagged SceneLoading exists.
		if (m_adLoading) {
			return;
		}
		
		var loadingInstantiate = GameObject.FindGameObjectWithTag("SceneLoading");
		
		if (loadingInstantiate != null) {
			return;
		}

		var obj = Instantiate(Resources.Load<GameObject>("SceneLoading2"));
		m_adLoading = obj.GetComponent<SceneLoading2>();
		m_adLoading.OnRemoved += OnRemoveAdLoading;

		obj.AddComponent<SceneLoadingAdsController>();
	}

	private void OnRemoveAdLoading() {
		m_adLoading = null;
	}
}
