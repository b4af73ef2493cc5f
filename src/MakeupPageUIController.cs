/*
 * Runs the makeup page's tool UI: a scrolling page view of tools and one sliding icon bar that
 * shows a single panel of choices at a time. Show*Bar methods check a flag, then ShowIconsBar
 * moves the chosen panel into content and slides the bar in; HideToolBar clears every flag and
 * slides the bar out. The Change methods download a PNG and set it as a MakeupTool's sourceTex,
 * destroying the previous texture. Turning to or away from tool page 11 tells the model, through
 * MakeupPageManager.Instance, to zoom in or out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class MakeupPageUIController : MonoBehaviour
{
    /// <summary>
    /// Eyeliner icon sprite sets that ChangeEyelashTool picks for indexes 1 to 4; each set must
    /// hold at least as many sprites as eyelinerTools.
    /// </summary>
    public Sprite[] eyeliners1;
    public Sprite[] eyeliners2;
    public Sprite[] eyeliner3;
    public Sprite[] eyeliner4;

    public MakeupTool[] eyelinerTools;

    public RectTransform toolIconBar;
    public RectTransform content;
    public RectTransform contactLensIcons;
    public RectTransform browIcons;
    public RectTransform eyeliner1Icons;
    public RectTransform eyeliner2Icons;
    public RectTransform eyeShadowIcons;
    public RectTransform blingEyeShadowIcons;
    public RectTransform hairStyleIcons;
    public RectTransform headwearIcons;
    public RectTransform earingsIcons;
    public RectTransform necklackIcons;

    [Header("Tools init scroll")]
    public PageViewController toolPageViewController;
    public RectTransform toolsPageView;
    public RectTransform pageContent;
    public RectTransform pageViewTouchBlockLayer;
    /// <summary>
    /// The page that was showing before the latest page change, used to detect leaving page 11.
    /// </summary>
    int m_pageIndex;

    [Header("Makeup Tool")]
    public MakeupTool browTool;
    public MakeupTool eyelinerTool1;
    public MakeupTool eyelinerTool2;
    public MakeupTool eyeShadowTool;
    public MakeupTool blingEyeShadowTool;

    /// <summary>
    /// One flag per icon panel; while a flag is set, its Show call does nothing until a paired
    /// panel or HideToolBar clears it.
    /// </summary>
    bool m_showContactlensbar, m_showBrowBar, m_showEyeliner1Bar, m_showEyeliner2Bar, m_showEyeShadowBar, m_showBlingEyeShadowBar, m_showHairStyleBar, m_showheadwearBar, m_showEaringBar, m_showNecklaceBar;
    /// <summary>
    /// Starts at 1, so ChangeEyelashTool(1) does nothing until another set has been chosen.
    /// </summary>
    int m_currentEyeliner = 1;

    // Use this for initialization
    void Start ()
    {
        // x = 100 is the hidden position that HideToolBar also returns to; ShowIconsBar slides the
        // bar to -66.
        toolIconBar.anchoredPosition = new Vector2(100, 0);
        toolIconBar.gameObject.SetActive(false);

        // Every panel starts inactive and outside content; ShowIconsBar moves one in at a time.
        contactLensIcons.gameObject.SetActive(false);
        browIcons.gameObject.SetActive(false);
        eyeliner1Icons.gameObject.SetActive(false);
        eyeliner2Icons.gameObject.SetActive(false);
        eyeShadowIcons.gameObject.SetActive(false);
        blingEyeShadowIcons.gameObject.SetActive(false);
        hairStyleIcons.gameObject.SetActive(false);
        earingsIcons.gameObject.SetActive(false);
        necklackIcons.gameObject.SetActive(false);
        headwearIcons.gameObject.SetActive(false);

        toolPageViewController.onPageChange.AddListener(OnToolPageChanged);

        // The tool strip starts at x = 768 minus the content width (a width of 2000 gives -1232)
        // and scrolls to 0 over 1.5 s after a 0.5 s delay; the touch blocker is destroyed when the
        // scroll ends.
        toolsPageView.anchoredPosition = new Vector2(768 - pageContent.sizeDelta.x, toolsPageView.anchoredPosition.y);
        toolsPageView.DOAnchorPos(Vector2.zero, 1.5f).SetEase(Ease.Linear).SetDelay(0.5f).OnComplete(()=> 
        {
            Destroy(pageViewTouchBlockLayer.gameObject);
        });
    }

    void OnToolPageChanged()
    {
        // Any page turn closes the icon bar.
        MakeupPageManager.Instance.uiController.HideToolBar();
        // m_pageIndex still holds the old page here, so leaving 11 zooms out and arriving at 11
        // zooms in; it is updated only afterwards.
        if (m_pageIndex == 11)
        {
            MakeupPageManager.Instance.modelController.ZoomOutModel();
        }
        if (toolPageViewController.pageView.currentPage == 11)
        {
            MakeupPageManager.Instance.modelController.ZoomInModel();
        }
        m_pageIndex = toolPageViewController.pageView.currentPage;
    }

    public void ChangeBrow(int index)
    {
        // Unlike the model controller, these methods build the full streaming assets URL before
        // passing it to ChangeToolSourceTex.
        string url = FileUtil.streamingAssetPath + "Makeup/brow/" + index + ".png";
        StartCoroutine(ChangeToolSourceTex(url, browTool, index));
    }

    public void ChangeEyeliner1(int index)
    {
        string url = FileUtil.streamingAssetPath + "Makeup/eyeliner_1/" + index + ".png";
        eyelinerTool1.PlayJumpAnim();
        StartCoroutine(ChangeToolSourceTex(url, eyelinerTool1, index));
    }

    public void ChangeEyeliner2(int index)
    {
        string url = FileUtil.streamingAssetPath + "Makeup/eyeliner_2/" + index + ".png";
        eyelinerTool2.PlayJumpAnim();
        StartCoroutine(ChangeToolSourceTex(url, eyelinerTool2, index));
    }

    public void ChangeEyeShadow(int index)
    {
        string url = FileUtil.streamingAssetPath + "Makeup/eyeshadow/" + index + ".png";
        eyeShadowTool.PlayJumpAnim();
        StartCoroutine(ChangeToolSourceTex(url, eyeShadowTool, index));
    }

    public void ChangeBlingEyeShadow(int index)
    {
        string url = FileUtil.streamingAssetPath + "Makeup/bling_eyeshadow/" + index + ".png";
        blingEyeShadowTool.PlayJumpAnim();
        StartCoroutine(ChangeToolSourceTex(url, blingEyeShadowTool, index));
    }

    public void ChangeEyelashTool(int index)
    {
        // Acts only when the set changes, and then swaps each eyeliner tool's icon and brush
        // texture together.
        if (m_currentEyeliner != index)
        {
            m_currentEyeliner = index;
            Sprite[] sps = null;

            // Precondition: index must be 1 to 4, since only those cases set sps before the loop
            // reads it.
            switch (index)
            {
                case 1:
                    sps = eyeliners1;
                    break;
                case 2:
                    sps = eyeliners2;
                    break;
                case 3:
                    sps = eyeliner3;
                    break;
                case 4:
                    sps = eyeliner4;
                    break;
                default:
                    break;
            }

            for (int i = 0; i < eyelinerTools.Length; i++)
            {
                MakeupTool tool = eyelinerTools[i];
                tool.transform.FindChild("default").GetComponent<Image>().sprite = sps[i];
                // Files are numbered from 1: with index 2, tool 0 loads Makeup/eyelash_2/1.png and
                // tool 1 loads eyelash_2/2.png.
                string url = FileUtil.streamingAssetPath + "Makeup/eyelash_" + m_currentEyeliner + "/" + (i + 1) + ".png";
                StartCoroutine(ChangeToolSourceTex(url, tool, i));
            }
        }
    }

    IEnumerator ChangeToolSourceTex(string url, MakeupTool tool, int index)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone)
        {
            // The old texture is destroyed only after the new one has downloaded, so the tool
            // keeps a texture during the load.
            if (tool.sourceTex)
            {
                DestroyImmediate(tool.sourceTex, false);
            }
            tool.sourceTex = www.textureNonReadable;
        }
        www.Dispose();
    }

    void Clearbar()
    {
        // content holds at most one panel, which is moved back under this object, parked
        // off-screen at (2000, 2000) and deactivated.
        if (content.childCount > 0)
        {
            RectTransform r = content.GetChild(0) as RectTransform;
            r.SetParent(transform);
            r.anchoredPosition = new Vector2(2000, 2000);
            r.gameObject.SetActive(false);
        }
    }

    public void HideToolBar()
    {
        // Clearing every flag lets the next Show call open any panel, including the one just
        // closed.
        m_showContactlensbar = false;
        m_showBrowBar = false;
        m_showEyeliner1Bar = false;
        m_showEyeliner2Bar = false;
        m_showEyeShadowBar = false;
        m_showBlingEyeShadowBar = false;
        m_showHairStyleBar = false;
        m_showheadwearBar = false;
        m_showEaringBar = false;
        m_showNecklaceBar = false;

        // DOKill stops an unfinished slide-in from overriding this slide-out; the bar is
        // deactivated only when the tween completes.
        toolIconBar.DOKill();
        toolIconBar.DOAnchorPosX(100, 0.5f).OnComplete(()=> 
        {
            toolIconBar.gameObject.SetActive(false);
        });
    }

    public void ShowEaringBar()
    {
        if (m_showEaringBar)
        {
            return;
        }

        m_showEaringBar = true;
        // Paired panels clear each other's flag so that a tap can switch back; flags of other
        // panels stay set until HideToolBar.
        m_showNecklaceBar = false;

        ShowIconsBar(earingsIcons);
    }
    public void ShowNecklaceBar()
    {
        if (m_showNecklaceBar)
        {
            return;
        }

        m_showNecklaceBar = true;
        m_showEaringBar = false;

        ShowIconsBar(necklackIcons);
    }
    public void ShowHairStyleBar()
    {
        if (m_showHairStyleBar)
        {
            return;
        }

        m_showHairStyleBar = true;
        m_showheadwearBar = false;

        ShowIconsBar(hairStyleIcons);
    }

    public void ShowHeadwearBoxBar()
    {
        if (m_showheadwearBar)
        {
            return;
        }

        m_showheadwearBar = true;
        m_showHairStyleBar = false;

        ShowIconsBar(headwearIcons);
    }

    public void ShowContactLensBar()
    {
        if (m_showContactlensbar)
        {
            return;
        }

        // The contact lens and brow panels have no partner flag to clear.
        m_showContactlensbar = true;
        ShowIconsBar(contactLensIcons);
    }

    public void ShowBrowIconsBar()
    {
        if (m_showBrowBar)
        {
            return;
        }
        
        m_showBrowBar = true;
        ShowIconsBar(browIcons);
    }

    public void ShowEyeliner1Bar()
    {
        if (m_showEyeliner1Bar)
        {
            return;
        }

        m_showEyeliner1Bar = true;
        m_showEyeliner2Bar = false;
        ShowIconsBar(eyeliner1Icons);
        
    }

    public void ShowEyeliner2Bar()
    {
        if (m_showEyeliner2Bar)
        {
            return;
        }

        m_showEyeliner2Bar = true;
        m_showEyeliner1Bar = false;
        ShowIconsBar(eyeliner2Icons);

    }

    public void ShowEyeShadowBar()
    {
        if (m_showEyeShadowBar)
        {
            return;
        }

        m_showEyeShadowBar = true;
        m_showBlingEyeShadowBar = false;
        ShowIconsBar(eyeShadowIcons);

    }

    public void ShowBlingEyeShadowBar()
    {
        if (m_showBlingEyeShadowBar)
        {
            return;
        }

        m_showBlingEyeShadowBar = true;
        m_showEyeShadowBar = false;
        ShowIconsBar(blingEyeShadowIcons);
    }

    void ShowIconsBar(RectTransform bar)
    {
        AudioManager.Instance.PlaySoundEffect("Tools/slide_in_2", 1f);
        toolIconBar.gameObject.SetActive(true);
        Clearbar();
        bar.gameObject.SetActive(true);
        bar.SetParent(content);
        // The panel starts one panel height above its slot (y = its height) and drops to 0 after a
        // 0.4 s delay, while the bar slides in over 0.5 s.
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y);
        // content takes the panel's height and its scroll offset is reset, so the list starts at
        // its first icon.
        content.sizeDelta = new Vector2(content.sizeDelta.x, bar.sizeDelta.y);
        content.anchoredPosition = Vector2.zero;
        toolIconBar.DOKill();
        toolIconBar.DOAnchorPosX(-66, 0.5f).SetEase(Ease.OutCubic);
        bar.DOKill();
        bar.DOAnchorPosY(0, 0.5f).SetDelay(0.4f);
    }
}
