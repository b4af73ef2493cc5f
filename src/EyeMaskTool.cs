/*
 * Puts an eye mask on the first hovered collider with no child objects. A new sprite object using
 * tool_used_sprite is parented to it, the tool image fades, dragging stops and the target's
 * collider and renderer are disabled. OnDropEyeMask then fires and one of two model voice lines
 * plays. Masks are kept in eyeMasks so ResetStatus can fade and destroy them unless keepStatus is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;

public class EyeMaskTool : CollisionTriggerTool
{
    private List<SpriteRenderer> eyeMasks = new List<SpriteRenderer>();
    public UnityEvent OnDropEyeMask = new UnityEvent();
    
    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        for (int i = 0; i < hoverObjs.Length; i++)
        {
            //为了区分脸与珍珠贴，不能通过名字Eye判断是眼睛了
            //只能通过脸没有子物体
            if(hoverObjs[i].transform.childCount == 0)
            {
                GameObject eyeMask = new GameObject("eye_mask");
                SpriteRenderer mysr = eyeMask.AddComponent<SpriteRenderer>();
                mysr.sprite = tool_used_sprite;
                // Five above the target's sorting order draws the mask over the eye.
                mysr.sortingOrder = hoverObjs[i].GetComponent<SpriteRenderer>().sortingOrder + 5;
                eyeMask.transform.parent = hoverObjs[i].transform;
                eyeMask.transform.localScale = Vector3.one;
                eyeMask.transform.localPosition = Vector3.zero;

                eyeMasks.Add(mysr);

                tool_default_Image.DOFade(0,1);

                SetDragEnable(false);
                // With its collider disabled, the same eye cannot take a second mask.
                hoverObjs[i].enabled = false;

                OnDropEyeMask.Invoke();

                hoverObjs[i].GetComponent<SpriteRenderer>().enabled = false;

                // About 40% of drops play the first line and the rest play the second.
                if(Random.value > 0.6f)
                {
                    SpaPageManager.Instance.modelController.PlayModelSound("SpaPage/spa_after_eye_scroller");
                }
                else
                {
                    SpaPageManager.Instance.modelController.PlayModelSound("Model/aha_i_like_lt");
                }
                break;
            }
        }
    }

    public override void ResetStatus()
    {
        base.ResetStatus();

        if (!keepStatus)
        {
            for (int i = 0; i < eyeMasks.Count; i++)
            {
                FadeOutEyeMask(eyeMasks[i]);
            }
            eyeMasks.Clear();
        }
    }

    void FadeOutEyeMask(SpriteRenderer sr)
    {
        sr.DOFade(0, 0.5f).OnComplete(() =>
        {
            Destroy(sr.gameObject);
        });
    }
}
