/*
 * Drives the closing guide scene. A bottom dialog panel slides between y 0 (shown) and -250
 * (hidden) and swaps among three sprites as the Show methods are called. Skipping before AnimOver
 * loads MapPage at once. Skipping after AnimOver plays a scale animation on the game layer and a
 * looping particle spin, and GameLayerScaleOver then starts loading. The enabled flag and
 * m_isSkipped let the skip path run at most once.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GuideOverViewController : MonoBehaviour
{
    public static GuideOverViewController Instance;
    public Sprite dialog4;
    public Sprite dialog5;
    public Sprite dialog6;
    public RectTransform topAnchor;
    public RectTransform bottomAnchor;
    public Image dialogImage;
    public RectTransform btnSkip;
    public ParticleSystem mirrorParticle;

    /// <summary>
    /// Set by AnimOver; it decides whether a skip plays the closing effect or loads right away.
    /// </summary>
    bool m_animIsOver;
    bool m_isSkipped;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // The panel starts 250 units below its resting spot, so the first ShowDialog3 slides it up
        // into view.
        bottomAnchor.anchoredPosition = new Vector2(0f, -250f);

        SDKManager.GetInstance().RequestAd(AdType.ShowNativeBanner);
    }

    public void ShowDialog3()
    {
        dialogImage.sprite = dialog4;
        // DOKill stops any slide that is still running, so two tweens never fight over the
        // position.
        bottomAnchor.DOKill();
        bottomAnchor.DOAnchorPosY(0f, 1.5f).SetEase(Ease.OutCubic);
    }

    public void ShowDialog4()
    {
        bottomAnchor.DOKill();
        // Slides the panel out and swaps the sprite only on completion, so the text changes off
        // screen, then slides it back in.
        bottomAnchor.DOAnchorPosY(-250f, 0.75f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            dialogImage.sprite = dialog5;
            bottomAnchor.DOAnchorPosY(0f, 1.5f).SetEase(Ease.OutCubic);
        });
    }

    public void ShowDialog5()
    {
        bottomAnchor.DOKill();
        bottomAnchor.DOAnchorPosY(-250f, 0.75f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            dialogImage.sprite = dialog6;
            bottomAnchor.DOAnchorPosY(0f, 1.5f).SetEase(Ease.OutCubic);
        });
    }

    public void AnimOver()
    {
        m_animIsOver = true;
        bottomAnchor.DOKill();
        bottomAnchor.DOAnchorPosY(-250f, 0.75f).SetEase(Ease.InCubic);
    }

    public void GameLayerScaleOver()
    {
        // Turning off enabled blocks any later OnClickSkip or tap, since both check it.
        enabled = false;
        AddSceneLoading();
    }

    /// <summary>
    /// A tap skips only after the animation is over; before that, only the skip button works.
    /// </summary>
    void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        if (m_animIsOver && enabled)
        {
            OnClickSkip();
        }
    }

    public void OnClickSkip()
    {
        if (!enabled || m_isSkipped)
            return;

        enabled = false;
        m_isSkipped = true;

        btnSkip.DOScale(Vector3.zero, 0.5f);

        if (m_animIsOver)
        {
            bottomAnchor.DOKill();
            bottomAnchor.DOAnchorPosY(-250f, 0.75f).SetEase(Ease.InCubic);

            GameObject.Find("/GameLayer/Root").GetComponent<Animator>().Play("GuideLayerScaleBig");

            mirrorParticle.Play();
            // Adds 360 degrees every 5 seconds, and the infinite incremental loops keep the mirror
            // spinning.
            mirrorParticle.transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 5f, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental);

            AudioManager.Instance.PlaySoundEffect("GuidePage/magic", 1f);
        }
        else
        {
            AddSceneLoading();
        }

        AudioManager.Instance.PlaySoundEffect("UI/button2", 1f);
    }

    void AddSceneLoading()
    {
        // The tag check stops a second loading overlay from being created when one already exists.
        if (GameObject.FindGameObjectWithTag("SceneLoading") == null)
        {
            GameObject go = Instantiate(Resources.Load<GameObject>("SceneLoading2"));
            go.name = "[SceneLoading2]";

            var sceneLoadingAds = go.AddComponent<SceneLoadingAdsController>();
            sceneLoadingAds.nextScene = "MapPage";
            BasePageManager.sharedData["currentScene"] = "guideOverScene";
        }
    }
}
