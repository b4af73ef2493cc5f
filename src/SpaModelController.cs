/*
 * Drives the spa model's visuals and voice: a closed-eye overlay, a water-drop layer and a dirt
 * layer on the face. Their sprites come from the page's sprite cache once loading ends. Washing
 * fades the water in and slowly fades the dirt out. Stopping fades the water out and freezes the
 * dirt where it is, and FadeOutFaceDirty finishes the dirt off quickly. Once the dirt is destroyed
 * faceDirty is null, so every later call skips it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Spa页面，控制模型（美女）
/// </summary>
public class SpaModelController : MonoBehaviour
{
    public SpriteRenderer   hair1;
    public SpriteRenderer   faceDirty;
    public SpriteRenderer   waterDrop;
    public GameObject       closeEye;

    private AudioSource     m_modelAudio;
    private void Start()
    {
        //初始化
        closeEye.SetActive(false);
        waterDrop.gameObject.SetActive(false);

        m_modelAudio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// 资源加载完成回调
    /// </summary>
    public void InitModel()
    {
        // InitModel must run after preloading, because these sprites are read from the shared
        // cache.
        hair1.sprite = BasePageManager.cacheSprite["Model/Hair/towel_on_hair1.png"];
        faceDirty.sprite = BasePageManager.cacheSprite["Spa/facial_dullness.png"];
        waterDrop.sprite = BasePageManager.cacheSprite["Spa/water_drop.png"];

        PlayModelSound("SpaPage/spa_leadinline");
    }

    public void PlayModelSound(string path)
    {
        // While another line is playing, a new voice line is dropped rather than queued, so lines
        // never overlap.
        if (!m_modelAudio.isPlaying)
        {
            m_modelAudio.PlayOneShot(Resources.Load<AudioClip>(path));
        }
    }

    public void OpenEye()
    {
        closeEye.SetActive(false);
    }

    public void CloseEye()
    {
        closeEye.SetActive(true);
    }

    public void StartCleanFaceDirty()
    {
        waterDrop.gameObject.SetActive(true);

        waterDrop.color = new Color(1, 1, 1, 0);
        waterDrop.DOKill();
        waterDrop.DOFade(1, 0.25f);

        if (faceDirty)
        {
            faceDirty.DOKill();
            //脸上脏脏已经清理干净了
            faceDirty.DOFade(0, 10).OnComplete(() =>
            {
                Destroy(faceDirty.gameObject);
                faceDirty = null;
            });
        }
    }

    public void StopCleanFaceDirty()
    {
        PlayModelSound("Model/spa_more_water");

        
        waterDrop.DOKill();
        waterDrop.DOFade(0, 1).OnComplete(()=>
        {
            waterDrop.gameObject.SetActive(false);
        });

        if (faceDirty)
        {
            // Killing the fade leaves the dirt at its current alpha, and the next wash fades it
            // from there, again over ten seconds.
            faceDirty.DOKill();
        }
    }

    public void FadeOutFaceDirty()
    {
        //如果脸上还有残留的脏脏，则渐渐淡出
        if (faceDirty)
        {
            faceDirty.DOKill();
            faceDirty.DOFade(0, 0.5f).OnComplete(() =>
            {
                Destroy(faceDirty.gameObject);
                faceDirty = null;
            });
        }
    }
}
