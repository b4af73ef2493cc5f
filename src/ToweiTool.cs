/*
 * Towel tool for the bath page. Hovering over any collider shows the towel on the bath model,
 * fades the tool images out and locks dragging; ResetStatus restores the image and unlocks
 * dragging.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ToweiTool : CollisionTriggerTool {

    protected override void Start()
    {
        base.Start();

    }

    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        base.OnToolHover(hoverObjs);
        if (hoverObjs.Length > 0)
        {
            BathPageManager.Instance.modelController.ShowTowei();
            tool_default_Image.DOFade(0f, 1f);
            if(tool_bottom_img)
                tool_bottom_img.DOFade(0f, 0.2f);
            SetDragEnable(false);
        }
    }

    public override void ResetStatus()
    {
        
        tool_default_Image.rectTransform.SetParent(transform);
        tool_default_Image.transform.localPosition = m_cacheDefaultPos;
        tool_default_Image.sprite = m_tool_default_sprite;
        tool_default_Image.SetNativeSize();
        tool_default_Image.raycastTarget = true;
        // Fades are killed before the colour is set; otherwise a running fade would keep
        // overwriting the full alpha.
        tool_default_Image.DOKill();
        tool_default_Image.color = new Color(1f, 1f, 1f, 1f);
        if (tool_bottom_img)
        {
            tool_bottom_img.DOKill();
            tool_bottom_img.color = new Color(1f, 1f, 1f, 1f);
        }
        SetDragEnable(true);
    }


    /// <summary>
    /// InitStatus only re-enables dragging and leaves the image as it is.
    /// </summary>
    public override void InitStatus()
    {
        SetDragEnable(true);
    }


}
