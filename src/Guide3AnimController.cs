/*
 * Forwards Animator events from the third guide animation to the shared GuideViewController, which
 * shows the third dialog, hides it, or moves on to the next guide.
 */
using UnityEngine;

public class Guide3AnimController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public void OnGuideShowDialog()
    {
        GuideViewController.Instance.OnGuide3ShowDialog();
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
