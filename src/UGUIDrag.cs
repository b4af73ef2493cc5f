using UnityEngine;
using System;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// 工具拖拽：拖拽目标跟随手指移动，结束后缓动回到起始位置
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    //返回false时不开始拖拽
    public event Func<PointerEventData, bool> DragValidCheckEvent;
    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;
    public event Action<UGUIDrag> OnTweenOverAction;

    public Transform dragTarget;
    //tool tip, for hover check
    public Transform triggerPos;
    public bool canDrag = true;
    public bool sendHoverEvent;
    public string onHoverMethodName;

    private bool m_isDragging;
    private bool m_isBacking;
    private Vector3 m_startPos;
    private Vector3 m_offset;
    private PointerEventData m_eventData;

    public bool isDragging { get { return m_isDragging; } }

    public Vector3 dragTargetWorldPos
    {
        get { return dragTarget.position; }
        set { dragTarget.position = value; }
    }

    void Start()
    {
        if (dragTarget == null)
        {
            dragTarget = this.transform;
        }
        m_startPos = dragTarget.localPosition;
    }

    private Vector3 PointerWorldPos(PointerEventData eventData)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
        pos.z = dragTarget.position.z;
        return pos;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!enabled || !canDrag || m_isDragging)
        {
            return;
        }
        if (DragValidCheckEvent != null && !DragValidCheckEvent(eventData))
        {
            return;
        }
        //缓动回去的途中再次拖拽，保留原来的起始位置（本地坐标，页面滑动后仍回到原位）
        if (!m_isBacking)
        {
            m_startPos = dragTarget.localPosition;
        }
        dragTarget.DOKill();
        m_isBacking = false;
        m_isDragging = true;
        m_eventData = eventData;
        m_offset = dragTarget.position - PointerWorldPos(eventData);
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        //canDrag关闭后停在原处，不再跟随
        if (!m_isDragging || !canDrag)
        {
            return;
        }
        m_eventData = eventData;
        dragTarget.position = PointerWorldPos(eventData) + m_offset;
        if (OnDragAction != null)
        {
            OnDragAction(this, eventData);
        }
        if (sendHoverEvent)
        {
            Transform tip = triggerPos != null ? triggerPos : dragTarget;
            Collider2D[] hovers = Physics2D.OverlapPointAll(tip.position);
            if (hovers.Length > 0)
            {
                this.SendMessage(onHoverMethodName, hovers, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_isDragging)
        {
            return;
        }
        m_isDragging = false;
        if (OnEndDragAction != null)
        {
            OnEndDragAction(this, eventData);
        }
        BackPosition();
    }

    /// <summary>
    /// 回到起始位置，拖拽中调用时先结束拖拽
    /// </summary>
    public void BackPosition()
    {
        if (m_isDragging)
        {
            OnEndDrag(m_eventData);
            return;
        }
        m_isBacking = true;
        dragTarget.DOKill();
        dragTarget.DOLocalMove(m_startPos, 0.3f).OnComplete(() =>
        {
            m_isBacking = false;
            if (OnTweenOverAction != null)
            {
                OnTweenOverAction(this);
            }
        });
    }
}
