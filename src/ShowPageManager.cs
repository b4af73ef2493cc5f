/*
 * Publishes itself as Instance so the stage controllers and pop-ups can reach each other, starts
 * the base preload, and on completion removes any loading overlay found at start and sets up the
 * model.
 */
using UnityEngine;

/// <summary>
/// Show page manager.
/// </summary>
public class ShowPageManager : BasePageManager
{
	/// <summary>
	/// The instance.
	/// </summary>
	public static ShowPageManager Instance;
	public ShowPageModelController modelController;
	public ShowPageSceneController sceneController;
	public ShowPageUIController uiController;
	private SceneLoading2 m_sceneLoading2;

	private void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		m_sceneLoading2 = GameObject.FindObjectOfType<SceneLoading2> ();
		StartPreLoad ();
	}

	protected override void PreLoadComplete()
	{
		base.PreLoadComplete();

		if (m_sceneLoading2) {
			m_sceneLoading2.StartCoroutine (m_sceneLoading2.RemoveLoading());
			m_sceneLoading2 = null;
		}

		modelController.InitModel ();
	}
}
