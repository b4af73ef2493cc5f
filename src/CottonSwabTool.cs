/*
 * Makes a dragged cotton swab clear marks: each hovered sprite matching douYin loses its collider,
 * then fades out over one second after a quarter-second delay and is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class CottonSwabTool : CollisionTriggerTool
{
    public Sprite douYin;

    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        for (int i = 0; i < hoverObjs.Length; i++)
        {
            SpriteRenderer target = hoverObjs[i].GetComponent<SpriteRenderer>();
            if (target.sprite == douYin)
            {
                Destroy(hoverObjs[i]);
                FadeOutDou(target);
            }
        }
    }

    void FadeOutDou(SpriteRenderer sr)
    {
        sr.DOFade(0,1).SetDelay(0.25f).OnComplete(()=>{
            Destroy(sr.gameObject);
        });
    }
}
