/*
 * Paints onto one canvas during a drag, using a temporary scribble painter that is created at drag
 * start and destroyed at drag end. The canvas is initialized once, with sourceTex or the cached
 * texture at sourceTexPath. Each drag step draws the stroke on the temporary, stamps that onto the
 * canvas through the temporary's material, then resets the temporary, so each step carries over
 * only the newest stroke.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

public class MakeupTool : BaseTool
{
	[Space]
	[Header("Makeup Tool")]
	public RenderTexturePainter painterCanvas;
	public Texture2D penTex;
	public Texture2D sourceTex;
	public string sourceTexPath;

	protected RenderTexturePainter m_tempPainterCanvas;
	public float penScale = 1;

	protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolBegin(drag, eventData);
		currentTool = this;
		if (!painterCanvas.isInited)
		{
			if (sourceTex)
			{
				painterCanvas.sourceTex = sourceTex;
			}
			else
			{
				// The cache is looked up by sourceTexPath only when sourceTex is not assigned.
				painterCanvas.sourceTex = BasePageManager.cacheTexture2D[sourceTexPath];
			}
			if (painterCanvas.paintType == RenderTexturePainter.PaintType.Paint)
			{
				// In Paint mode the canvas gets a new texture of the same size, and nothing is
				// copied from the source.
				Texture2D cCopyTex = new Texture2D(painterCanvas.sourceTex.width, painterCanvas.sourceTex.height, TextureFormat.ARGB32, false);
				painterCanvas.sourceTex = cCopyTex;
			}
			painterCanvas.isEraser = false;
			painterCanvas.Init();
		}
		// Pen color, canvas color and eraser state are set on every drag start, even when the
		// canvas is already initialized.
		painterCanvas.SetPenColor(Color.white);
		painterCanvas.SetCanvasColor(Color.white);
		painterCanvas.SetIsEraser(false);
		CreateTempPainter();
		m_OnToolStart.Invoke();
	}

	protected virtual void CreateTempPainter()
	{
		GameObject tempObj = new GameObject("temp paint canvas");
		m_tempPainterCanvas = tempObj.AddComponent<RenderTexturePainter>();
		m_tempPainterCanvas.sortingLayer = painterCanvas.sortingLayer;
		m_tempPainterCanvas.sortingOrder = painterCanvas.sortingOrder;
		m_tempPainterCanvas.userSourceTexSize = false;
		m_tempPainterCanvas.canvasWidth = painterCanvas.canvasWidth;
		m_tempPainterCanvas.canvasHeight = painterCanvas.canvasHeight;
		m_tempPainterCanvas.paintShader = painterCanvas.paintShader;
		m_tempPainterCanvas.scribbleShader = painterCanvas.scribbleShader;
		m_tempPainterCanvas.paintType = RenderTexturePainter.PaintType.Scribble;
		if (sourceTex)
		{
			m_tempPainterCanvas.sourceTex = sourceTex;
		}
		else
		{
			m_tempPainterCanvas.sourceTex = BasePageManager.cacheTexture2D[sourceTexPath];
		}


		// penTex overrides the canvas's pen if assigned.
		m_tempPainterCanvas.penTex = penTex != null ? penTex : painterCanvas.penTex;
		m_tempPainterCanvas.brushScale = penScale;
		m_tempPainterCanvas.isAutoInit = false;
		m_tempPainterCanvas.isAutoDestroy = true;
		m_tempPainterCanvas.transform.parent = painterCanvas.transform.parent;
		// Offset 0.001 on z to sit just in front of the canvas.
		m_tempPainterCanvas.transform.localPosition = painterCanvas.transform.localPosition + new Vector3(0, 0, -0.001f);
		m_tempPainterCanvas.transform.localScale = painterCanvas.transform.localScale;
		m_tempPainterCanvas.transform.localRotation = painterCanvas.transform.localRotation;
		m_tempPainterCanvas.Init();
	}

	protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool(drag, eventData);
		Transform targetPos = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
		m_tempPainterCanvas.Drawing(Camera.main.WorldToScreenPoint(targetPos.position), null);
		painterCanvas.ClickDraw(Camera.main.WorldToScreenPoint(m_tempPainterCanvas.transform.position), Camera.main, m_tempPainterCanvas.renderTexture, m_tempPainterCanvas.canvasMat, null);
		// Clearing the temporary keeps the next step from stamping earlier strokes again.
		m_tempPainterCanvas.ResetCanvas();

	}

	protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolEnd(drag, eventData);
		// The temporary is finished before it is destroyed. The canvas keeps everything that was
		// stamped onto it.
		m_tempPainterCanvas.EndDraw();
		DestroyImmediate(m_tempPainterCanvas.gameObject);
		m_tempPainterCanvas = null;
		m_OnToolEnd.Invoke();
	}
}
