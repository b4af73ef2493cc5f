/*
 * Drives the bath-scene model's visuals and voice: it swaps the hair sprite with a cross-fade,
 * fades a second hair layer (the towel) in and out, toggles the eye sprite, scales the model and
 * resizes its sprite mask, and plays drip particles and voice clips. Start caches the open-eye
 * sprite, the mask, the base hair sorting order and the audio source, and most other methods rely
 * on Start having run. Hair sprites are read from the shared BasePageManager.cacheSprite by path.
 * The hair1 layer stays transparent until ShowTowei fades it in, and the other hair methods fade
 * it back out.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 模特行为控制
/// </summary>
public class BathModelController : MonoBehaviour
{

    /// <summary>
    /// 模特头发
    /// </summary>
    public SpriteRenderer hair;
    /// <summary>
    /// Second hair layer used for the towel; while shown it is drawn two sorting orders above the
    /// base hair, and it starts fully transparent.
    /// </summary>
    public SpriteRenderer hair1;

    /// <summary>
    /// 模特眼睛
    /// </summary>
    public SpriteRenderer eye;
    /// <summary>
    /// 模特眼睛闭上状态
    /// </summary>
    public Sprite eyeClosedSprite;
    /// <summary>
    /// 模特眼睛睁开状态
    /// </summary>
    public Sprite m_eyeOpenSprite  ;

    /// <summary>
    /// 水滴特效
    /// </summary>
    public ParticleSystem dripParticle;

    /// <summary>
    /// 剪裁遮罩
    /// </summary>
    private SpriteMask m_clipMask;
    /// <summary>
    /// 头发层级
    /// </summary>
    private int m_hairSortingOrder = 0;

    /// <summary>
    /// 模特声音
    /// </summary>
    private AudioSource m_modelAudio;

    void Start()
    {
        // The eye sprite set in the scene becomes the open-eye state that OpenEye restores,
        // replacing any value assigned in the inspector.
        m_eyeOpenSprite = eye.sprite;
        m_clipMask = GetComponent<SpriteMask>();
        // Base sorting order: the cross-fade clone is placed one below it and the towel layer two
        // above it.
        m_hairSortingOrder = hair.sortingOrder;
        // Starting at alpha 0 means the alpha > 0 checks in the hair methods skip the towel
        // fade-out until ShowTowei has shown it.
        hair1.color = new Color(1, 1, 1, 0);
        m_modelAudio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// 初始化模特
    /// </summary>
    public void InitModel()
    {
        // Set directly with no fade, so the model starts with messy hair.
        hair.sprite = BasePageManager.cacheSprite["Model/Hair/mess_hair1.png"];
        this.PlayModelSound("BathPage/bath_leadinline");
    }

    public void PlayModelSound(string path)
    {
        // A clip requested while another is playing is dropped, not queued, so voice lines started
        // here do not overlap.
        if (!m_modelAudio.isPlaying)
        {
            m_modelAudio.PlayOneShot(Resources.Load<AudioClip>(path));
        }
    }

    /// <summary>
    /// 显示凌乱头发
    /// </summary>
    public void ShowMessHair()
    {
        // Cross-fades the base hair to the messy sprite, then fades the towel layer out over 0.25
        // s if it is at all visible, deactivating it when the fade ends.
        this.FadeChangeHair(hair, "Model/Hair/mess_hair1.png");

        if (hair1.color.a > 0)
        {
            hair1.gameObject.SetActive(true);
            hair1.DOFade(0, 0.25f).OnComplete(() =>
            {
                hair1.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// 展示毛巾
    /// </summary>
    public void ShowTowei()
    {
        this.PlayModelSound("BathPage/bath_after_towel");
        // The base hair goes back to its cached order so the towel layer at order + 2 is drawn
        // above it.
        hair.sortingOrder = this.m_hairSortingOrder;
        hair1.gameObject.SetActive(true);
        hair1.sprite = BasePageManager.cacheSprite["Model/Hair/towel_on_hair1.png"];
        // The towel restarts from alpha 0 so it fades in over the full 0.5 s even if an earlier
        // fade left it partly visible.
        hair1.color = new Color(1, 1, 1, 0);
        hair1.sortingOrder = this.m_hairSortingOrder + 2;
        // Kills pending tweens without completing them, so an earlier fade-out's OnComplete cannot
        // deactivate the towel after this fade-in.
        hair1.DOKill(false);
        hair1.DOFade(1,0.5f);

        hair.DOKill(false);
        // The base hair fades out and is deactivated; FadeChangeHair reactivates it when another
        // hair style is chosen.
        hair.DOFade(0, 0.5f).OnComplete(() =>
        {
            hair.gameObject.SetActive(false);
        });
    }
    /// <summary>
    /// 显示干燥的头发
    /// </summary>
    public void ShowDryHair()
    {
        // Dry hair is applied only when the towel layer is inactive; while the towel is on, this
        // call does nothing.
        if (!hair1.gameObject.activeSelf)
        {
            this.FadeChangeHair(hair, "Model/Hair/dry_hair1.png");
            // Reached only with the towel inactive; if it was left with some alpha it is
            // reactivated just long enough to fade to 0.
            if (hair1.color.a > 0)
            {
                hair1.gameObject.SetActive(true);
                hair1.DOFade(0, 0.5f).OnComplete(() =>
                {
                    hair1.gameObject.SetActive(false);
                });
            }
        }
    }
    /// <summary>
    /// 展示潮湿的头发
    /// </summary>
    public void ShowWetHair()
    {
        this.FadeChangeHair(hair, "Model/Hair/wet_hair1.png");
        if (hair1.color.a > 0)
        {
            hair1.gameObject.SetActive(true);
            hair1.DOFade(0, 0.5f).OnComplete(() =>
            {
                hair1.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// 渐变更改头发
    /// </summary>
    /// <param name="currentHair"></param>
    /// <param name="spritePath"></param>
    private void FadeChangeHair(SpriteRenderer currentHair, string spritePath)
    {
        // Cross-fades by cloning: a copy still showing the old sprite fades out beneath the
        // original, while the original switches to the new sprite and fades in from 0, both over
        // 0.5 s.
        Sprite s = BasePageManager.cacheSprite[spritePath];
        // Same sprite requested: no clone is made, and the hair only fades back to full if it is
        // hidden or mid-fade (alpha below 0.98), e.g. after ShowTowei faded it to 0.
        if (currentHair.sprite == s)
        {
            if (currentHair.color.a < 0.98f)
            {
                currentHair.gameObject.SetActive(true);
                currentHair.DOKill(false);
                currentHair.DOFade(1, 0.5f);
            }
            return;
        }

        //克隆一份
        SpriteRenderer newHair = Instantiate(currentHair);
        newHair.sprite = currentHair.sprite;
        // Placement copies the hair field's parent, scale and position; every call in this class
        // passes hair as currentHair.
        newHair.transform.parent = hair.transform.parent;
        newHair.transform.localScale = hair.transform.localScale;
        newHair.transform.localPosition = hair.transform.localPosition;
        // One below the base order, so the incoming sprite is drawn over the outgoing clone.
        newHair.sortingOrder = m_hairSortingOrder - 1;
        // The clone starts opaque even if the original was mid-fade.
        newHair.color = new Color(1, 1, 1, 1);
        //渐隐销毁自身
        newHair.DOFade(0, 0.5f).OnComplete(() =>
        {
            Destroy(newHair.gameObject);
        });

        //渐现
        currentHair.gameObject.SetActive(true);
        // The original goes transparent before the sprite swap so the new sprite does not appear
        // at full alpha.
        currentHair.color = new Color(1, 1, 1, 0);
        currentHair.sprite = s;
        // Stops any running fade on the original, such as ShowTowei's fade-out whose OnComplete
        // would otherwise deactivate it.
        currentHair.DOKill(false);
        currentHair.DOFade(1, 0.5f);
    }

    /// <summary>
    /// 播放水滴特效
    /// </summary>
    public void PlayWaterDrip()
    {
        dripParticle.Play();
    }

    /// <summary>
    /// 停止播放水滴特效
    /// </summary>
    public void StopWaterDrip()
    {
        dripParticle.Stop();
        // Stopping the drip also requests a voice line, subject to PlayModelSound's not-playing
        // check.
        this.PlayModelSound("Model/spa_more_water");
    }

    /// <summary>
    /// 将镜头拉到近处
    /// </summary>
    public void ZoomInModel()
    {
        // Killing first stops an unfinished zoom from continuing to tween the scale.
        transform.DOKill(false);
        // Zooming in tweens the scale to 0.7 over 0.5 s while the mask height is set at once to
        // -1.2; ZoomOutModel returns to scale 1 and height -4.
        transform.DOScale(0.7f, 0.5f);
        var size = m_clipMask.maskSize;
        size.y = -1.2f;
        m_clipMask.maskSize = size;
    }

    /// <summary>
    /// 将镜头拉近到远处
    /// </summary>
    public void ZoomOutModel()
    {
        transform.DOKill(false);
        transform.DOScale(1f, 0.5f);
        var size = m_clipMask.maskSize;
        size.y = -4;    
        m_clipMask.maskSize = size;
    }

    /// <summary>
    /// 睁开眼睛
    /// </summary>
    public void OpenEye()
    {
        // Restores the sprite captured in Start.
        eye.sprite = m_eyeOpenSprite;
    }

    /// <summary>
    /// 关闭眼睛
    /// </summary>
    public void CloseEye()
    {
        eye.sprite = eyeClosedSprite;
    }
}
