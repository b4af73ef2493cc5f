/*
 * Pops pimples: each hovered object whose sprite is not douYin gets douYin plus a pus child, which
 * waits one second, fades over one second and is destroyed. One model voice line plays if any
 * pimple changed during that hover.
 */
using UnityEngine;
using DG.Tweening;

public class PimpleTool : CollisionTriggerTool
{
    public Sprite       douYin;
    public Transform    pusPrefab;

    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        bool hoverSuccess = false;
        for (int i = 0; i < hoverObjs.Length; i++)
        {
            SpriteRenderer sr = hoverObjs[i].GetComponent<SpriteRenderer>();

            //青春痘只有0，1对象，青春痘贴图也只有一张，所以通过引用比较更加严谨
            if (sr && sr.sprite != douYin)
            {
                sr.sprite = douYin;
                Transform pus = Instantiate(pusPrefab);
                pus.parent = hoverObjs[i].transform;
                pus.localPosition = Vector3.zero;
                pus.localScale = pusPrefab.localScale;

                FadeOutPus(pus);
                hoverSuccess = true;
            }
        }

        if (hoverSuccess)
        {
            // About 40% of pops play the first line.
            if (Random.value > 0.6f)
            {
                SpaPageManager.Instance.modelController.PlayModelSound("SpaPage/spa_ouch_hurts");
            }
            else
            {
                SpaPageManager.Instance.modelController.PlayModelSound("SpaPage/spa_showerhead_2");
            }
        }
    }

    void FadeOutPus(Transform pus)
    {
        pus.GetComponent<SpriteRenderer>().DOFade(0, 1).SetDelay(1).OnComplete(()=>
        {
            Destroy(pus.gameObject);
        });
    }
}
