/*
 * Forwards Animator events from the second guide animation to the shared GuideViewController,
 * which shows the second dialog, hides it, or moves on to the next guide.
 */
using UnityEngine;

public class Guide2AnimController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public void OnGuideShowDialog()
    {
        GuideViewController.Instance.OnGuide2ShowDialog();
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
