using System;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace UnityEngine.UI
{
    /// <summary>
    /// 横向翻页，content的子物体为各页，页宽为本身的宽度
    /// </summary>
    public class PageView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPage
    {
        public RectTransform content;

        public event Action onPageChange;

        private int m_currentPage;
        public int currentPage { get { return m_currentPage; } }

        private float pageWidth { get { return ((RectTransform)this.transform).sizeDelta.x; } }

        public void OnBeginDrag(PointerEventData eventData)
        {
            content.DOKill();
        }

        public void OnDrag(PointerEventData eventData)
        {
            content.anchoredPosition += new Vector2(eventData.delta.x, 0);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            //离当前页超过1/5页宽就翻到下一页/上一页
            float offset = content.anchoredPosition.x + m_currentPage * pageWidth;
            int page = Mathf.RoundToInt(-content.anchoredPosition.x / pageWidth);
            if (page == m_currentPage && Mathf.Abs(offset) > pageWidth / 5)
            {
                page += offset < 0 ? 1 : -1;
            }
            GotoPage(page, true);
        }

        public void GotoPage(int index, bool animated)
        {
            index = Mathf.Clamp(index, 0, content.childCount - 1);
            float x = -index * pageWidth;
            content.DOKill();
            if (animated)
            {
                content.DOAnchorPosX(x, 0.3f);
            }
            else
            {
                content.anchoredPosition = new Vector2(x, content.anchoredPosition.y);
            }
            if (index != m_currentPage)
            {
                m_currentPage = index;
                if (onPageChange != null)
                {
                    onPageChange();
                }
            }
        }

        public void ShowPage(int index)
        {
            GotoPage(index, true);
        }
    }
}
