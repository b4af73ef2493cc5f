using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// 把PageView的翻页转发给onPageChange
    /// </summary>
    public class PageViewController : MonoBehaviour
    {
        public PageView pageView;
        public UnityEvent onPageChange = new UnityEvent();

        void Awake()
        {
            if (pageView == null)
            {
                pageView = this.GetComponent<PageView>();
            }
            pageView.onPageChange += onPageChange.Invoke;
        }
    }
}
