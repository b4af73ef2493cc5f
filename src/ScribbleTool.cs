/*
 * Paints onto a RenderTexturePainter canvas in one of two modes. In MouseMove mode a click toggles
 * this tool as the shared BaseTool.currentTool and fades in a hand image, and Update then moves
 * the hand to the pointer and draws once a press has moved far enough. In DragPen mode the drag
 * callbacks inherited from BaseTool run the stroke: the painter is set up on drag begin, fed the
 * dragged object's screen position while dragging, and ended on drag end. The painter is
 * initialised on first use and only has its source texture swapped after that. ResetStatus fades
 * the canvas out and disposes it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScribbleTool : BaseTool
{
	/// <summary>
	/// MouseMove lets Update drive strokes from the mouse while this tool is current; DragPen
	/// leaves input to the drag callbacks, and Update returns at once.
	/// </summary>
	public enum ScribbleMode
	{
		MouseMove,
		DragPen
	}

	[Space]
	[Header("Scribble Tool")]
	public ScribbleMode scribbleMode;
	public RenderTexturePainter painterCanvas;
	public Image hand;
	public float penScale = 1;
	public Texture2D penTex;

	/// <summary>
	/// Key into BasePageManager.cacheTexture2D, which is read by indexer with no presence check
	/// whenever the painter is set up, so the texture must already be cached under this key.
	/// </summary>
	public string sourceTexPath;

	/// <summary>
	/// Hand start position, captured in Start for MouseMove tools only; every activation puts the
	/// hand back here before fading it in.
	/// </summary>
	Vector3 m_cacheHandPos;
	protected override void Start()
	{
		base.Start();

		if (scribbleMode == ScribbleMode.MouseMove)
		{
			m_cacheHandPos = hand.transform.localPosition;
		}
	}

	protected override void OnClickTool()
	{
		base.OnClickTool();

		if (scribbleMode == ScribbleMode.DragPen)
		{
			return;
		}

		// Any click on a scribble tool first resets the current scribble tool's animation,
		// including this tool's own when it is about to be switched off.
		if (BaseTool.currentTool != null && BaseTool.currentTool is ScribbleTool)
		{
			BaseTool.currentTool.ResetAnim();
		}

		if (this != BaseTool.currentTool)
		{
			PlayRotateAnim();
			BaseTool.currentTool = this;
			// The first use builds the painter with source, brush, pen and eraser settings; later
			// uses only swap the source texture. Brush, pen and eraser are assigned again after
			// either path, so settings left by whichever tool last used this painter are replaced.
			if (painterCanvas.isInited)
			{
				painterCanvas.SetSourceTexture(BasePageManager.cacheTexture2D[sourceTexPath]);
			}
			else
			{
				painterCanvas.sourceTex = BasePageManager.cacheTexture2D[sourceTexPath];
				painterCanvas.brushScale = penScale;
				// A null penTex keeps the pen the painter already has.
				painterCanvas.penTex = penTex != null ? penTex : painterCanvas.penTex;
				painterCanvas.isEraser = false;
				painterCanvas.Init();
			}
			painterCanvas.brushScale = penScale;
			painterCanvas.penTex = penTex != null ? penTex : painterCanvas.penTex;
			painterCanvas.SetIsEraser(false);
			hand.gameObject.SetActive(true);
			// Update draws only while the hand is the last child of its parent, so moving it to
			// the end here is what lets strokes start.
			hand.transform.SetAsLastSibling();
			hand.DOKill();
			hand.transform.localPosition = m_cacheHandPos;
			hand.color = new Color(1, 1, 1, 0);
			hand.DOFade(1, 0.5f);

		}
		else
		{
			// Clicking the current tool again switches it off; the hand is hidden only when its
			// half-second fade-out completes.
			BaseTool.currentTool = null;
			hand.DOKill();
			hand.DOFade(0, 0.5f).OnComplete(() =>
			{
				hand.gameObject.SetActive(false);
			});
		}
	}

	/// <summary>
	/// Acts on whichever scribble tool is current, not on the instance it is called through, and
	/// clears currentTool so no tool's Update keeps drawing.
	/// </summary>
	public static void DisableCurrentScribbleTool()
	{
		if (BaseTool.currentTool != null && BaseTool.currentTool is ScribbleTool)
		{
			ScribbleTool scribbleTool = BaseTool.currentTool as ScribbleTool;
			if (scribbleTool.scribbleMode == ScribbleMode.MouseMove)
			{
				scribbleTool.ResetAnim();
			}
			if (scribbleTool.hand)
			{
				scribbleTool.hand.DOKill();
				scribbleTool.hand.DOFade(0, 0.5f).OnComplete(() =>
				{
					scribbleTool.hand.gameObject.SetActive(false);
				});
			}
			BaseTool.currentTool = null;
		}
	}

	protected System.Collections.IEnumerator FadeOutPaintCanvas()
	{
		if (painterCanvas.isInited)
		{
			// Alpha steps down by 0.02 per frame, from 1.0 to 0.02 over 50 frames, and the painter
			// is then disposed. Nothing happens if the painter was never initialised.
			for (int i = 0; i < 100; i += 2)
			{
				painterCanvas.SetCanvasAlpha(1f - i * 0.01f);
				yield return new WaitForEndOfFrame();
			}
			painterCanvas.Dispose();
		}
	}

	public override void ResetStatus()
	{
		// With keepStatus set, the painted canvas is left as it is and only the tool is switched
		// off.
		if (!keepStatus)
		{
			if (m_fadeOutCanvas != null)
			{
				StopCoroutine(m_fadeOutCanvas);
			}
			m_fadeOutCanvas = StartCoroutine(FadeOutPaintCanvas());
		}
		DisableCurrentScribbleTool();
	}

	public override void InitStatus()
	{
	}

	protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolBegin(drag, eventData);

		if (scribbleMode == ScribbleMode.DragPen)
		{
			// Unlike the click path, penTex is assigned even when it is null.
			BaseTool.currentTool = this;
			if (painterCanvas.isInited)
			{
				painterCanvas.SetSourceTexture(BasePageManager.cacheTexture2D[sourceTexPath]);
			}
			else
			{
				painterCanvas.sourceTex = BasePageManager.cacheTexture2D[sourceTexPath];
				painterCanvas.brushScale = penScale;
				painterCanvas.penTex = penTex;
				painterCanvas.isEraser = false;
				painterCanvas.Init();
			}
			painterCanvas.brushScale = penScale;
			painterCanvas.penTex = penTex;
			painterCanvas.SetIsEraser(false);

			m_OnToolStart.Invoke();
		}
	}

	protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool(drag, eventData);

		if (scribbleMode == ScribbleMode.DragPen && m_drag)
		{
			// triggerPos, when set, is used as the pen tip instead of the dragged object, and its
			// world position is converted to screen space through the main camera.
			Transform trans = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
			painterCanvas.Drawing(Camera.main.WorldToScreenPoint(trans.position));
		}
	}

	protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolEnd(drag, eventData);

		if (scribbleMode == ScribbleMode.DragPen)
		{
			painterCanvas.EndDraw();
			m_OnToolEnd.Invoke();
		}
	}

	void Update()
	{
		if (scribbleMode == ScribbleMode.DragPen)
		{
			return;
		}

		if (currentTool == this)
		{
			if (Input.GetMouseButtonDown(0))
			{
				// The press position is recorded only when no stroke is under way.
				if (!m_isMouseMoved)
				{
					m_mousePressPos = Input.mousePosition;
				}

				m_OnToolStart.Invoke();

				if (startDragSound)
				{
					AudioManager.Instance.PlaySoundEffect(startDragSound);
				}
				else if (!string.IsNullOrEmpty(startDragSoundPath))
				{
					AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
				}
			}

			if (Input.GetMouseButton(0))
			{
				// A stroke starts only after the pointer moves more than 10 pixels from the press
				// point. For example, with a press at (100,100), a move to (106,108) is exactly 10
				// away and does not start a stroke, while a move to (107,108), about 10.6 away,
				// starts the looping drag sound and drawing.
				if (!m_isMouseMoved && Vector3.Distance(Input.mousePosition, m_mousePressPos) > 10f)
				{
					m_isMouseMoved = true;

					if (dragingToolSound)
					{
						m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound);
					}
					else if (!string.IsNullOrEmpty(dragingToolSoundPath))
					{
						m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath);
					}
				}
				if (m_isMouseMoved)
				{
					Vector2 localPos;
					// With a hand, the hand is moved to the pointer and the stroke is drawn at the
					// hand's position, but nothing is drawn unless the hand is the topmost
					// sibling. Without a hand, or if the conversion fails, the raw mouse position
					// is drawn.
					if (hand && RectTransformUtility.ScreenPointToLocalPointInRectangle(hand.transform.parent as RectTransform, Input.mousePosition, Camera.main, out localPos))
					{
						if (hand.transform.GetSiblingIndex() == hand.transform.parent.childCount - 1)
						{
							hand.rectTransform.anchoredPosition = localPos;
							painterCanvas.Drawing(Camera.main.WorldToScreenPoint(hand.transform.position));
						}
					}
					else
					{
						painterCanvas.Drawing(Input.mousePosition);
					}
				}
			}
		}

		if (Input.GetMouseButtonUp(0) || currentTool != this)
		{
			// A tap that never passed the threshold invokes m_OnToolStart without a matching
			// m_OnToolEnd.
			if (m_isMouseMoved)
			{
				if (endDragSound)
				{
					AudioManager.Instance.PlaySoundEffect(endDragSound);
				}
				else if (!string.IsNullOrEmpty(endDragSoundPath))
				{
					AudioManager.Instance.PlaySoundEffect(endDragSoundPath);
				}

				if (!string.IsNullOrEmpty(m_dragingToolSoundId))
				{
					AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
					m_dragingToolSoundId = null;
				}

				m_isMouseMoved = false;
				painterCanvas.EndDraw();
				m_OnToolEnd.Invoke();
			}
		}
	}

	/// <summary>
	/// True from the moment the threshold is crossed until the release, or the frame this tool is
	/// no longer current, that ends the stroke.
	/// </summary>
	private bool m_isMouseMoved = false;
	private Vector3 m_mousePressPos;
	private Coroutine m_fadeOutCanvas;
}
