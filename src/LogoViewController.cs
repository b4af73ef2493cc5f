/*
 * Makes the logo react to clicks once its intro animation has finished. A click that misses the UI
 * and lands on the logo's own 2D collider plays a fire particle burst, a short squash-and-stretch
 * scale and a button sound.
 */
using UnityEngine;
using DG.Tweening;

public class LogoViewController : MonoBehaviour {
    public Transform logo;
    public ParticleSystem fireParticle;

    // Use this for initialization
    void Start () {
	
	}

    void Update()
    {
        if (InputUtil.CheckMouseOnUGUI())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            // A normalizedTime above 1 means the current state on layer 0 has played past its
            // first full loop.
            if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
            {
                if (Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)) == GetComponent<Collider2D>())
                {
                    // Checking isPlaying makes clicks during a burst do nothing, so the effects
                    // never stack.
                    if (!fireParticle.isPlaying)
                    {
                        fireParticle.Play();

                        var seq = DOTween.Sequence();
                        // Squashes to 1.05 by 0.95, stretches to 0.95 by 1.05, then settles back
                        // to 1, over 0.65 seconds in all (0.2 + 0.3 + 0.15).
                        seq.Append(transform.DOScale(new Vector3(1.05f, 0.95f, 1f), 0.2f));
                        seq.Append(transform.DOScale(new Vector3(0.95f, 1.05f, 1f), 0.3f));
                        seq.Append(transform.DOScale(new Vector3(1f, 1f, 1f), 0.15f));
                        seq.Play();

                        AudioManager.Instance.PlaySoundEffect("UI/button_common2", 1f);
                    }
                }
            }
        }
    }
}
