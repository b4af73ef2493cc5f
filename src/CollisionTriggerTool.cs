/*
 * A tool whose 2D colliders are enabled only while it is dragged. Start tells UGUIDrag to send
 * hover messages to OnToolHover by name, and the hover raises onHoverCollisionsEvt when any
 * colliders are configured. Drag begin and end also toggle an optional particle and raise the
 * start and end events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CollisionTriggerTool : BaseTool
{
    [SerializeField]
    private UnityEvent m_onHoverCollisions = new UnityEvent();
    public UnityEvent onHoverCollisionsEvt { get { return m_onHoverCollisions; } }

    [Space]
    [Header("Collision Trigger Tool")]
    public Collider2D[] colliders;
    public Transform collidersContainer;
    public ParticleSystem dragingParticle;

    protected override void Start()
    {
        base.Start();
        if (m_drag)
        {
            // UGUIDrag is given the method name as a string, so renaming OnToolHover breaks the
            // hover.
            this.m_drag.sendHoverEvent = true;
            this.m_drag.onHoverMethodName = "OnToolHover";
        }
        if (collidersContainer != null)
        {
            // When a container is set, its child colliders replace the colliders assigned in the
            // inspector.
            colliders = collidersContainer.GetComponentsInChildren<Collider2D>();
        }
        if (colliders != null)
        {
            foreach (var col in colliders)
            {
                if (col)
                {
                    col.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// The hovered colliders are not inspected here; any hover raises the event.
    /// </summary>
    protected virtual void OnToolHover(Collider2D[] hoverObjs)
    {
        if (colliders != null && colliders.Length > 0)
        {
            m_onHoverCollisions.Invoke();
        }
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if (colliders != null && colliders.Length > 0)
        {
            foreach (var col in colliders)
            {
                if (col)
                {
                    col.enabled = true;
                }
            }
        }
        //open particle
        if (dragingParticle)
        {
            dragingParticle.Play();
        }
        m_OnToolStart.Invoke();
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        if (colliders != null && colliders.Length > 0)
        {
            foreach (var col in colliders)
            {
                if (col)
                {
                    col.enabled = false;
                }
            }
        }
        //close particle
        if (dragingParticle)
        {
            dragingParticle.Stop();
        }
        m_OnToolEnd.Invoke();
    }

    /// <summary>
    /// With keepStatus set, the colliders keep whatever state they are in.
    /// </summary>
    public override void ResetStatus()
    {
        if (!keepStatus)
        {
            foreach (var col in colliders)
            {
                if (col)
                {
                    col.enabled = false;
                }
            }
        }
    }

    public override void InitStatus()
    {
    }
}
