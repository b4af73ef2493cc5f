/*
 * Controls the bathtub. Every candle starts hidden at scale zero, and each layer is toggled as a
 * group. The bath water sprite is loaded from streaming assets by index and faded in.
 * ShowBathWater ignores repeats of the current index, and each new index also plays one of two
 * random voice lines through the model controller.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

/// <summary>
/// 浴缸行为控制
/// </summary>
public class BathtubController : MonoBehaviour
{

    /// <summary>
    /// 蜡烛层
    /// </summary>
    public Transform[] candleLayers;
    /// <summary>
    /// 水区域
    /// </summary>
	public Transform bathWaterZone;

	/// <summary>
	/// 水
	/// </summary>
	private int m_currBathWater = -1;

    void Start()
    {
        foreach (var layer in candleLayers)
        {
            var candles = layer.GetComponentsInChildren<SpriteRenderer>();
            //初始化时隐藏所有蜡烛
            foreach (var candle in candles)
            {
                candle.transform.localScale = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// 批量显示一层的蜡烛
    /// </summary>
    /// <param name="layerIndex"></param>
    public void ShowOrHideCandles(int layerIndex)
    {
        var candles = candleLayers[layerIndex].GetComponentsInChildren<SpriteRenderer>();

        // The first candle's scale alone decides which of the two sounds plays.
        if (candles[0].transform.localScale.x > 0.5f)
            AudioManager.Instance.PlaySoundEffect("Tools/mask_pick", 1);
        else
            AudioManager.Instance.PlaySoundEffect("Tools/candle_light",1);

        foreach (var candle in candles)
        {
            // Threshold 0.5: a candle above it shrinks to 0 with InBack, and one at or below it
            // grows to 1 with OutBack, over 0.5 s.
            if (candle.transform.localScale.x > 0.5f)
            {
                candle.transform.DOScale(0, 0.5f).SetEase(Ease.InBack);
            }
            else
            {
                candle.transform.DOScale(1, 0.5f).SetEase(Ease.OutBack);
            }
        }
    }

    /// <summary>
    /// 显示浴缸水
    /// </summary>
    public void ShowBathWater(int index)
    {
		if (index != m_currBathWater) {
			this.StartCoroutine (this.LoadBathWater (index));
			// Recorded before the download finishes, so a repeat request for the same index during
			// the download is ignored.
			m_currBathWater = index;

			// Random.value lies in [0, 1], so each line has roughly even odds.
			if (Random.value > 0.5f)
				BathPageManager.Instance.modelController.PlayModelSound("BathPage/wow_stunning");
			else
				BathPageManager.Instance.modelController.PlayModelSound("BathPage/that's_a_special_one");
		}
    }

    /// <summary>
    /// 加载浴缸水
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private IEnumerator LoadBathWater(int index)
    {
        var www = new WWW(FileUtil.streamingAssetPath + "Bath/lush_bath_bomb_water" + index + ".png");
        yield return www;

        Texture2D t = www.texture;
        var sr = bathWaterZone.GetComponent<SpriteRenderer>();
        if (sr.sprite != null)
        {
            // The old sprite and its texture are destroyed before replacement, so replaced water
            // textures are not kept in memory.
            DestroyImmediate(sr.sprite.texture, false);
            DestroyImmediate(sr.sprite, false);
        }
        // Pivot at the centre (0.5, 0.5) and 100 pixels per unit, so e.g. a 1024x512 texture spans
        // 10.24x5.12 units.
        sr.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.one * 0.5f,100);
        Color c = sr.color;
        c.a = 0;
        sr.color = c;
        sr.DOFade(1, 0.5f);
        www.Dispose();
    }
}
