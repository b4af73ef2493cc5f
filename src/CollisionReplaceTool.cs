/*
 * A collision tool that, on hover, turns off its own touch and drag and sends the tool back; both
 * come back on when the return tween ends.
 */
using UnityEngine;

public class CollisionReplaceTool : CollisionTriggerTool
{
    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        this.SetDragEnable(false);
        this.SetTouchEnable(false);
        //backpos
        this.m_drag.BackPosition();
        base.OnToolHover(hoverObjs);
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        this.SetDragEnable(true);
        this.SetTouchEnable(true);
    }
}
