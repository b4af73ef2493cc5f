/*
 * Erases directly on each initialized canvas during a drag, by switching the canvas to eraser mode
 * with this tool's pen and scale. It also turns off any active ScribbleTool, and plays the shower
 * particle until the drag tween ends.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ScribbleCleanTool : BaseTool
{

	[Space]
	[Header("Scribble Clean Tool")]
	public ParticleSystem showerParticle;
	public RenderTexturePainter[] painterCanvas;
	public Texture2D penTex;
	public float penScale = 1;

	protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolBegin(drag, eventData);
		if(showerParticle){
			showerParticle.Play();
		}
		foreach (var item in painterCanvas)
		{

			if (item.isInited)
			{

				// These pen settings stay on the canvas after the drag, because nothing here
				// restores them.
				item.penTex = penTex != null ? penTex : item.penTex;
				item.brushScale = penScale;
				item.SetIsEraser(true);
			}
		}
		ScribbleTool.DisableCurrentScribbleTool();
		m_OnToolStart.Invoke ();
	}

	protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);
		foreach (var item in painterCanvas)
		{
			if (item.isInited)
			{
				Transform targetPos = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
				// Uninitialized canvases are skipped in every drag phase.
				item.Drawing (Camera.main.WorldToScreenPoint (targetPos.position), null);
			}
		}
	}
	
	protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolEnd(drag, eventData);
		foreach (var item in painterCanvas)
		{
			if (item.isInited)
			{
				item.EndDraw();
			}
		}
		m_OnToolEnd.Invoke ();
	}

	protected override void OnDragToolTweenOver(UGUIDrag drag)
	{
		base.OnDragToolTweenOver(drag);
		if(showerParticle){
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
