using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AppWideTests : GameTest
{
    static readonly Sprite Spr = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
    static string[] Calls() { return Engine.AndroidCalls.Select(c => c.Key).ToArray(); }
    static void Sdk(string msg, object arg = null) { GameObject.Find("SDKManager").SendMessage(msg, arg); }
    static GameObject Overlay() { return GameObject.FindGameObjectWithTag("SceneLoading"); }

    [Fact]
    public void ConsentShowsOnceAgreedQuitsOnRefusalAndOpensBothAddresses()
    {
        var panel = Make("Panel");
        var tk = Make("TK").AddComponent<TiaoKuan>();
        tk.panl = panel;
        Run(0.1f);
        Assert.True(panel.activeSelf);
        tk.OpenYinSi(); tk.OpenYongHu();
        Assert.Contains("privacy_app", Engine.OpenedUrls[0]);
        Assert.Contains("user_agreement_app", Engine.OpenedUrls[1]);
        tk.BuTongYi();
        Assert.True(Engine.QuitCalled);
        tk.TongYi();
        Assert.False(panel.activeSelf);
        var again = Make("Panel2");
        Make("TK2").AddComponent<TiaoKuan>().panl = again;
        Run(0.1f);
        Assert.False(again.activeSelf);
    }

    static TopLeftButtonController Menu(bool contact)
    {
        if (!contact) PlayerPrefs.SetInt("Contact", 2);
        Make("S").AddComponent<SDKManager>();
        Run(0.1f);
        TopLeftButtonController m;
        using (Engine.Deferred())
        {
            m = Make("Menu").AddComponent<TopLeftButtonController>();
            Func<string, Image> img = n => Make(n, m.transform).AddComponent<Image>();
            m.btnList = img("List"); m.btnAudio = img("Audio"); m.btnShop = img("Shop"); m.btnHome = img("Home"); m.btnMoregame = img("More");
            m.btnAudio.gameObject.AddComponent<Toggle>();
            m.Contact = Make("Contact"); m.back = Make("back"); m.back_1 = Make("back_1"); m.back_2 = Make("back_2");
            foreach (var p in new[] { m.Contact, m.back_1, m.back_2 }) p.SetActive(false);
        }
        Run(1.5f);
        return m;
    }

    [Fact]
    public void MenuTogglesAudioFoldsAndRoutesItsButtons()
    {
        var m = Menu(true);
        var t = m.btnAudio.GetComponent<Toggle>();
        Assert.True(t.isOn);
        t.isOn = false;
        Assert.Equal(0, PlayerPrefs.GetInt("audio", 1));
        Assert.Equal(0f, AudioListener.volume);
        t.isOn = true;
        Assert.Equal(1, PlayerPrefs.GetInt("audio", 0));
        Assert.Equal(1f, AudioListener.volume);
        Assert.False(m.btnAudio.gameObject.activeSelf || m.btnHome.gameObject.activeSelf || m.btnShop.gameObject.activeSelf);
        m.OnClickButton("ButtonList");
        m.OnClickButton("ButtonList");
        Assert.True(m.btnAudio.gameObject.activeSelf && m.btnHome.gameObject.activeSelf && m.btnShop.gameObject.activeSelf);
        Run(0.4f);
        m.OnClickButton("ButtonList");
        Run(0.4f);
        Assert.False(m.btnHome.gameObject.activeSelf);
        Assert.Equal(new[] { "showNativeInterstitialAd", "showNativeInterstitialAd" }, Calls());
        m.OnClickButton("ButtonShop");
        Assert.True(m.back_1.activeSelf);
        m.Close();
        Assert.False(m.back_1.activeSelf);
        m.OnClickButton("ButtonMoreGame");
        Assert.True(m.Contact.activeSelf);
        m.CloceContact();
        Assert.False(m.Contact.activeSelf);
        m.ShowBack_2();
        Assert.True(m.back_2.activeSelf && !m.back.activeSelf);
        m.ShowBack_1();
        Assert.True(m.back_1.activeSelf);
        m.OnClickButton("ButtonHome");
        Assert.False(m.enabled);
        Assert.Equal("HomePage", Overlay().GetComponent<SceneLoadingAdsController>().nextScene);
    }

    [Fact]
    public void MenuHidesTheShopWhenTheSdkContactFlagIsOff()
    {
        var m = Menu(false);
        m.OnClickButton("ButtonList");
        Assert.True(m.btnHome.gameObject.activeSelf);
        Assert.False(m.btnShop.gameObject.activeSelf);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void MapButtonConfirmsBeforeGoingBackToTheMap(bool yes)
    {
        using (Engine.Deferred())
        {
            var p = Make("ConfirmPopUp", null, typeof(RectTransform));
            var c = p.AddComponent<ConfirmPopUpController>();
            c.mask = Make("mask", p.transform).AddComponent<Image>();
            c.container = (RectTransform)Make("box", p.transform, typeof(RectTransform)).transform;
            c.txtInfo = Make("txt", p.transform).AddComponent<Text>();
            Engine.RegisterResource("ConfirmPopUp", p);
            Make("Canvas", null, typeof(RectTransform));
        }
        var b = Make("Map").AddComponent<ButtonMapController>();
        Run(0.1f);
        b.OnClickMap();
        Assert.Equal(new[] { "showInterstitialAd" }, Calls());
        var dlg = GameObject.Find("/Canvas").GetComponentInChildren<ConfirmPopUpController>();
        Assert.StartsWith("你确定", dlg.txtInfo.text);
        Run(0.6f);
        if (yes) dlg.OnClickYES(); else dlg.OnClickNO();
        Run(0.1f);
        if (yes) dlg.OnClickNO(); else dlg.OnClickYES();
        Assert.Null(Overlay());
        Run(0.3f);
        Assert.True(dlg == null);
        Assert.Equal(yes, !b.enabled);
        Assert.Equal(yes ? "MapPage" : null, Overlay() ? Overlay().GetComponent<SceneLoadingAdsController>().nextScene : null);
        b.OnClickMap();
        Assert.Equal(2, Calls().Length);
        Assert.Equal(yes ? 0 : 1, GameObject.Find("/Canvas").GetComponentsInChildren<ConfirmPopUpController>().Length);
    }

    [Fact]
    public void SmallUiPartsScaleSortCloseAndDestroy()
    {
        ShopPopUpController s;
        using (Engine.Deferred())
        {
            s = Make("Shop").AddComponent<ShopPopUpController>();
            s.mask = Make("m", s.transform).AddComponent<Image>();
            s.container = (RectTransform)Make("c", s.transform, typeof(RectTransform)).transform;
        }
        Assert.True(s.mask.color.a == 0 && s.container.localScale == Vector3.zero);
        Run(0.6f);
        Assert.True(Mathf.Abs(s.mask.color.a - 0.5f) < 1e-3f && s.container.localScale == Vector3.one);
        s.OnClickClose();
        Run(0.35f);
        Assert.True(s == null);
        var pc = Make("PC").AddComponent<PanelClose>();
        pc.panel = Make("Panel");
        pc.ClosePanel();
        var u = Make("U").AddComponent<UITouchScale>();
        u.baseScale = Vector3.one * 2;
        u.OnPointerDown(null);
        Run(0.2f);
        Assert.True(u.transform.localScale == Vector3.one * 2.2f && pc.panel == null);
        u.OnPointerUp(null);
        Run(0.2f);
        u.enabled = false;
        u.OnPointerDown(null);
        Run(0.2f);
        Assert.True(u.transform.localScale == Vector3.one * 2);
        var r = Make("R").AddComponent<SpriteRenderer>();
        var so = r.gameObject.AddComponent<ModifySortingOrder>();
        so.sortingOrder = 7; so.sortingLayerName = "Top";
        var a = Make("A").AddComponent<AutoDestroy>();
        var ps = Make("P").AddComponent<ParticleSystem>();
        ps.duration = 2;
        ps.Play();
        a.delay = ps.gameObject.AddComponent<AutoDestroy>().delay = 1;
        Run(0.6f);
        Assert.True(r.sortingOrder == 7 && r.sortingLayerName == "Top");
        a.Reset();
        Run(0.6f);
        Assert.True(a && ps && !ps.isPlaying);
        Run(0.5f);
        Assert.True(a == null && ps);
        Run(0.4f);
        Assert.True(ps == null);
    }

    [Fact]
    public void SdkRequestsCallTheActivityAndOnlyOnAndroidWhereGated()
    {
        var s = Make("X").AddComponent<SDKManager>();
        var types = (AdType[])Enum.GetValues(typeof(AdType));
        foreach (var t in types) s.RequestAd(t);
        var names = new[] { "showBanner", "closeBanner", "showNativeBanner", "closeNativeBanner", "showInterstitialAd", "showRewardVideo", "showNativeInterstitialAd", "showSplashAd", "showMultipleNativeInterstitialAd" };
        Assert.Equal(names, Calls());
        Engine.AndroidCalls.Clear();
        foreach (var t in types) s.RequestAds(t, 5);
        s.ShowPay("p", "d", 6, 9);
        s.Quit_Unity();
        Assert.Equal(names.Concat(new[] { "pay", "onQuitGame" }), Calls());
        Assert.All(Engine.AndroidCalls.Take(7), c => Assert.Equal(new object[] { 5 }, c.Value));
        Assert.Equal(new object[] { "p", "d", 6, 9 }, Engine.AndroidCalls[9].Value);
        Engine.AndroidCalls.Clear();
        Application.platform = RuntimePlatform.IPhonePlayer;
        s.RequestAds(AdType.ShowBanner, 1);
        s.ShowPay("p", "d", 6, 9);
        s.Quit_Unity();
        Assert.Empty(Engine.AndroidCalls);
    }

    [Fact]
    public void SdkManagerStartsVerificationKeepsOneInstanceAndReadsItsCallbacks()
    {
        PlayerPrefs.SetInt("Contact", 2);
        Engine.RegisterScene("Next", 1, () => { });
        var s = Make("X").AddComponent<SDKManager>();
        Assert.Equal("SDKManager", s.name);
        Assert.True(Make("Y").AddComponent<SDKManager>() == null);
        Run(4.9f);
        Assert.False(s.contact);
        Assert.Empty(Engine.AndroidCalls);
        Run(0.2f);
        Assert.Equal(new[] { "verified", "sendInfo" }, Calls());
        Assert.Contains("\"roleId\":\"default\"", (string)Engine.AndroidCalls[1].Value[0]);
        s.JumpCool();
        Assert.Equal(new object[] { 3 }, Engine.AndroidCalls[2].Value);
        Engine.LoadScene("Next");
        Assert.True(s);
        s.ContactShow("vivo");
        Assert.True(s.contact && PlayerPrefs.GetInt("Contact") == 1);
        s.ContactShow("mi");
        Assert.True(!s.contact && PlayerPrefs.GetInt("Contact") == 2);
        foreach (var m in new[] { "paySuccess", "payFailed", "payCancel", "onLogin", "onSendInfo", "onVerified" })
            Sdk(m, "{\"code\":\"CODE_LOGIN_SUCCESS\",\"msg\":\"ok\",\"param\":\"7\"}");
        Assert.Equal(6, Engine.Logs.Count(l => l == "WD :ok"));
        Assert.Equal(3, Engine.Logs.Count(l => l == "WD :7"));
    }

    static BaseTool Tool(string id, Transform parent, Sprite ad, Sprite iap = null, UnlockManager.Type type = UnlockManager.Type.None, string group = null)
    {
        var t = Make(id, parent, typeof(RectTransform), typeof(UGUIDrag)).AddComponent<BaseTool>();
        t.id = id; t.adUnlockSprite = ad; t.iapUnlockSprite = iap; t.unlockType = type; t.groudId = group;
        return t;
    }

    [Fact]
    public void AdLockedToolUnlocksWhenTheRewardVideoCompletes()
    {
        Make("X").AddComponent<SDKManager>();
        BaseTool a;
        using (Engine.Deferred()) a = Tool("a", null, Spr);
        Run(0.1f);
        var drag = a.GetComponent<UGUIDrag>();
        Assert.True(a.transform.Find("lockImg") && !drag.enabled);
        Click(a.gameObject);
        Run(0.1f);
        Assert.Equal(new[] { "showRewardVideo" }, Calls());
        Assert.True(a.transform.Find("lockImg") && !drag.enabled && PlayerPrefs.GetInt("a") == 0);
        Sdk("onAdComplete");
        Assert.NotEqual(0, PlayerPrefs.GetInt("a"));
        Run(0.05f);
        Assert.True(a.transform.Find("lockImg") == null && drag.enabled);
        PlayerPrefs.SetInt("old", PlayerPrefs.GetInt("a") - 1100);
        BaseTool again, old;
        using (Engine.Deferred()) { again = Tool("a", null, Spr); old = Tool("old", null, Spr); }
        Run(0.05f);
        Assert.True(again.lockImg == null && old.lockImg != null);
    }

    [Fact]
    public void PurchaseFlagsShopPopUpGroupsAndSideIconsDecideLocks()
    {
        var sdk = Make("X").AddComponent<SDKManager>();
        PlayerPrefs.SetInt(UnlockManager.allBeautyItemsKey, 1);
        Engine.RegisterResource("ShopPopUp", Make("ShopPopUp"));
        BaseTool beauty, dress, iap, lead, member;
        using (Engine.Deferred())
        {
            Make("Canvas");
            beauty = Tool("beauty", null, Spr, null, UnlockManager.Type.BeautyItems);
            dress = Tool("dress", null, Spr, null, UnlockManager.Type.DressUp);
            iap = Tool("iap", null, null, Spr);
            var g = Make("G").transform;
            lead = Tool("g1", g, Spr, null, UnlockManager.Type.None, "g");
            member = Tool("g2", g, null, null, UnlockManager.Type.None, "g");
        }
        Run(0.1f);
        Assert.True(beauty.lockImg == null && dress.lockImg != null);
        Click(iap.gameObject);
        Assert.Equal("Canvas", GameObject.Find("ShopPopUp(Clone)").transform.parent.name);
        Assert.True(iap.lockImg && !iap.GetComponent<UGUIDrag>().enabled);
        Assert.True(member.lockImg == lead.lockImg && lead.lockImg && !member.GetComponent<UGUIDrag>().enabled);
        var icon = Make("I").AddComponent<ToolIconButton>();
        icon.id = "icon"; icon.adUnlockSprite = Spr;
        var um = UnlockManager.instance;
        Assert.False(um.GetSideIconUnlockStatus(icon));
        um.SetSideIconUnlock(icon);
        sdk.number_1 = 1;
        Sdk("onAdComplete");
        Assert.True(um.GetSideIconUnlockStatus(icon) && sdk.number == 1);
        icon.id = "icon2"; icon.unlockType = UnlockManager.Type.DressUp;
        Assert.False(um.GetSideIconUnlockStatus(icon));
        PlayerPrefs.SetInt(UnlockManager.allDressUpKey, 1);
        Assert.True(um.GetSideIconUnlockStatus(icon));
    }

    [Fact]
    public void ResumePutsUpOneAdOverlayOutsideTheFirstScenes()
    {
        var g = GlobalManager.Instance;
        Assert.True(g == GlobalManager.Instance && g.name == "[GlobalManager]");
        var second = Make("G2").AddComponent<GlobalManager>();
        foreach (var i in new[] { 0, 2, 3, 4 }) Engine.RegisterScene("S" + i, i, () => { });
        foreach (var n in new[] { "S0", "S2", "S3" })
        {
            Engine.LoadScene(n);
            Engine.SendPause(false);
        }
        Assert.True(Overlay() == null && second == null && g);
        Engine.LoadScene("S4");
        Engine.SendPause(true);
        Assert.Null(Overlay());
        Engine.SendPause(false);
        var first = Overlay();
        Assert.NotNull(first.GetComponent<SceneLoadingAdsController>());
        Engine.SendPause(false);
        Run(2.5f);
        Assert.True(first);
        Run(0.7f);
        Assert.True(first == null && Overlay() == null);
        var other = Make("Other");
        other.tag = "SceneLoading";
        Engine.SendPause(false);
        Assert.Same(other, Overlay());
        UnityEngine.Object.DestroyImmediate(other);
        Engine.SendPause(false);
        Assert.NotNull(Overlay());
    }

    [Fact]
    public void LogoSquashesOnAClickAfterItsAnimation()
    {
        LogoViewController logo;
        ParticleSystem fire;
        using (Engine.Deferred())
        {
            logo = Make("Logo", null, typeof(Animator), typeof(BoxCollider2D)).AddComponent<LogoViewController>();
            fire = logo.fireParticle = Make("Fire").AddComponent<ParticleSystem>();
        }
        var centre = new Vector2(512, 384);
        Action<Vector2> press = at => { Engine.SetMouse(at, true); Engine.Step(); Engine.SetMouse(at, false); Engine.Step(); };
        press(centre);
        Run(1f);
        press(new Vector2(900, 700));
        Engine.PointerOverUI = true;
        press(centre);
        Engine.PointerOverUI = false;
        Assert.False(fire.isPlaying);
        Assert.Empty(Engine.Played);
        press(centre);
        Assert.True(fire.isPlaying);
        Assert.Equal(new[] { "UI/button_common2" }, Engine.Played);
        Run(0.2f);
        Assert.True(logo.transform.localScale.x > 1.01f);
        press(centre);
        Assert.Single(Engine.Played);
    }
}
