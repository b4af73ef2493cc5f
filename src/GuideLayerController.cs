/*
 * Forwards each call to the matching method on the GuideOverViewController singleton, giving
 * objects that hold this component a local entry point.
 */
using UnityEngine;

public class GuideLayerController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

	

    public void ShowDialog3()
    {
        GuideOverViewController.Instance.ShowDialog3();
    }

    public void ShowDialog4()
    {
        GuideOverViewController.Instance.ShowDialog4();
    }

    public void ShowDialog5()
    {
        GuideOverViewController.Instance.ShowDialog5();
    }

    public void AnimOver()
    {
        GuideOverViewController.Instance.AnimOver();
    }

    /// <summary>
    /// Forwards to GameLayerScaleOver, not to a method of the same name.
    /// </summary>
    public void ShowNextScene()
    {
        GuideOverViewController.Instance.GameLayerScaleOver();
    }

}
