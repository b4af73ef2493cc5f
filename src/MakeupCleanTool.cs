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
			item.gameObject.SetActive(false);
		}
		m_OnToolStart.Invoke ();
	}
	
	protected virtual RenderTexturePainter CreateTempPainter(RenderTexturePainter sourcePainer)
	{
		GameObject tempObj = new GameObject("temp paint canvas");
		RenderTexturePainter tmpTex = tempObj.AddComponent<RenderTexturePainter>();
		tmpTex.sortingLayer = sourcePainer.sortingLayer;
		tmpTex.sortingOrder = sourcePainer.sortingOrder;
		tmpTex.userSourceTexSize = false;
		tmpTex.canvasWidth = sourcePainer.canvasWidth;
		tmpTex.canvasHeight = sourcePainer.canvasHeight;
		tmpTex.paintShader = sourcePainer.paintShader;
		tmpTex.scribbleShader = sourcePainer.scribbleShader;
		tmpTex.paintType = RenderTexturePainter.PaintType.Scribble;
		
		Texture2D cCopyTex = new Texture2D(sourcePainer.renderTexture.width, sourcePainer.renderTexture.height, TextureFormat.ARGB32, false);
		RenderTexture.active = sourcePainer.renderTexture;
		cCopyTex.ReadPixels(new Rect(0, 0, cCopyTex.width, cCopyTex.height), 0, 0);
		cCopyTex.Apply();
		RenderTexture.active = null;
		tmpTex.sourceTex = cCopyTex;
		tmpTex.penTex = penTex != null ? penTex : sourcePainer.penTex;
		tmpTex.brushScale = penScale;
		tmpTex.isAutoInit = false;
		tmpTex.isAutoDestroy = true;
		tmpTex.isEraser = true;
		tmpTex.transform.parent = sourcePainer.transform.parent;
		tmpTex.transform.localPosition = sourcePainer.transform.localPosition + new Vector3(0, 0, -0.001f);
		tmpTex.transform.localScale = sourcePainer.transform.localScale;
		tmpTex.transform.localRotation = sourcePainer.transform.localRotation;
		tmpTex.Init();
		return tmpTex;
	}

	protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);
		Transform targetPos = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
		foreach (var item in m_tempPainterCanvas)
		{
			if(item != null)item.Drawing (Camera.main.WorldToScreenPoint (targetPos.position), null);
		}
	}
	
	protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolEnd(drag, eventData);
		
		Material paintMat = painterCanvas[0].CreateMat(painterCanvas[0].scribbleShader, new Color(1, 1, 1, 0), BlendMode.One, BlendMode.Zero, 1, 0);
	
		for(int i = 0; i < m_tempPainterCanvas.Count ; i++){
			RenderTexturePainter painter = painterCanvas[i];
			painter.gameObject.SetActive(true);
			RenderTexturePainter tmpPaintWall = m_tempPainterCanvas[i];
			if (tmpPaintWall != null)
			{
				paintMat.SetTexture("_SourceTex", tmpPaintWall.sourceTex);
				paintMat.SetTexture("_RenderTex", tmpPaintWall.renderTexture);
				painter.ResetCanvas();
				painter.ClickDraw(Camera.main.WorldToScreenPoint(tmpPaintWall.transform.position), Camera.main, tmpPaintWall.renderTexture, paintMat, null);
				DestroyImmediate(tmpPaintWall.sourceTex);
				DestroyImmediate(tmpPaintWall.gameObject);
			}
		}
		m_tempPainterCanvas.Clear();
		m_OnToolEnd.Invoke ();
		
		DestroyImmediate(paintMat);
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
