/*
 * Erases makeup from several painter canvases during a drag without drawing on them directly. At
 * drag start, each initialized canvas is hidden and replaced by a temporary eraser painter seeded
 * with a snapshot of that canvas's render texture. Drag moves erase on these temporaries. At drag
 * end, each temporary's result is drawn back onto its canvas and the temporaries are destroyed.
 * The shower particle plays from drag start until the drag tween finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class MakeupCleanTool:BaseTool{
	
	[Header("Scribble Clean Tool")]
	[Space]
	public ParticleSystem showerParticle;
	public RenderTexturePainter[] painterCanvas;
	public Texture2D penTex;
	public float penScale = 1;
	
	/// <summary>
	/// Kept in index order with painterCanvas. Uninitialized canvases get a null entry so the
	/// indexes still line up.
	/// </summary>
	List<RenderTexturePainter> m_tempPainterCanvas = new List<RenderTexturePainter>();

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolBegin(drag, eventData);
		if(showerParticle){
			showerParticle.Play();
		}
		
		m_tempPainterCanvas.Clear();
		foreach (var item in painterCanvas)
		{
			if (item.isInited)
			{
				m_tempPainterCanvas.Add(CreateTempPainter(item));
			}else{
				m_tempPainterCanvas.Add(null);
			}
			// Every canvas is hidden, initialized or not, and OnDragToolEnd shows all of them
			// again.
			item.gameObject.SetActive(false);
		}
		m_OnToolStart.Invoke ();
	}
	
	protected virtual RenderTexturePainter CreateTempPainter(RenderTexturePainter sourcePainter)
	{
		GameObject tempObj = new GameObject("temp paint canvas");
		RenderTexturePainter tempPainter = tempObj.AddComponent<RenderTexturePainter>();
		tempPainter.sortingLayer = sourcePainter.sortingLayer;
		tempPainter.sortingOrder = sourcePainter.sortingOrder;
		tempPainter.userSourceTexSize = false;
		tempPainter.canvasWidth = sourcePainter.canvasWidth;
		tempPainter.canvasHeight = sourcePainter.canvasHeight;
		tempPainter.paintShader = sourcePainter.paintShader;
		tempPainter.scribbleShader = sourcePainter.scribbleShader;
		tempPainter.paintType = RenderTexturePainter.PaintType.Scribble;
		
		// Snapshots the source render texture by making it active and calling ReadPixels, then
		// clears RenderTexture.active. OnDragToolEnd destroys this copy.
		Texture2D cCopyTex = new Texture2D(sourcePainter.renderTexture.width, sourcePainter.renderTexture.height, TextureFormat.ARGB32, false);
		RenderTexture.active = sourcePainter.renderTexture;
		cCopyTex.ReadPixels(new Rect(0, 0, cCopyTex.width, cCopyTex.height), 0, 0);
		cCopyTex.Apply();
		RenderTexture.active = null;
		tempPainter.sourceTex = cCopyTex;
		tempPainter.penTex = penTex != null ? penTex : sourcePainter.penTex;
		tempPainter.brushScale = penScale;
		tempPainter.isAutoInit = false;
		tempPainter.isAutoDestroy = true;
		tempPainter.isEraser = true;
		tempPainter.transform.parent = sourcePainter.transform.parent;
		// Offset 0.001 on z from the source so it sits just in front of it.
		tempPainter.transform.localPosition = sourcePainter.transform.localPosition + new Vector3(0, 0, -0.001f);
		tempPainter.transform.localScale = sourcePainter.transform.localScale;
		tempPainter.transform.localRotation = sourcePainter.transform.localRotation;
		tempPainter.Init();
		return tempPainter;
	}

	protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);
		// Erasing follows triggerPos if set, otherwise dragTarget.
		Transform targetPos = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
		foreach (var item in m_tempPainterCanvas)
		{
			if(item != null)item.Drawing (Camera.main.WorldToScreenPoint (targetPos.position), null);
		}
	}
	
	protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolEnd(drag, eventData);
		
		// One material serves all canvases and is built from painterCanvas[0], so painterCanvas
		// must not be empty. BlendMode One and Zero make the drawn result replace what is on the
		// canvas.
		Material paintMat = painterCanvas[0].CreateMat(painterCanvas[0].scribbleShader, new Color(1, 1, 1, 0), BlendMode.One, BlendMode.Zero, 1, 0);
	
		for(int i = 0; i < m_tempPainterCanvas.Count ; i++){
			RenderTexturePainter painter = painterCanvas[i];
			painter.gameObject.SetActive(true);
			RenderTexturePainter tempPainter = m_tempPainterCanvas[i];
			if (tempPainter != null)
			{
				paintMat.SetTexture("_SourceTex", tempPainter.sourceTex);
				paintMat.SetTexture("_RenderTex", tempPainter.renderTexture);
				// The canvas is reset, then redrawn in one click from the temporary's snapshot and
				// its erased render texture through paintMat.
				painter.ResetCanvas();
				painter.ClickDraw(Camera.main.WorldToScreenPoint(tempPainter.transform.position), Camera.main, tempPainter.renderTexture, paintMat, null);
				// Frees the snapshot made in CreateTempPainter.
				DestroyImmediate(tempPainter.sourceTex);
				DestroyImmediate(tempPainter.gameObject);
			}
		}
		m_tempPainterCanvas.Clear();
		m_OnToolEnd.Invoke ();
		
		// Destroyed only after every canvas has been redrawn with it.
		DestroyImmediate(paintMat);
	}

	/// <summary>
	/// The particle stops when the drag tween ends, not when the pointer is released.
	/// </summary>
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
