/*
 * A foam-cleaning tool. At drag start it plays a shower particle and calls
 * FoamTool.DisableCurrentFoamTool. On every drag step it asks each FoamTool to remove foam within
 * clearRadius of the drag trigger point, and the particle stops when the return tween ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FoamCleanTool : BaseTool
{
    [Space]
    [Header ("Foam Clean Tool")]
    //particle
    public ParticleSystem showerParticle;
    public FoamTool[] foamTools;

    /// <summary>
    /// Radius passed unchanged to FoamTool.RemoveFoam, measured around the trigger position's world
    /// position.
    /// </summary>
    public float clearRadius = 0.20f;

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        //open particle
        if (showerParticle)
        {
            showerParticle.Play();
        }
        FoamTool.DisableCurrentFoamTool();
        m_OnToolStart.Invoke();
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        for (int i = 0; i < foamTools.Length; i++)
        {
            this.foamTools[i].RemoveFoam(this.m_drag.triggerPos.position, this.clearRadius);
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        m_OnToolEnd.Invoke();
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);

        //close particle
        if (showerParticle)
        {
            showerParticle.Stop();
        }
    }

    public override void ResetStatus()
    {

    }

    public override void InitStatus()
    {

    }
}
