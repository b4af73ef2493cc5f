/*
 * Forwards Animator events from the first guide animation to the shared GuideViewController, which
 * shows the first dialog, hides it, or moves on to the next guide.
 */
using UnityEngine;

public class Guide1AnimController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public void OnGuideShowDialog()
    {
        GuideViewController.Instance.OnGuide1ShowDialog();
    }

    public void OnGuideHideDialog()
    {
        GuideViewController.Instance.OnGuideHideDialog();
    }

    public void OnAnimOver()
    {
        GuideViewController.Instance.OnGuideAnimOver();
    }
}
