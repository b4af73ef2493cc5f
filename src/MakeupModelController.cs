/*
 * Drives the model on the makeup page. Each Change call may play a random voice line, then starts
 * a coroutine that loads a PNG from streaming assets, builds a sprite centred on its pivot and
 * swaps it onto one SpriteRenderer, destroying the sprite it replaces. Eyelash sprites are kept in
 * BasePageManager.cacheSprite and reused, while the other parts build a new sprite on every
 * change. The original eye sprite is saved in Start so that lens index 0 can restore it, and
 * hairStyleIndex ties headwear to the hair style. ZoomInModel and ZoomOutModel tween scale and
 * height, and CacheModel keeps the object alive across scene loads.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MakeupModelController : MonoBehaviour
{
    public SpriteRenderer hair1;
    public SpriteRenderer eyelash;
    public SpriteRenderer eye;
    public RenderTexturePainter eyelashPainter;
    public int hairStyleIndex = -1;
    public SpriteRenderer hairStyle;
    public SpriteRenderer headWear;
    public SpriteRenderer earing;
    public SpriteRenderer necklace;

    /// <summary>
    /// Eye sprite from the scene, saved in Start; ChangeContactLens(0) puts it back, and this class
    /// never destroys it.
    /// </summary>
    private Sprite m_cacheEyeSprite;

    private AudioSource m_modelAudio;

    /// <summary>
    /// True while eye.sprite is a sprite made at runtime by LoadContactLens; only then is it
    /// destroyed on the next change, which keeps m_cacheEyeSprite intact.
    /// </summary>
    private bool m_isChangedContactLen;

    // Use this for initialization
    void Start ()
    {
        m_cacheEyeSprite = eye.sprite;
        // Hair style, headwear and necklace start hidden and are shown by their Change methods;
        // the earring renderer is left as it is set in the scene.
        hairStyle.gameObject.SetActive(false);
        headWear.gameObject.SetActive(false);
        necklace.gameObject.SetActive(false);
        m_modelAudio = GetComponent<AudioSource>();
    }

    public void InitModel()
    {
        // Needs this key to be in the preloaded sprite cache already, or the dictionary indexer
        // throws; MakeupPageManager calls InitModel only from PreLoadComplete.
        hair1.sprite = BasePageManager.cacheSprite["Model/Hair/towel_on_hair1.png"];
        PlayModelSound("MakeupPage/make_leadinline");
    }

    public void PlayRandomSound()
    {
        // Calls with a first roll above 0.6, about 40%, return silently; the rest reach the band
        // check below with a fresh roll.
        if (Random.value > 0.6f)
        {
            return;
        }
        // Bands of r pick a line: 0.9 to 1 and 0.8 to 0.9 get 10% each, the next four bands 15%
        // each, and r at or below 0.2 plays nothing, so a line is tried on 0.6 × 0.8 = 48% of
        // calls. Example: r = 0.7 falls in the band above 0.65 and picks lovely.
        float r = Random.value;

        if (r > 0.9f)
        {
            PlayModelSound("Model/aha_i_like_lt");
        }
        else if (r > 0.8f)
        {
            PlayModelSound("Model/PlayModelSound");
        }
        else if (r > 0.65f)
        {
            PlayModelSound("Model/lovely");
        }
        else if (r > 0.5f)
        {
            PlayModelSound("Model/this_is_just_wonderful");
        }
        else if (r > 0.35f)
        {
            PlayModelSound("Model/so_pretty");
        }
        else if (r > 0.2f)
        {
            PlayModelSound("Model/wow_look_at_me");
        }
    }

    public void PlayRandomSound2()
    {
        if (Random.value > 0.6f)
        {
            return;
        }
        // Same 60% gate as PlayRandomSound, but with eight 10% bands from 0.2 up; for example r =
        // 0.45 picks cool, and r at or below 0.2 plays nothing.
        float r = Random.value;

        if (r > 0.9f)
        {
            PlayModelSound("Model/so_different_now");
        }
        else if (r > 0.8f)
        {
            PlayModelSound("Model/nice");
        }
        else if (r > 0.7f)
        {
            PlayModelSound("Model/it_looks_so_good_on_me");
        }
        else if (r > 0.6f)
        {
            PlayModelSound("Model/aha_i_like_lt");
        }
        else if (r > 0.5f)
        {
            PlayModelSound("Model/this_is_just_wonderful");
        }
        else if (r > 0.4f)
        {
            PlayModelSound("Model/cool");
        }
        else if (r > 0.3f)
        {
            PlayModelSound("Model/so_pretty");
        }
        else if (r > 0.2f)
        {
            PlayModelSound("Model/wow_look_at_me");
        }
    }

    public void PlayModelSound(string path)
    {
        // A clip starts only when the source is silent, so a new line never overlaps one already
        // playing; the request is dropped, not queued.
        if (!m_modelAudio.isPlaying)
        {
            m_modelAudio.PlayOneShot(Resources.Load<AudioClip>(path));
        }
    }

    public void ZoomInModel()
    {
        // Killing running tweens first stops an unfinished zoom-out from fighting this one; both
        // zooms take 0.5 s.
        transform.DOKill();
        transform.DOScale(Vector3.one*0.8f, 0.5f);
        transform.DOLocalMoveY(-0.94f, 0.5f);
    }
    public void ZoomOutModel()
    {
        transform.DOKill();
        transform.DOScale(Vector3.one, 0.5f);
        transform.DOLocalMoveY(-1.5f, 0.5f);
    }

    public void ChangeEyelash(int index)
    {
        PlayRandomSound();

        // The canvas is reset only once the painter reports it is initialised, so paint from the
        // previous lash is cleared before the new sprite arrives.
        if (eyelashPainter.isInited)
        {
            eyelashPainter.ResetCanvas();
        }
        StartCoroutine(LoadEyelash(index));
    }

    IEnumerator LoadEyelash(int index)
    {
        // The relative path is both the cache key and, with the streaming assets prefix, the
        // download address.
        string url = "Makeup/eyelash/"+ index + ".png";
        Sprite sp = null;
        // A cached sprite is reused with no download and nothing destroyed, so going back to a
        // lash shown before is immediate.
        if (BasePageManager.cacheSprite.ContainsKey(url))
        {
            sp = BasePageManager.cacheSprite[url];
        }
        else
        {
            WWW www = new WWW(FileUtil.streamingAssetPath + url);
            yield return www;
            if (www.isDone)
            {
                // The outgoing sprite and its texture are destroyed only when that sprite is not
                // one of the cache's values, because cached sprites are shared and must stay
                // alive.
                if (eyelash.sprite && eyelash.sprite.texture && !BasePageManager.cacheSprite.ContainsValue(eyelash.sprite))
                {
                    DestroyImmediate(eyelash.sprite.texture, false);
                    DestroyImmediate(eyelash.sprite, false);
                }

                Texture2D t = www.textureNonReadable;
                sp = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);
                // Storing the new sprite sends later calls with this index down the cached branch
                // above.
                BasePageManager.cacheSprite[url] = sp;
            }
            www.Dispose();
        }
        eyelash.sprite = sp;
    }

    public void RemoveEyelash()
    {
        // Only the renderer is cleared; the sprite is not destroyed, so a copy held in the cache
        // stays usable.
        if (eyelash.sprite != null)
        {
            eyelash.sprite = null;
        }
    }

    public void ChangeContactLens(int index)
    {
        PlayRandomSound();
        
        // Index 0 means the original eye: a runtime lens sprite and its texture are destroyed
        // (Destroy waits until the end of the frame) and the saved sprite is put back.
        if (index == 0)
        {
            if (m_isChangedContactLen)
            {
                Destroy(eye.sprite.texture);
                Destroy(eye.sprite);
            }
            eye.sprite = m_cacheEyeSprite;
            m_isChangedContactLen = false;
        }
        else
        {
            // Any other index loads a lens image asynchronously, and the eye keeps its current
            // sprite until the download finishes.
            StartCoroutine(LoadContactLens(index));
        }
    }

    IEnumerator LoadContactLens(int index)
    {
        string url = "Makeup/contact_lens/" + index + ".png";

        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            Texture2D t = www.textureNonReadable;
            Sprite s = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);
            // The outgoing sprite is destroyed only if an earlier lens load made it, so the saved
            // original is never freed.
            if (m_isChangedContactLen)
            {
                DestroyImmediate(eye.sprite.texture, false);
                DestroyImmediate(eye.sprite, false);
            }
            m_isChangedContactLen = true;
            eye.sprite = s;
        }
        www.Dispose();
    }

    public void ChangeHairStyle(int index)
    {
        PlayRandomSound();
        // Choosing the current style again does nothing beyond the voice line; hairStyleIndex is
        // set before the load, so a second tap during the download is ignored too.
        if (index == hairStyleIndex)
        {
            return;
        }
        hairStyleIndex = index;
        hairStyle.gameObject.SetActive(true);
        StartCoroutine(LoadHair(index));
    }

    IEnumerator LoadHair(int index)
    {
        string url = "Makeup/hair_style/" + index + ".png";
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            Texture2D t = www.textureNonReadable;
            Sprite s = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);
            // Whatever sprite the renderer holds is destroyed, texture included, before the swap;
            // these sprites are not cached, so every change downloads again.
            if (hairStyle.sprite && hairStyle.sprite.texture)
            {
                DestroyImmediate(hairStyle.sprite.texture, false);
                DestroyImmediate(hairStyle.sprite, false);
            }
            hairStyle.sprite = s;
            // The towel hair is hidden only once a style has actually loaded.
            hair1.gameObject.SetActive(false);
        }
        www.Dispose();
    }

    public void ChangeHeadWear(int index)
    {
        PlayRandomSound();
        // Index 1 acts as the empty choice: it hides the headwear and loads nothing.
        if (index == 1)
        {
            headWear.gameObject.SetActive(false);
            return;
        }

        // hairStyleIndex stays -1 until a style is chosen, so headwear on the default look applies
        // style 1 first; the two loads then run as separate coroutines.
        if (hairStyleIndex < 0)
        {
            ChangeHairStyle(1);
        }
        headWear.gameObject.SetActive(true);
        StartCoroutine(LoadHeadWear(index));
    }

    IEnumerator LoadHeadWear(int index)
    {
        string url = "Makeup/headwear/" + index + ".png";
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            Texture2D t = www.textureNonReadable;
            Sprite s = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);
            if (headWear.sprite && headWear.sprite.texture)
            {
                DestroyImmediate(headWear.sprite.texture, false);
                DestroyImmediate(headWear.sprite, false);
            }
            headWear.sprite = s;
        }
        www.Dispose();
    }

    public void ChangeEarings(int index)
    {
        PlayRandomSound();
        // As with headwear and necklaces, index 1 hides the earrings without loading anything.
        if (index == 1)
        {
            earing.gameObject.SetActive(false);
            return;
        }
        earing.gameObject.SetActive(true);
        StartCoroutine(LoadEaring(index));
    }
    IEnumerator LoadEaring(int index)
    {
        string url = "Makeup/earings/" + index + ".png";
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            Texture2D t = www.textureNonReadable;
            Sprite s = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);
            if (earing.sprite && earing.sprite.texture)
            {
                DestroyImmediate(earing.sprite.texture, false);
                DestroyImmediate(earing.sprite, false);
            }
            earing.sprite = s;
        }
        www.Dispose();
    }

    public void ChangeNecklace(int index)
    {
        PlayRandomSound();
        if (index == 1)
        {
            necklace.gameObject.SetActive(false);
            return;
        }
        necklace.gameObject.SetActive(true);
        StartCoroutine(LoadNecklace(index));
    }
    IEnumerator LoadNecklace(int index)
    {
        string url = "Makeup/necklace/" + index + ".png";
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            Texture2D t = www.textureNonReadable;
            Sprite s = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f);
            if (necklace.sprite && necklace.sprite.texture)
            {
                DestroyImmediate(necklace.sprite.texture, false);
                DestroyImmediate(necklace.sprite, false);
            }
            necklace.sprite = s;
        }
        www.Dispose();
    }

    public void CacheModel()
    {
        // DontDestroyOnLoad works only on root objects, so the model is detached from its parent
        // first.
        gameObject.transform.parent = null;
        DontDestroyOnLoad(gameObject);

        // Publishes the model in sharedData under "model" so that it can be found after the scene
        // changes.
        BasePageManager.sharedData["model"] = gameObject;
    }
}
