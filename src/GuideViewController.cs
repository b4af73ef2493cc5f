/*
 * Runs the opening guide, in which three guide objects play their animations one after another.
 * Animator events, passed on by the Guide1/2/3AnimController scripts, slide a bottom dialog in and
 * out. Each OnGuideAnimOver bumps m_index and cross-fades a full-screen mask to swap to the next
 * guide. On the third call it activates the loading object instead.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GuideViewController : MonoBehaviour
{
    public static GuideViewController Instance;
    public Sprite dialog1;
    public Sprite dialog2;
    public Sprite dialog3;
    public RectTransform topAnchor;
    public RectTransform bottomAnchor;
    public Image dialogImage;
    public Image maskImg;
    public Transform guide1;
    public Transform guide2;
    public Transform guide3;
    public SceneLoading loading;

    /// <summary>
    /// Counts finished guides: 1 and 2 pick the next guide to show, and 3 ends the sequence.
    /// </summary>
    int m_index = 0;

    void Awake()
    {
        Instance = this;

        SDKManager.GetInstance().RequestAd(AdType.ShowNativeBanner);
    }

    // Use this for initialization
    IEnumerator Start()
    {
        guide1.gameObject.SetActive(true);
        guide2.gameObject.SetActive(false);
        guide3.gameObject.SetActive(false);

        // All animators start disabled, and guide1's is enabled only after a 0.2 second wait.
        guide1.GetComponent<Animator>().enabled = false;
        guide2.GetComponent<Animator>().enabled = false;
        guide3.GetComponent<Animator>().enabled = false;

        bottomAnchor.anchoredPosition = new Vector2(0f, -250f);

        yield return new WaitForSeconds(0.2f);

        guide1.GetComponent<Animator>().enabled = true;
    }

    public void OnClickSkip()
    {
        AudioManager.Instance.PlaySoundEffect("UI/button2", 1f);

        loading.delay = 0f;
        // Setting the index to 2 means the increment in OnGuideAnimOver brings it to 3, which
        // activates loading at once.
        m_index = 2;
        OnGuideAnimOver();
    }

    public void OnGuide1ShowDialog()
    {
        dialogImage.sprite = dialog1;
        bottomAnchor.DOKill();
        bottomAnchor.DOAnchorPosY(0f, 1.5f).SetEase(Ease.OutCubic);
    }

    public void OnGuide2ShowDialog()
    {
        dialogImage.sprite = dialog2;
        bottomAnchor.DOKill();
        bottomAnchor.DOAnchorPosY(0f, 1.5f).SetEase(Ease.OutCubic);
    }

    public void OnGuide3ShowDialog()
    {
        dialogImage.sprite = dialog3;
        bottomAnchor.DOKill();
        bottomAnchor.DOAnchorPosY(0f, 1.5f).SetEase(Ease.OutCubic);
    }

    public void OnGuideHideDialog()
    {
        bottomAnchor.DOKill();
        bottomAnchor.DOAnchorPosY(-250f, 1f).SetEase(Ease.InCubic);
    }

    public void OnGuideAnimOver()
    {
        m_index++;

        maskImg.enabled = true;
        // The mask starts transparent, so the fade to 1 covers the screen while the guides are
        // swapped underneath.
        maskImg.color = new Color(1, 1, 1, 0);

        if (m_index == 3)
        {
            loading.gameObject.SetActive(true);
        }
        else
        {
            maskImg.DOFade(1f, 0.75f).OnComplete(() =>
            {
                bottomAnchor.DOKill();
                // Snaps the dialog back below the screen, so the next guide's show-dialog event
                // slides it in from hidden.
                bottomAnchor.anchoredPosition = new Vector2(0f, -250f);

                if (m_index == 1)
                {
                    guide1.gameObject.SetActive(false);
                    guide2.gameObject.SetActive(true);
                }
                else if (m_index == 2)
                {
                    guide1.gameObject.SetActive(false);
                    guide2.gameObject.SetActive(false);
                    guide3.gameObject.SetActive(true);
                }

                maskImg.DOFade(0f, 0.75f).OnComplete(() =>
                {
                    maskImg.enabled = false;

                    // The next guide's animator is enabled only after the mask has faded out, so
                    // that guide plays in view.
                    if (m_index == 1)
                    {
                        guide2.GetComponent<Animator>().enabled = true;
                    }
                    else if (m_index == 2)
                    {
                        guide3.GetComponent<Animator>().enabled = true;
                    }
                });
            });
        }
    }
}
