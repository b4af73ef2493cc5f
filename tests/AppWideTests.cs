/*
 * Drives the app's shared components through the test engine and checks them by their effects:
 * Android calls recorded in Engine.AndroidCalls, PlayerPrefs, opened URLs, played clips, the
 * loading overlay's next scene, and which objects are active or destroyed. Each test builds its
 * objects with Make, advances time with Run or Engine.Step, and plays the native side by sending
 * messages to the object named SDKManager. The static helpers read those records back, and Dialog
 * and Tool build the pop-ups and lockable tools that several tests share.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AppWideTests : GameTest
{
    /// <summary>
    /// A 1x1 sprite with a null texture, given to tools as an unlock sprite; tools given null
    /// instead, such as the IAP tool and group members below, take other paths.
    /// </summary>
    static readonly Sprite Spr = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
    /// <summary>
    /// Call names in call order; Args reads one call's argument array by its index in the same
    /// list, so indexes restart whenever a test clears the list.
    /// </summary>
    static string[] Calls() { return Engine.AndroidCalls.Select(c => c.Key).ToArray(); }
    static object[] Args(int i) { return Engine.AndroidCalls[i].Value; }
    /// <summary>
    /// Plays a native callback by sending the message to the object named SDKManager, the name an
    /// SDKManager gives itself (see SdkManagerVerifiesContactsAndCallbacks).
    /// </summary>
    static void Sdk(string msg, object arg = null) { GameObject.Find("SDKManager").SendMessage(msg, arg); }
    static GameObject Overlay() { return GameObject.FindGameObjectWithTag("SceneLoading"); }
    /// <summary>
    /// Gives null when no object tagged SceneLoading is found, so asserts can tell "no overlay"
    /// apart from an overlay headed to a named scene.
    /// </summary>
    static string Next() { return Overlay() ? Overlay().GetComponent<SceneLoadingAdsController>().nextScene : null; }
    /// <summary>
    /// Reads activeSelf, so a button counts as on even under an inactive parent.
    /// </summary>
    static bool On(Component c) { return c.gameObject.activeSelf; }

    /// <summary>
    /// Sets the mask and container through dynamic, so any controller exposing fields with those
    /// names fits. With prefab it also gets a txtInfo Text and is registered as a resource under
    /// its name, so code that loads that resource makes a copy; MapButtonConfirmDialog finds that
    /// copy under Canvas.
    /// </summary>
    static T Dialog<T>(string name, bool prefab = false) where T : Component
    {
        using (Engine.Deferred())
        {
            var p = Make(name, null, typeof(RectTransform));
            dynamic c = p.AddComponent<T>();
            c.mask = Make("m", p.transform).AddComponent<Image>();
            c.container = (RectTransform)Make("c", p.transform, typeof(RectTransform)).transform;
            if (prefab) { c.txtInfo = Make("t", p.transform).AddComponent<Text>(); Engine.RegisterResource(name, p); }
            return (T)c;
        }
    }

    [Fact]
    public void ConsentPanelAgreeRefuseAndLinks()
    {
        var panel = Make("P");
        var tk = Make("TK").AddComponent<TiaoKuan>();
        tk.panl = panel;
        Run(0.1f);
        Assert.True(panel.activeSelf);
        // The asserts expect OpenYinSi to open the privacy URL, OpenYongHu the user-agreement URL
        // in that order, and BuTongYi to quit.
        tk.OpenYinSi(); tk.OpenYongHu(); tk.BuTongYi();
        Assert.True(Engine.QuitCalled && Engine.OpenedUrls[0].Contains("privacy_app") && Engine.OpenedUrls[1].Contains("user_agreement_app"));
        tk.TongYi();
        // After TongYi, a new consent component must keep its fresh panel hidden within 0.1 s, and
        // the first panel is hidden too, so the agreement outlasts the component that took it.
        var again = Make("P2");
        Make("TK2").AddComponent<TiaoKuan>().panl = again;
        Run(0.1f);
        Assert.False(panel.activeSelf || again.activeSelf);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void MenuAudioFoldingAndButtons(bool contact)
    {
        // Contact 2 is stored before the SDKManager starts; later the shop button shows only in
        // the default case, where contact stays on.
        if (!contact) PlayerPrefs.SetInt("Contact", 2);
        Make("S").AddComponent<SDKManager>();
        Run(0.1f);
        TopLeftButtonController m;
        using (Engine.Deferred())
        {
            m = Make("Menu").AddComponent<TopLeftButtonController>();
            Func<string, Image> img = n => Make(n, m.transform).AddComponent<Image>();
            m.btnList = img("L"); m.btnAudio = img("A"); m.btnShop = img("S"); m.btnHome = img("H"); m.btnMoregame = img("M");
            m.btnAudio.gameObject.AddComponent<Toggle>();
            m.Contact = Make("C"); m.back = Make("b"); m.back_1 = Make("b1"); m.back_2 = Make("b2");
            foreach (var p in new[] { m.Contact, m.back_1, m.back_2 }) p.SetActive(false);
        }
        Run(1.5f);
        var t = m.btnAudio.GetComponent<Toggle>();
        // The audio toggle starts on. Switching it writes audio 0 or 1 and sets
        // AudioListener.volume to match; each read uses the opposite default, so a key that was
        // never written fails the assert.
        Assert.True(t.isOn);
        t.isOn = false;
        Assert.True(PlayerPrefs.GetInt("audio", 1) == 0 && AudioListener.volume == 0);
        t.isOn = true;
        Assert.True(PlayerPrefs.GetInt("audio", 0) == 1 && AudioListener.volume == 1);
        // Folded at first, with audio, home and shop hidden. After two ButtonList clicks in a row
        // they are expected to show, and a third click 0.4 s later folds them within another 0.4
        // s.
        Assert.False(On(m.btnAudio) || On(m.btnHome) || On(m.btnShop));
        m.OnClickButton("ButtonList"); m.OnClickButton("ButtonList");
        Assert.True(On(m.btnAudio) && On(m.btnHome) && On(m.btnShop) == contact);
        Run(0.4f);
        m.OnClickButton("ButtonList");
        Run(0.4f);
        Assert.False(On(m.btnHome));
        // Exactly two native interstitial requests are expected by this point.
        Assert.Equal(2, Calls().Count(c => c == "showNativeInterstitialAd"));
        m.OnClickButton("ButtonShop"); m.OnClickButton("ButtonMoreGame");
        Assert.True(m.back_1.activeSelf && m.Contact.activeSelf);
        // The asserts expect Close to hide back_1, CloceContact to hide Contact, and ShowBack_2 to
        // show back_2 while hiding back.
        m.Close(); m.CloceContact(); m.ShowBack_2();
        Assert.True(!m.back_1.activeSelf && !m.Contact.activeSelf && m.back_2.activeSelf && !m.back.activeSelf);
        m.ShowBack_1(); m.OnClickButton("ButtonHome");
        // Home keeps back_1 up, disables the menu controller and leaves an overlay whose next
        // scene is HomePage.
        Assert.True(m.back_1.activeSelf && !m.enabled && Next() == "HomePage");
    }

    [Theory, InlineData(true), InlineData(false)]
    public void MapButtonConfirmDialog(bool yes)
    {
        Dialog<ConfirmPopUpController>("ConfirmPopUp", true);
        Make("Canvas", null, typeof(RectTransform));
        var b = Make("Map").AddComponent<ButtonMapController>();
        b.OnClickMap();
        // Before any answer, tapping the map asks only for an interstitial ad.
        Assert.Equal(new[] { "showInterstitialAd" }, Calls());
        var dlg = GameObject.Find("/Canvas").GetComponentInChildren<ConfirmPopUpController>();
        Assert.StartsWith("你确定", dlg.txtInfo.text);
        Run(0.6f);
        // Answers after 0.6 s, then gives the opposite answer 0.1 s later, and the asserts expect
        // only the first answer to count. The dialog is gone by 0.3 s after that. A yes disables
        // the map button and leaves an overlay bound for MapPage; a no leaves the button enabled
        // with no overlay.
        if (yes) dlg.OnClickYES(); else dlg.OnClickNO();
        Run(0.1f);
        if (yes) dlg.OnClickNO(); else dlg.OnClickYES();
        Run(0.3f);
        Assert.True(dlg == null && b.enabled != yes && Next() == (yes ? "MapPage" : null));
        // A second tap adds one more Android call either way, but a new dialog appears only after
        // a refusal.
        b.OnClickMap();
        Assert.Equal(2, Calls().Length);
        Assert.Equal(yes ? 0 : 1, GameObject.Find("/Canvas").GetComponentsInChildren<ConfirmPopUpController>().Length);
    }

    [Fact]
    public void SmallUiParts()
    {
        var s = Dialog<ShopPopUpController>("Shop");
        // Used in place, without a prefab, the shop dialog starts with a transparent mask and zero
        // scale; by 0.6 s it has reached mask alpha 0.5 and full scale.
        Assert.True(s.mask.color.a == 0 && s.container.localScale == Vector3.zero);
        var pc = Make("PC").AddComponent<PanelClose>();
        pc.panel = Make("Panel");
        pc.ClosePanel();
        var u = Make("U").AddComponent<UITouchScale>();
        u.baseScale = Vector3.one * 2;
        // A pointer down scales the object to 1.1 times baseScale, so 2 becomes 2.2, and pointer
        // up restores it; once the component is disabled, pointer down leaves the scale alone.
        u.OnPointerDown(null);
        var r = Make("R").AddComponent<SpriteRenderer>();
        var so = r.gameObject.AddComponent<ModifySortingOrder>();
        so.sortingOrder = 7; so.sortingLayerName = "Top";
        var a = Make("A").AddComponent<AutoDestroy>();
        var ps = Make("P").AddComponent<ParticleSystem>();
        ps.duration = 2; ps.Play();
        // Both delays are 1 s. Reset at 0.6 s restarts a's countdown, so a is still there at 1.2 s
        // and gone by 1.7 s. The one beside the 2 s particle system has stopped playing by 1.2 s,
        // yet lasts past 1.7 s and is gone by 2.1 s.
        a.delay = ps.gameObject.AddComponent<AutoDestroy>().delay = 1;
        Run(0.6f);
        // pc.panel compares equal to null once ClosePanel has destroyed it, as destroyed Unity
        // objects do.
        Assert.True(Mathf.Abs(s.mask.color.a - 0.5f) < 1e-3f && s.container.localScale == Vector3.one && pc.panel == null);
        Assert.True(u.transform.localScale == Vector3.one * 2.2f && r.sortingOrder == 7 && r.sortingLayerName == "Top");
        s.OnClickClose(); u.OnPointerUp(null); a.Reset();
        Run(0.6f);
        Assert.True(s == null && a && ps && !ps.isPlaying);
        u.enabled = false;
        u.OnPointerDown(null);
        Run(0.5f);
        Assert.True(a == null && ps && u.transform.localScale == Vector3.one * 2);
        Run(0.4f);
        Assert.True(ps == null);
    }

    [Fact]
    public void SdkRequestsReachTheActivity()
    {
        var s = Make("X").AddComponent<SDKManager>();
        var types = (AdType[])Enum.GetValues(typeof(AdType));
        // Each AdType, taken in declaration order, must map to one named Android call.
        foreach (var t in types) s.RequestAd(t);
        var names = new[] { "showBanner", "closeBanner", "showNativeBanner", "closeNativeBanner", "showInterstitialAd", "showRewardVideo", "showNativeInterstitialAd", "showSplashAd", "showMultipleNativeInterstitialAd" };
        Assert.Equal(names, Calls());
        Engine.AndroidCalls.Clear();
        // RequestAds sends the same names with its count as the only argument.
        foreach (var t in types) s.RequestAds(t, 5);
        s.ShowPay("p", "d", 6, 9); s.Quit_Unity();
        Assert.Equal(names.Concat(new[] { "pay", "onQuitGame" }), Calls());
        // Only the first seven calls are checked for the count argument.
        Assert.All(Engine.AndroidCalls.Take(7), c => Assert.Equal(new object[] { 5 }, c.Value));
        Assert.Equal(new object[] { "p", "d", 6, 9 }, Args(9));
        Engine.AndroidCalls.Clear();
        Application.platform = RuntimePlatform.IPhonePlayer;
        // With the platform set to iPhone, none of these calls reach the Android side, and neither
        // does JumpCool.
        s.RequestAds(AdType.ShowBanner, 1); s.ShowPay("p", "d", 6, 9); s.Quit_Unity(); s.JumpCool();
        Assert.Empty(Engine.AndroidCalls);
    }

    [Fact]
    public void SdkManagerVerifiesContactsAndCallbacks()
    {
        PlayerPrefs.SetInt("Contact", 2);
        Engine.RegisterScene("Next", 1, () => { });
        var s = Make("X").AddComponent<SDKManager>();
        // The manager renames itself SDKManager, and a second one added later is destroyed at
        // once.
        Assert.True(s.name == "SDKManager" && Make("Y").AddComponent<SDKManager>() == null);
        // Nothing is sent before 5 s: at 4.9 s contact is off and no calls are recorded. By 5.1 s
        // the calls are verified and then sendInfo, and sendInfo's JSON carries roleId default.
        Run(4.9f);
        Assert.True(!s.contact && Calls().Length == 0);
        Run(0.2f);
        Assert.Equal(new[] { "verified", "sendInfo" }, Calls());
        Assert.Contains("\"roleId\":\"default\"", (string)Args(1)[0]);
        s.JumpCool();
        // JumpCool is the third call, and 3 is its only argument.
        Assert.Equal(new object[] { 3 }, Args(2));
        Engine.LoadScene("Next");
        // The manager must survive the scene load. ContactShow then turns contact on for vivo,
        // storing 1, and off for mi, storing 2.
        s.ContactShow("vivo");
        Assert.True(s && s.contact && PlayerPrefs.GetInt("Contact") == 1);
        s.ContactShow("mi");
        Assert.True(!s.contact && PlayerPrefs.GetInt("Contact") == 2);
        foreach (var m in new[] { "paySuccess", "payFailed", "payCancel", "onLogin", "onSendInfo", "onVerified" })
            Sdk(m, "{\"code\":\"CODE_LOGIN_SUCCESS\",\"msg\":\"ok\",\"param\":\"7\"}");
        // Each of the six callbacks logs its msg as "WD :ok", and three of them also log the param
        // 7.
        Assert.True(Engine.Logs.Count(l => l == "WD :ok") == 6 && Engine.Logs.Count(l => l == "WD :7") == 3);
    }

    /// <summary>
    /// Builds a lockable tool with a drag component, with type 0 and no group by default; tools
    /// under one parent that share a group also share one lock.
    /// </summary>
    static BaseTool Tool(string id, Sprite ad, Sprite iap = null, UnlockManager.Type type = 0, Transform parent = null, string group = null)
    {
        var t = Make(id, parent, typeof(RectTransform), typeof(UGUIDrag)).AddComponent<BaseTool>();
        t.id = id; t.adUnlockSprite = ad; t.iapUnlockSprite = iap; t.unlockType = type; t.groudId = group;
        return t;
    }

    [Fact]
    public void AdLockedToolUnlocksAfterTheRewardVideo()
    {
        Make("X").AddComponent<SDKManager>();
        var a = Tool("a", Spr);
        Run(0.1f);
        var drag = a.GetComponent<UGUIDrag>();
        // An ad-locked tool gets a lockImg child and has its drag disabled within 0.1 s. A click
        // requests the reward video but unlocks nothing until onAdComplete arrives.
        Assert.True(a.transform.Find("lockImg") && !drag.enabled);
        Click(a.gameObject);
        Run(0.1f);
        Assert.Equal(new[] { "showRewardVideo" }, Calls());
        Assert.True(a.transform.Find("lockImg") && !drag.enabled && PlayerPrefs.GetInt("a") == 0);
        Sdk("onAdComplete");
        // onAdComplete stores a nonzero value under the tool id, and the lock image goes within
        // 0.05 s.
        Assert.NotEqual(0, PlayerPrefs.GetInt("a"));
        Run(0.05f);
        Assert.True(a.transform.Find("lockImg") == null && drag.enabled);
        // A new tool with the same id starts unlocked, while one whose stored value is 1100 below
        // the fresh value starts locked.
        PlayerPrefs.SetInt("old", PlayerPrefs.GetInt("a") - 1100);
        BaseTool again = Tool("a", Spr), old = Tool("old", Spr);
        Run(0.05f);
        Assert.True(again.lockImg == null && old.lockImg != null);
    }

    [Fact]
    public void PurchaseFlagsShopAndGroups()
    {
        Make("X").AddComponent<SDKManager>();
        // The all-beauty-items flag unlocks BeautyItems tools but not DressUp tools.
        PlayerPrefs.SetInt(UnlockManager.allBeautyItemsKey, 1);
        Engine.RegisterResource("ShopPopUp", Make("ShopPopUp"));
        Make("Canvas");
        var g = Make("G").transform;
        BaseTool beauty = Tool("beauty", Spr, null, UnlockManager.Type.BeautyItems), dress = Tool("dress", Spr, null, UnlockManager.Type.DressUp),
            iap = Tool("iap", null, Spr), lead = Tool("g1", Spr, null, 0, g, "g"), member = Tool("g2", null, null, 0, g, "g");
        Run(0.1f);
        Assert.True(beauty.lockImg == null && dress.lockImg != null);
        // A tool with only an IAP sprite opens a copy of the ShopPopUp resource under Canvas
        // instead of requesting a video, and stays locked.
        Click(iap.gameObject);
        Assert.Equal("Canvas", GameObject.Find("ShopPopUp(Clone)").transform.parent.name);
        Assert.True(iap.lockImg && !iap.GetComponent<UGUIDrag>().enabled);
        // g1 and g2 share group g and one lock image under the same parent, so g2, which has no
        // sprites, is locked too. Unlocking through that member clears the lock for both.
        Assert.True(member.lockImg == lead.lockImg && lead.lockImg && !member.GetComponent<UGUIDrag>().enabled);
        Click(member.gameObject);
        Sdk("onAdComplete");
        Run(0.05f);
        Assert.True(!lead.lockImg && lead.GetComponent<UGUIDrag>().enabled && member.GetComponent<UGUIDrag>().enabled);
        // A rebuilt group with the same ids starts unlocked, which shows the unlock was stored.
        g = Make("G").transform;
        lead = Tool("g1", Spr, null, 0, g, "g"); Tool("g2", null, null, 0, g, "g");
        Run(0.05f);
        Assert.Null(lead.lockImg);
    }

    [Fact]
    public void ResumePutsUpOneAdOverlay()
    {
        var g = GlobalManager.Instance;
        // GlobalManager.Instance creates the manager named [GlobalManager]; another one added by
        // hand is destroyed.
        var second = Make("G2").AddComponent<GlobalManager>();
        foreach (var i in new[] { 0, 2, 3, 4 }) Engine.RegisterScene("S" + i, i, () => { });
        // Resuming in scenes with build index 0, 2 or 3 puts up no overlay.
        foreach (var n in new[] { "S0", "S2", "S3" }) { Engine.LoadScene(n); Engine.SendPause(false); Assert.Null(Overlay()); }
        Assert.True(second == null && g && g == GlobalManager.Instance && g.name == "[GlobalManager]");
        Engine.LoadScene("S4");
        // In scene 4 a pause adds nothing. Two resumes in a row give a single overlay, which lasts
        // past 2.5 s and is gone by 3.2 s.
        Engine.SendPause(true);
        Assert.Null(Overlay());
        Engine.SendPause(false); Engine.SendPause(false);
        var first = Overlay();
        Assert.NotNull(first.GetComponent<SceneLoadingAdsController>());
        Run(2.5f);
        Assert.True(first);
        Run(0.7f);
        Assert.True(first == null && Overlay() == null);
        // An active object tagged SceneLoading stops a resume from adding an overlay; once that
        // object is inactive, a resume adds one again.
        var other = Make("Other");
        other.tag = "SceneLoading";
        Engine.SendPause(false);
        Assert.Same(other, Overlay());
        other.SetActive(false);
        Engine.SendPause(false);
        Assert.NotNull(Overlay());
    }

    [Fact]
    public void LogoSquashesOnAClickAfterItsAnimation()
    {
        var logo = Make("Logo", null, typeof(Animator), typeof(BoxCollider2D)).AddComponent<LogoViewController>();
        var fire = logo.fireParticle = Make("Fire").AddComponent<ParticleSystem>();
        var mid = new Vector2(512, 384);
        // Each press is mouse down for one step, then mouse up for one step.
        Action<Vector2> press = at => { Engine.SetMouse(at, true); Engine.Step(); Engine.SetMouse(at, false); Engine.Step(); };
        // The first three presses are expected to leave the fire idle: this one before the 1 s
        // wait, the one off the logo at (900, 700), and the one made while the pointer is over UI.
        press(mid);
        Run(1f);
        press(new Vector2(900, 700));
        Engine.PointerOverUI = true;
        press(mid);
        Engine.PointerOverUI = false;
        Assert.False(fire.isPlaying);
        press(mid);
        Run(0.2f);
        Assert.True(fire.isPlaying && logo.transform.localScale.x > 1.01f);
        // A second press straight after the squash plays no extra sound; after 5 s a press plays a
        // second one.
        press(mid);
        Assert.Equal(new[] { "UI/button_common2" }, Engine.Played);
        Run(5f);
        press(mid);
        Assert.Equal(2, Engine.Played.Count);
    }
}
