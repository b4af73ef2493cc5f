/*
 * Slides a side toolbar of icon bars in and out for the dress-up tools using DOTween. Each Show
 * method toggles: a second press on the open bar hides the toolbar; otherwise all flags are reset,
 * its own flag is set, and ShowIconsBar swaps its bar into content. content holds at most one bar
 * at a time, and Clearbar returns the previous one to this object, parked off-screen and inactive.
 */
using UnityEngine;
using DG.Tweening;

public class DressPageUIController : MonoBehaviour
{
    public RectTransform bottomBar;
    public RectTransform toolIconBar;
    public RectTransform content;

    [Header("Icons bars")]
    public RectTransform hairIcons;
    public RectTransform necklaceIcons;
    public RectTransform headwearIcons;
    public RectTransform earingsIcons;
    public RectTransform topClothesIcons;
    public RectTransform bottomClothesIcons;
    public RectTransform outfitsIcons;
    public RectTransform stockingIcons;
    public RectTransform shoesIcons;
    public RectTransform accessoriesIcons;
    public RectTransform dressIcons;

    /// <summary>
    /// One flag per bar; at most one is true, because every Show method calls SetBarFalse before
    /// setting its own flag.
    /// </summary>
    private bool m_isShowHairBar;
    private bool m_isShowNecklaceBar;
    private bool m_isShowHeadwearBar;
    private bool m_isShowEaringsBar;
    private bool m_isShowTopClothesBar;
    private bool m_isShowBottomClothesBar;
    private bool m_isShowOutfitsBar;
    private bool m_isShowStockingBar;
    private bool m_isShowShoesBar;
    private bool m_isShowAccessoriesBar;
    private bool m_isShowDressBar;

    // Use this for initialization
    void Start()
    {
        // An x of 100 is the hidden toolbar position, also used by HideToolBar; the shown position
        // is -66.
        toolIconBar.anchoredPosition = new Vector2(100f, 0);

        hairIcons.gameObject.SetActive(false);
        necklaceIcons.gameObject.SetActive(false);
        headwearIcons.gameObject.SetActive(false);
        earingsIcons.gameObject.SetActive(false);
        topClothesIcons.gameObject.SetActive(false);
        bottomClothesIcons.gameObject.SetActive(false);
        outfitsIcons.gameObject.SetActive(false);
        stockingIcons.gameObject.SetActive(false);
        shoesIcons.gameObject.SetActive(false);
        accessoriesIcons.gameObject.SetActive(false);
        dressIcons.gameObject.SetActive(false);

        // The bottom bar starts below the screen at -80 and rises to 63 over 0.5 s after a 1 s
        // delay.
        bottomBar.anchoredPosition = new Vector2(0F, -80f);
        bottomBar.DOAnchorPosY(63f, 0.5f).SetDelay(1f).SetEase(Ease.OutCubic);
    }



    private void Clearbar()
    {
        // Only the first child is moved, which is enough because ShowIconsBar puts in one bar at a
        // time; an empty content is left alone.
        if (content.childCount > 0)
        {
            RectTransform bar = content.GetChild(0) as RectTransform;
            bar.SetParent(transform);
            bar.anchoredPosition = new Vector2(2000f,2000f);
            bar.gameObject.SetActive(false);
        }
    }

    private void SetBarFalse()
    {
        m_isShowHairBar = false;
        m_isShowNecklaceBar = false;
        m_isShowHeadwearBar = false;
        m_isShowEaringsBar = false;
        m_isShowTopClothesBar = false;
        m_isShowBottomClothesBar = false;
        m_isShowOutfitsBar = false;
        m_isShowStockingBar = false;
        m_isShowShoesBar = false;
        m_isShowAccessoriesBar = false;
        m_isShowDressBar = false;
    }

    public void HideToolBar()
    {
        SetBarFalse();

        // Killing running tweens stops a half-finished show slide from fighting this one; the
        // toolbar is deactivated only once it reaches x 100.
        toolIconBar.DOKill();
        toolIconBar.DOAnchorPosX(100f, 0.5f).OnComplete(()=> {
 toolIconBar.gameObject.SetActive(false);
});
    }

    public void ShowHairStyleBar()
    {
        // Pressing the button of the bar that is already open closes the toolbar instead of
        // reopening it. The other Show methods follow the same pattern with their own flag and
        // bar.
        if(m_isShowHairBar)
        {
            HideToolBar();
            return;
        }

        SetBarFalse();
        m_isShowHairBar = true;
        ShowIconsBar(hairIcons);
    }


    public void ShowNecklaceBar()
    {
        if (m_isShowNecklaceBar)
        {
            HideToolBar();
            return;
        }

        SetBarFalse();
        m_isShowNecklaceBar = true;
        ShowIconsBar(necklaceIcons);
    }

    public void ShowHeadwearBar()
    {
        if (m_isShowHeadwearBar)
        {
            HideToolBar();
            return;
        }

        SetBarFalse();
        m_isShowHeadwearBar = true;
        ShowIconsBar(headwearIcons);
    }
    public void ShowEaringsBar()
    {
        if (m_isShowEaringsBar)
        {
            HideToolBar();
            return;
        }

        SetBarFalse();
        m_isShowEaringsBar = true;
        ShowIconsBar(earingsIcons);
    }

    public void ShowTopClothesBar()
    {
        if (m_isShowTopClothesBar)
        {
            HideToolBar();
            return;
        }

        SetBarFalse();
        m_isShowTopClothesBar = true;
        ShowIconsBar(topClothesIcons);
    }

    public void ShowBottomClothesBar()
    {
        if (m_isShowBottomClothesBar)
        {
            HideToolBar();
            return;
        }

        SetBarFalse();
        m_isShowBottomClothesBar = true;
        ShowIconsBar(bottomClothesIcons);
    }

    public void ShowOutfitsBar()
    {
        if (m_isShowOutfitsBar)
        {
            HideToolBar();
            return;
        }

        SetBarFalse();
        m_isShowOutfitsBar = true;
        ShowIconsBar(outfitsIcons);
    }

    public void ShowStockingBar()
    {
        if (m_isShowStockingBar)
        {
            HideToolBar();
            return;
        }
        SetBarFalse();
        m_isShowStockingBar = true;
        ShowIconsBar(stockingIcons);
    }

    public void ShowShoesBar()
    {
        if (m_isShowShoesBar)
        {
            HideToolBar();
            return;
        }
        SetBarFalse();
        m_isShowShoesBar = true;
        ShowIconsBar(shoesIcons);
    }

    public void ShowAccessoriesBar()
    {
        if (m_isShowAccessoriesBar)
        {
            HideToolBar();
            return;
        }
        SetBarFalse();
        m_isShowAccessoriesBar = true;
        ShowIconsBar(accessoriesIcons);
    }

    public void ShowDressBar()
    {
        if (m_isShowDressBar)
        {
            HideToolBar();
            return;
        }
        SetBarFalse();
        m_isShowDressBar = true;
        ShowIconsBar(dressIcons);
    }


    void ShowIconsBar(RectTransform bar)
    {
        AudioManager.Instance.PlaySoundEffect("Tools/slide_in_2", 1f);
        AudioManager.Instance.PlaySoundEffect("UI/button2", 1f);
        toolIconBar.gameObject.SetActive(true);
        // Clearbar runs before the new bar joins content, so it removes the old bar rather than
        // this one.
        Clearbar();
        bar.gameObject.SetActive(true);
        bar.SetParent(content);
        // The bar starts one bar-height up and drops to 0; for a 300-tall bar it starts at y 300.
        // content is sized to the bar's height and scrolled back to the top.
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y);
        content.sizeDelta = new Vector2(content.sizeDelta.x, bar.sizeDelta.y);
        content.anchoredPosition = new Vector2(0, 0);   

        toolIconBar.DOKill();
        toolIconBar.DOAnchorPosX(-66f, 0.5f).SetEase(Ease.OutCubic);
        bar.DOKill();
        // The x read here is where the toolbar stood before this slide starts moving. If it was
        // already shown near -66, the bar drops after 0.1 s; if it was hidden at 100, the bar
        // waits 0.4 s for most of the 0.5 s slide.
        if (toolIconBar.anchoredPosition.x < -60f)
            bar.DOAnchorPosY(0, 0.5f).SetDelay(0.1f);
        else
            bar.DOAnchorPosY(0f, 0.5f).SetDelay(.4f);

    }

}
