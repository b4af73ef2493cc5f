/*
 * Runs the tool pager of the bath page. On start the tool strip slides into place while a touch
 * blocker stops input. Each page change resets the tools of the page just left, initialises the
 * new page's tools and adjusts the model's hair and zoom for that page.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// Bath界面Ui控制脚本
/// </summary>
public class BathPageUIController : MonoBehaviour
{
    public UnityEngine.UI.PageViewController toolPageViewController;
    [Header("Tools init scroll")]
    public RectTransform toolsPageView;
    public RectTransform pageContent;

    public RectTransform pageViewTouchBlockLayer;

    private int m_pageIndex;

    void Start()
    {
        toolPageViewController.onPageChange.AddListener(OnToolPageChanged);
        // Starts offset so the content's right edge sits at x = 768; e.g. content 2000 wide starts
        // at -1232 and slides to 0 over 1 s after a 0.5 s delay.
        toolsPageView.anchoredPosition = new Vector2(768 - pageContent.sizeDelta.x, toolsPageView.anchoredPosition.y);
        toolsPageView.DOAnchorPos (Vector2.zero,1).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(() => {
            // The blocker is destroyed only after the slide, so taps cannot reach the tools during
            // it.
            Destroy(pageViewTouchBlockLayer.gameObject);
        });
    }

    /// <summary>
    /// 重置当前页工具状态
    /// </summary>
    public void ResetToolsStatus()
    {
        foreach (var tool in pageContent.GetChild(m_pageIndex).GetComponentsInChildren<BaseTool>())
        {
            tool.ResetStatus();
        }
    }

    /// <summary>
    /// 初始化当前页工具状态
    /// </summary>
    public void InitToolsStatus()
    {
        foreach (var tool in pageContent.GetChild(toolPageViewController.pageView.currentPage).GetComponentsInChildren<BaseTool>())
        {
            tool.InitStatus();
        }
    }

    /// <summary>
    /// 工具界面切换回调
    /// </summary>
    private void OnToolPageChanged()
    {
        BathPageManager.Instance.modelController.OpenEye();
        this.ResetToolsStatus();
        // m_pageIndex still holds the previous page here, so leaving page 4 calls ZoomInModel and
        // entering page 4 calls ZoomOutModel.
        if (m_pageIndex == 4) BathPageManager.Instance.modelController.ZoomInModel();
        this.InitToolsStatus();
        switch (toolPageViewController.pageView.currentPage)
        {
            case 2:
                BathPageManager.Instance.modelController.ShowMessHair();
                break;
            case 3:
                BathPageManager.Instance.modelController.ShowWetHair();
                break;
            case 4:
                BathPageManager.Instance.modelController.ZoomOutModel();
                break;
        }

        m_pageIndex = toolPageViewController.pageView.currentPage;
    }
}
