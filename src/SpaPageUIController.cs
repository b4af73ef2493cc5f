/*
 * Runs the spa tool pager. On start the tool strip slides into place over one second while a block
 * layer stops touches. Each page change reopens the model's eyes and resets the tools on the page
 * being left, and on page 1 it also fades out leftover face dirt.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// UI Toolkits动态翻页
/// </summary>
public class SpaPageUIController : MonoBehaviour
{
    public PageViewController toolPageViewController;

    [Header("Tools init scroll")]
    public RectTransform toolsPageView;
    public RectTransform pageContent;

    /// <summary>
    /// 翻页时，为防止误触，在PageView上方放置一个透明的阻挡图层，等PageView停止滚动之后，Destroy
    /// </summary>
    public RectTransform pageViewTouchBlockLayer;

    private int m_pageIndex;

    private void Start()
    {
        toolPageViewController.onPageChange.AddListener(OnToolPageChanged);

        // Starts the strip offset by content width minus 768: content 2304 wide starts at x =
        // -1536 and slides to zero.
        toolsPageView.anchoredPosition = new Vector2(-(pageContent.sizeDelta.x - 768), toolsPageView.anchoredPosition.y);
        toolsPageView.DOAnchorPos(Vector2.zero, 1).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(() =>
        {
            Destroy(pageViewTouchBlockLayer.gameObject);
        });
    }
    
    /// <summary>
    /// 重置所有工具的状态
    /// </summary>
    public void ResetToolsStatus()
    {
        BaseTool[] tools = pageContent.GetChild(m_pageIndex).GetComponentsInChildren<BaseTool>();
        for (int i = 0; i < tools.Length; i++)
        {
            tools[i].ResetStatus();
        }
    }

    private void OnToolPageChanged()
    {
        //可以睁眼了
        SpaPageManager.Instance.modelController.OpenEye();

        ResetToolsStatus();

        switch (toolPageViewController.pageView.currentPage)
        {
            case 0:
                break;
            case 1:
                SpaPageManager.Instance.modelController.FadeOutFaceDirty();
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
        }

        // This is recorded only after the reset, so ResetToolsStatus acts on the page just left.
        m_pageIndex = toolPageViewController.pageView.currentPage;
    }
}
