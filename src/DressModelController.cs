/*
 * Drives a dress-up model built from sprite layers, one SpriteRenderer per clothing or makeup slot
 * among this object's children. InitModel must run first. It can take over parts from a model left
 * in BasePageManager.sharedData, then clears that data, finds the four private makeup renderers
 * and fills empty hair, dress and shoe slots from cached sprites. Each Change method builds a
 * StreamingAssets path from a folder and an index, starts the LoadTexture coroutine to swap that
 * slot's sprite, and plays a particle and a sound. The dress and the top/bottom pieces hide each
 * other, and index 1 hides the optional slots.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
/// <summary>
/// 换装模特
/// </summary>
public class DressModelController : MonoBehaviour
{
    /// <summary>
    /// Found by child name in InitModel, or in their own Change method if still null when it is
    /// called.
    /// </summary>
    private SpriteRenderer necklace;
    private SpriteRenderer earings;
    private SpriteRenderer hairStyle;
    private SpriteRenderer headwear;
    /// <summary>
    /// Slot renderers are assigned in the Inspector; InitModel re-points any of them whose
    /// placeholder child is replaced by a transplanted part.
    /// </summary>
    public SpriteRenderer dress;
    public SpriteRenderer outfits;
    public SpriteRenderer shoe;
    public SpriteRenderer clothTop;
    public SpriteRenderer clothBottom;
    public SpriteRenderer handThing;
    public SpriteRenderer stocking;
    /// <summary>
    /// Prefabs 1 and 3 are spawned at the changed slot's position as a change effect.
    /// </summary>
    public Transform changeParticlePrefab1;
    public Transform changeParticlePrefab2;
    public Transform changeParticlePrefab3;

    /// <summary>
    /// Set in Start from this object's AudioSource; PlayModelSound depends on it, so it cannot be
    /// used before Start has run.
    /// </summary>
    private AudioSource m_modelAudio;
    private void Start()
    {

        m_modelAudio = GetComponent<AudioSource>();

    }

    /// <summary>
    /// 播放模特相关的声音
    /// </summary>
    public void PlayRandomSound()
    {
        // Calls with Random.value above 0.6 return at once, so about 60% of calls go on to the
        // second roll.
        if (Random.value > 0.6f)
            return;

        // The second roll picks one of eight clips in 0.1-wide bands, and rd of 0.2 or less plays
        // nothing, so about 0.6 × 0.8 = 48% of calls try a clip. For example, rd 0.75 falls in
        // (0.7, 0.8] and plays it_looks_so_good_on_me.
        float rd = Random.value;
        if (rd > 0.9f) PlayModelSound("Model/so_different_now");
        else if (rd > 0.8f)
            PlayModelSound("Model/nice");
        else if (rd > 0.7f)
            PlayModelSound("Model/it_looks_so_good_on_me");
        else if (rd > 0.6f)
            PlayModelSound("Model/aha_i_like_lt");
        else if (rd > 0.5f)
            PlayModelSound("Model/this_is_just_wonderful");
        else if (rd > 0.4f)
            PlayModelSound("Model/cool");
        else if (rd > 0.3f)
            PlayModelSound("Model/so_pretty");
        else if (rd > 0.2f)
            PlayModelSound("Model/wow_look_at_me");
    }

    /// <summary>
    /// The clip is loaded from Resources on each call, and the whole call is skipped while the
    /// source is still playing, so model lines never overlap.
    /// </summary>
    public void PlayModelSound(string path)
    {
        if (!m_modelAudio.isPlaying)
            m_modelAudio.PlayOneShot(Resources.Load<AudioClip>(path));
    }


    /// <summary>
    /// 初始化模特
    /// </summary>
    public void InitModel()
    {
        PlayModelSound("DressPage/dress_leadinline");

        // A model saved by an earlier scene is merged in: its active parts replace this model's
        // same-named direct children.
        if (BasePageManager.sharedData.ContainsKey("model"))
        {
            // Maps each direct child's name to that child; if two children share a name, the later
            // one wins.
            Dictionary<string, Transform> dic = new Dictionary<string, Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                dic[child.name] = child;
            }
            Transform savedModel = (BasePageManager.sharedData["model"] as GameObject).transform;
            // GetComponentsInChildren walks every level below the saved root, so a matching name
            // at any depth counts; the root itself is skipped.
            foreach (Transform part in savedModel.GetComponentsInChildren<Transform>())
            {
                if (part != savedModel)
                {
                    // Inactive parts stay behind and are destroyed with the saved root. Removing
                    // the name from the map means a later part with the same name is ignored.
                    if (part.gameObject.activeSelf && dic.ContainsKey(part.name))
                    {
                        Transform d = dic[part.name];
                        // The transplanted part takes the placeholder's local position and scale,
                        // so it sits where the scene's own child did.
                        part.parent = transform;
                        part.localPosition = d.localPosition;
                        part.localScale = d.localScale;
                        dic.Remove(part.name);
                        //指向被替换部件的字段改指新部件
                        SpriteRenderer o = d.GetComponent<SpriteRenderer>(), n = part.GetComponent<SpriteRenderer>();
                        if (dress == o) dress = n;
                        if (outfits == o) outfits = n;
                        if (shoe == o) shoe = n;
                        if (clothTop == o) clothTop = n;
                        if (clothBottom == o) clothBottom = n;
                        if (handThing == o) handThing = n;
                        if (stocking == o) stocking = n;
                        Destroy(d.gameObject);
                    }
                }
            }
            // The saved root, with any parts not taken, is destroyed once the loop ends, so the
            // shared model is used up by this call.
            Destroy(savedModel.gameObject);
            dic.Clear();
        }
        // All shared data is cleared whether or not a model was found, including other keys such
        // as the background index.
        BasePageManager.sharedData.Clear();

        // These lookups expect children named Hair_Style, Head_Wear, Earings and Necklace; if one
        // is missing, GetComponent is called on null and throws.
        hairStyle = transform.FindChild("Hair_Style").GetComponent<SpriteRenderer>();
        headwear = transform.FindChild("Head_Wear").GetComponent<SpriteRenderer>();
        earings = transform.FindChild("Earings").GetComponent<SpriteRenderer>();
        necklace = transform.FindChild("Necklace").GetComponent<SpriteRenderer>();

        ShowDefault();
    }

    /// <summary>
    /// Fills only slots that have no sprite yet, using entry 1 of each cached folder, so
    /// transplanted or already loaded parts are kept.
    /// </summary>
    private void ShowDefault()
    {
        if (hairStyle.sprite == null)
            hairStyle.sprite = BasePageManager.cacheSprite["Makeup/hair_style/1.png"];

        if (dress.sprite == null)
            dress.sprite = BasePageManager.cacheSprite["Dress/dress/1.png"];

        if (shoe.sprite == null)
            shoe.sprite = BasePageManager.cacheSprite["Dress/shoes/1.png"];

    }

    /// <summary>
    /// 换鞋子
    /// </summary>
    /// <param name="index"></param>
    public void ChangeShoes(int index)
    {
        // For index 3 the path is streamingAssetPath + "Dress/shoes/3.png". The sprite arrives
        // later from the coroutine, but the particle and sound below fire at once.
        string url = FileUtil.streamingAssetPath + "Dress/shoes/" + index + ".png";
        StartCoroutine(LoadTexture(url, shoe));

        Transform temp = Instantiate<Transform>(changeParticlePrefab1);
        temp.position = shoe.transform.position;

        AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
    }

    /// <summary>
    /// 换裙子
    /// </summary>
    /// <param name="index"></param>
    public void ChangeDress(int index)
    {
        string url = FileUtil.streamingAssetPath + "Dress/dress/" + index + ".png";
        // Visibility, particle and sound wait for the callback, so they happen only after the new
        // texture is in place; showing the dress hides both separates.
        StartCoroutine(LoadTexture(url, dress, () =>
        {
            dress.gameObject.SetActive(true);
            clothTop.gameObject.SetActive(false);
            clothBottom.gameObject.SetActive(false);
            //粒子效果
            Transform temp = Instantiate<Transform>(changeParticlePrefab3);
            temp.position = dress.transform.position;
            AudioManager.Instance.PlaySoundEffect("UI/magic");
        }));
    }

    /// <summary>
    /// 换上衣
    /// </summary>
    /// <param name="index"></param>
    public void ChangeTopCloth(int index)
    {
        string url = FileUtil.streamingAssetPath + "Dress/top/" + index + ".png";
        StartCoroutine(LoadTexture(url, clothTop, () =>
        {
            // A top hides the dress but leaves the bottom's visibility unchanged.
            dress.gameObject.SetActive(false);
            clothTop.gameObject.SetActive(true);
            Transform temp = Instantiate<Transform>(changeParticlePrefab1);
            temp.position = clothTop.transform.position;
            AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
        }));
    }

    /// <summary>
    /// 换下装
    /// </summary>
    /// <param name="index"></param>
    public void ChangeBottomCloth(int index)
    {
        string url = FileUtil.streamingAssetPath + "Dress/bottom/" + index + ".png";
        StartCoroutine(LoadTexture(url, clothBottom, () =>
        {
            dress.gameObject.SetActive(false);
            clothBottom.gameObject.SetActive(true);

            //粒子效果
            Transform temp = Instantiate<Transform>(changeParticlePrefab3);
            temp.position = clothBottom.transform.position;
            AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
        }));
    }

    /// <summary>
    /// 换项链
    /// </summary>
    /// <param name="index"></param>
    public void ChangeNecklace(int index)
    {
        // Falls back to a lookup when InitModel has not yet set the field.
        if (necklace == null)
            necklace = transform.FindChild("Necklace").GetComponent<SpriteRenderer>();
        string url = FileUtil.streamingAssetPath + "Makeup/necklace/" + index + ".png";
        StartCoroutine(LoadTexture(url, necklace));

        Transform temp = Instantiate<Transform>(changeParticlePrefab1);
        temp.position = necklace.transform.position;
        AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
    }

    /// <summary>
    /// 换耳环
    /// </summary>
    /// <param name="index"></param>
    public void ChangeEarings(int index)
    {
        if (earings == null)
            earings = transform.FindChild("Earings").GetComponent<SpriteRenderer>();
        string url = FileUtil.streamingAssetPath + "Makeup/earings/" + index + ".png";
        StartCoroutine(LoadTexture(url, earings));

        Transform temp = Instantiate<Transform>(changeParticlePrefab1);
        temp.position = earings.transform.position;
        AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
    }


    /// <summary>
    /// 换发型
    /// </summary>
    /// <param name="index"></param>
    public void ChangeHairStyle(int index)
    {
        if (hairStyle == null)
            hairStyle = transform.FindChild("Hair_Style").GetComponent<SpriteRenderer>();
        string url = FileUtil.streamingAssetPath + "Makeup/hair_style/" + index + ".png";
        StartCoroutine(LoadTexture(url, hairStyle));

        Transform temp = Instantiate<Transform>(changeParticlePrefab1);
        temp.position = hairStyle.transform.position;
        AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
    }


    /// <summary>
    /// 换头饰
    /// </summary>
    /// <param name="index"></param>
    public void ChangeHeadwear(int index)
    {
        if (headwear == null)
            headwear = transform.FindChild("Head_Wear").GetComponent<SpriteRenderer>();

        // Index 1 only hides the headwear: nothing loads and no effect plays. Any other index
        // shows the slot again before loading.
        if (index == 1)
        {
            headwear.gameObject.SetActive(false);
            return;
        }
        headwear.gameObject.SetActive(true);
        string url = FileUtil.streamingAssetPath + "Makeup/headwear/" + index + ".png";
        StartCoroutine(LoadTexture(url, headwear));

        Transform temp = Instantiate<Transform>(changeParticlePrefab1);
        temp.position = headwear.transform.position;
        AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
    }


    /// <summary>
    /// 换套装
    /// </summary>
    /// <param name="index"></param>
    public void ChangeOutfits(int index)
    {
        // Uses the same index-1 rule as headwear, here for the outfit layer.
        if(index==1)
        {
            outfits.gameObject.SetActive(false);
            return;
        }
        outfits.gameObject.SetActive(true);
        string url = FileUtil.streamingAssetPath + "Dress/outfits/" + index + ".png";
        StartCoroutine(LoadTexture(url, outfits));

        Transform temp = Instantiate<Transform>(changeParticlePrefab1);
        temp.position = outfits.transform.position;
        AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
    }

    /// <summary>
    /// 换袜子
    /// </summary>
    /// <param name="index"></param>
    public void ChangeStocking(int index)
    {
        if (index == 1)
        {
            stocking.gameObject.SetActive(false);
            return;
        }
        stocking.gameObject.SetActive(true);
        string url = FileUtil.streamingAssetPath + "Dress/stocking/" + index + ".png";
        StartCoroutine(LoadTexture(url, stocking));

        Transform temp = Instantiate<Transform>(changeParticlePrefab1);
        temp.position = stocking.transform.position;
        AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
    }


    /// <summary>
    /// 换配饰
    /// </summary>
    /// <param name="index"></param>
    public void ChangeAccessories(int index)
    {
        if (index == 1)
        {
            handThing.gameObject.SetActive(false);
            return;
        }
        handThing.gameObject.SetActive(true);
        string url = FileUtil.streamingAssetPath + "Dress/accessories/" + index + ".png";
        StartCoroutine(LoadTexture(url, handThing));

        Transform temp = Instantiate<Transform>(changeParticlePrefab1);
        temp.position = handThing.transform.position;
        AudioManager.Instance.PlaySoundEffect("Tools/magic", 1f);
    }

    /// <summary>
    /// Downloads the image at url, turns it into a sprite on sr, then runs callBack.
    /// </summary>
    IEnumerator LoadTexture(string url, SpriteRenderer sr, System.Action callBack = null)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone)
        {
            // The current sprite and its texture are destroyed before the new ones are assigned.
            if (sr.sprite && sr.sprite.texture)
            {
                DestroyImmediate(sr.sprite.texture, false);
                DestroyImmediate(sr.sprite, false);
            }
            Texture2D t = www.textureNonReadable;
            // The sprite covers the whole texture with a centred pivot at 100 pixels per unit, so
            // a 200×400 image becomes 2×4 world units.
            sr.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * .5f, 100f);
        }
        // The callback runs after the branch whether or not it replaced the sprite, and the
        // request is disposed last.
        if (callBack != null)
            callBack();
        www.Dispose();
        
    }
}
