/*
 * An eraser tool. On each drag step it converts the trigger point to screen space with the main
 * camera and draws into every initialised RenderTexturePainter, and on release it ends each
 * painter's stroke. Its particle plays from drag start until the return tween ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class EarserTool : BaseTool
{
    [Space]
    [Header("Earser Tool")]
    public RenderTexturePainter[] painterCanvas;
    public ParticleSystem dragingParticle;

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        //open particle
        if (dragingParticle)
        {
            dragingParticle.Play();
        }
        m_OnToolStart.Invoke();
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        // Uses the drag target's own transform when no separate trigger point is set.
        Transform triggerTrans = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;

        foreach (var painter in painterCanvas)
        {
            // Painters that are not initialised yet are skipped, both here and at drag end.
            if (painter.isInited)
            {
                painter.Drawing(Camera.main.WorldToScreenPoint(triggerTrans.position), null);
            }
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        foreach (var painter in painterCanvas)
        {
            if (painter.isInited)
            {
                painter.EndDraw();
            }
        }
        m_OnToolEnd.Invoke();
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);

        //close particle
        if (dragingParticle)
        {
            dragingParticle.Stop();
        }
    }

    public override void ResetStatus()
    {
    }

    public override void InitStatus()
    {
    }
}
