using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MakeupDressTests : GameTest
{
    static readonly Color Red = new Color(1, 0, 0, 1);
    static RectTransform R(string n, Transform p = null) { return (RectTransform)Make(n, p, typeof(RectTransform)).transform; }
    static SpriteRenderer S(string n, Transform p) { return Make(n, p).AddComponent<SpriteRenderer>(); }
    static Texture2D Tex(Color c) { var t = new Texture2D(64, 64); t.SetPixels(Enumerable.Repeat(c, 4096).ToArray()); return t; }
    static Sprite Sp() { return Sprite.Create(Tex(Color.white), new Rect(0, 0, 64, 64), Vector2.one * 0.5f); }
    static void Fill<C, T>(C c, Func<string, T> make) { foreach (var f in typeof(C).GetFields().Where(f => f.FieldType == typeof(T) && f.GetValue(c) == null)) f.SetValue(c, make(f.Name)); }
    static BasePageManager.Asset[] Assets(params string[] paths) { return paths.Select(p => new BasePageManager.Asset { path = p, type = BasePageManager.AssetType.Sprite }).ToArray(); }

    static Color Px(RenderTexturePainter p, int x, int y)
    {
        var t = new Texture2D(p.renderTexture.width, p.renderTexture.height);
        RenderTexture.active = p.renderTexture;
        t.ReadPixels(new Rect(0, 0, t.width, t.height), 0, 0);
        RenderTexture.active = null;
        return t.GetPixel(x, y);
    }

    static Transform Page()
    {
        var view = Make("PageView", null, typeof(RectTransform)).AddComponent<PageView>();
        view.content = R("Pages", view.transform);
        return R("Page0", view.content);
    }

    static T Tool<T>(string n, Transform page) where T : BaseTool
    {
        var t = Make(n, page, typeof(RectTransform), typeof(UGUIDrag)).AddComponent<T>();
        t.tool_default_Image = Make("default", t.transform, typeof(RectTransform)).AddComponent<Image>();
        return t;
    }

    static MakeupPageUIController MakeupUI(out PageView view)
    {
        var ui = Make("UI", null, typeof(RectTransform)).AddComponent<MakeupPageUIController>();
        ui.toolIconBar = R("ToolIconBar", ui.transform);
        ui.content = R("Content", ui.toolIconBar);
        Fill(ui, n => R(n, ui.transform));
        view = Make("PageView", ui.transform, typeof(RectTransform)).AddComponent<PageView>();
        ((RectTransform)view.transform).sizeDelta = new Vector2(100, 100);
        view.content = R("Pages", view.transform);
        for (int i = 0; i < 12; i++) R("Page" + i, view.content);
        ui.toolPageViewController = view.gameObject.AddComponent<PageViewController>();
        var page = view.content.GetChild(0);
        Fill(ui, n => Tool<MakeupTool>(n, page));
        ui.eyelinerTools = new[] { ui.eyelinerTool1, ui.eyelinerTool2 };
        return ui;
    }

    static MakeupModelController MakeupModel()
    {
        var m = Make("Model", null, typeof(AudioSource)).AddComponent<MakeupModelController>();
        Fill(m, n => S(n, m.transform));
        m.eye.sprite = Sp();
        m.eyelashPainter = Make("Lash", m.transform).AddComponent<RenderTexturePainter>();
        return m;
    }

    static DressPageManager DressPage(out DressModelController m)
    {
        var pm = Make("PM").AddComponent<DressPageManager>();
        pm.preLoadTextures = Assets("Makeup/hair_style/1.png", "Dress/dress/1.png", "Dress/shoes/1.png");
        var mt = Make("DressModel", Make("Root").transform, typeof(AudioSource)).transform;
        pm.modelController = m = mt.gameObject.AddComponent<DressModelController>();
        foreach (var n in new[] { "Hair_Style", "Head_Wear", "Earings", "Necklace" }) S(n, mt);
        Fill(m, n => S(n, mt));
        Fill(m, n => Engine.MakePrefab(Make(n)).transform);
        for (int i = 0; i < mt.childCount; i++) mt.GetChild(i).localPosition = new Vector3(i, 1, 0);
        return pm;
    }

    static HashSet<string> Voices(Action say, AudioSource src)
    {
        UnityEngine.Random.InitState(3);
        var lines = new HashSet<string>();
        for (int i = 0; i < 300; i++)
        {
            src.Stop();
            int n = Engine.Played.Count;
            say();
            if (Engine.Played.Count > n)
            {
                lines.Add(Engine.Played.Last());
                say();
                Assert.Equal(n + 1, Engine.Played.Count);
            }
        }
        return lines;
    }

    [Fact]
    public void MakeupPageLoadsThenSlidesEachBarInAndZoomsOnPage11()
    {
        MakeupPageUIController ui; PageView view; MakeupModelController model; SceneLoading2 loading;
        using (Engine.Deferred())
        {
            loading = Loading("Overlay").GetComponent<SceneLoading2>();
            var pm = Make("PM").AddComponent<MakeupPageManager>();
            pm.preLoadTextures = Assets("Model/Hair/towel_on_hair1.png");
            pm.uiController = ui = MakeupUI(out view);
            pm.modelController = model = MakeupModel();
        }
        Run(1f);
        Assert.False(loading);
        Assert.Same(BasePageManager.cacheSprite["Model/Hair/towel_on_hair1.png"], model.hair1.sprite);
        Assert.Contains("MakeupPage/make_leadinline", Engine.Played);
        var shows = new Action[] { ui.ShowContactLensBar, ui.ShowBrowIconsBar, ui.ShowEyeliner1Bar, ui.ShowEyeliner2Bar, ui.ShowEyeShadowBar,
            ui.ShowBlingEyeShadowBar, ui.ShowHairStyleBar, ui.ShowHeadwearBoxBar, ui.ShowEaringBar, ui.ShowNecklaceBar };
        var bars = new[] { ui.contactLensIcons, ui.browIcons, ui.eyeliner1Icons, ui.eyeliner2Icons, ui.eyeShadowIcons,
            ui.blingEyeShadowIcons, ui.hairStyleIcons, ui.headwearIcons, ui.earingsIcons, ui.necklackIcons };
        Assert.All(bars, b => Assert.False(b.gameObject.activeSelf));
        Assert.False(ui.toolIconBar.gameObject.activeSelf);
        for (int i = 0; i < 10; i++)
        {
            int n = Engine.Played.Count;
            shows[i]();
            shows[i]();
            Assert.Equal(n + 1, Engine.Played.Count);
            Run(0.6f);
            Assert.Same(ui.content, bars[i].parent);
            Assert.True(bars[i].gameObject.activeSelf);
            Assert.Equal(-66, ui.toolIconBar.anchoredPosition.x, 2);
            if (i > 0) Assert.False(bars[i - 1].gameObject.activeSelf);
        }
        foreach (int i in new[] { 2, 4, 6, 8 })
        {
            shows[i]();
            Assert.Same(ui.content, bars[i].parent);
        }
        ui.HideToolBar();
        Run(0.6f);
        Assert.False(ui.toolIconBar.gameObject.activeSelf);
        ui.ShowBrowIconsBar();
        view.GotoPage(11, false);
        Run(0.6f);
        Assert.False(ui.toolIconBar.gameObject.activeSelf);
        Assert.Equal(0.8f, model.transform.localScale.x, 3);
        Assert.Equal(-0.94f, model.transform.localPosition.y, 3);
        view.GotoPage(3, false);
        Run(0.6f);
        Assert.Equal(1f, model.transform.localScale.x, 3);
        Assert.Equal(-1.5f, model.transform.localPosition.y, 3);
    }

    [Fact]
    public void BrushChangesLoadTheToolTexturesAndANewEyelashSetsEveryEyelinerTool()
    {
        MakeupPageUIController ui;
        using (Engine.Deferred()) ui = MakeupUI(out _);
        Run(0.1f);
        var loads = new (Action<int>, MakeupTool)[] { (ui.ChangeBrow, ui.browTool), (ui.ChangeEyeliner1, ui.eyelinerTool1),
            (ui.ChangeEyeliner2, ui.eyelinerTool2), (ui.ChangeEyeShadow, ui.eyeShadowTool), (ui.ChangeBlingEyeShadow, ui.blingEyeShadowTool) };
        foreach (var (change, tool) in loads)
        {
            var old = tool.sourceTex = Tex(Red);
            change(2);
            Assert.Equal(tool != ui.browTool, !tool.enabled);
            Run(0.5f);
            Assert.False(old);
            Assert.Equal("2.png", tool.sourceTex.name);
            Assert.Equal(64, tool.sourceTex.width);
        }
        ui.eyeliners2 = new[] { Sp(), Sp() };
        ui.ChangeEyelashTool(2);
        Run(0.1f);
        for (int i = 0; i < 2; i++)
        {
            var tool = ui.eyelinerTools[i];
            Assert.Same(ui.eyeliners2[i], tool.transform.Find("default").GetComponent<Image>().sprite);
            Assert.Equal((i + 1) + ".png", tool.sourceTex.name);
            Assert.Equal(64, tool.sourceTex.width);
        }
        var kept = ui.eyelinerTool1.sourceTex;
        ui.eyeliners2 = new[] { Sp(), Sp() };
        ui.ChangeEyelashTool(2);
        Run(0.1f);
        Assert.Same(kept, ui.eyelinerTool1.sourceTex);
        Assert.NotSame(ui.eyeliners2[0], ui.eyelinerTool1.tool_default_Image.sprite);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void MakeupToolPaintsItsSourceUnderTheStrokeOnly(bool cached, bool paint)
    {
        MakeupTool tool; RenderTexturePainter canvas;
        using (Engine.Deferred())
        {
            tool = Tool<MakeupTool>("Brush", Page());
            tool.transform.position = new Vector3(0, -1, 0);
            tool.painterCanvas = canvas = Make("Canvas").AddComponent<RenderTexturePainter>();
            if (paint) canvas.paintType = RenderTexturePainter.PaintType.Paint;
            if (cached) BasePageManager.cacheTexture2D[tool.sourceTexPath = "Makeup/brow/1.png"] = Tex(Red);
            else tool.sourceTex = Tex(Red);
        }
        Run(0.1f);
        Drag(tool.gameObject, new Vector2(512, 284), new Vector2(512, 404), 5, false);
        Assert.NotNull(GameObject.Find("temp paint canvas"));
        Send<IEndDragHandler>(tool.gameObject, h => h.OnEndDrag(Pointer(Vector2.zero, Vector2.zero, Vector2.zero, true)));
        Assert.Null(GameObject.Find("temp paint canvas"));
        Assert.Equal(Red, Px(canvas, 32, 20));
        Assert.Equal(Red, Px(canvas, 32, 2));
        Assert.Equal(0f, Px(canvas, 32, 55).a);
        Assert.Equal(0f, Px(canvas, 5, 20).a);
        Assert.Equal(paint ? Color.clear : Red, canvas.sourceTex.GetPixel(0, 0));
    }

    [Fact]
    public void MakeupCleanToolErasesUnderItsTipAndCopiesTheResultBack()
    {
        MakeupCleanTool tool; RenderTexturePainter a, b;
        using (Engine.Deferred())
        {
            tool = Tool<MakeupCleanTool>("Cleaner", Page());
            tool.transform.position = new Vector3(0, -1, 0);
            a = Make("A").AddComponent<RenderTexturePainter>();
            a.sourceTex = Tex(Red);
            a.isEraser = a.isAutoInit = true;
            b = Make("B").AddComponent<RenderTexturePainter>();
            tool.painterCanvas = new[] { a, b };
        }
        Run(0.1f);
        Assert.Equal(Red, Px(a, 32, 20));
        Drag(tool.gameObject, new Vector2(512, 284), new Vector2(512, 404), 5, false);
        Assert.False(a.gameObject.activeSelf);
        Assert.False(b.gameObject.activeSelf);
        var temp = GameObject.Find("temp paint canvas").GetComponent<RenderTexturePainter>();
        Assert.Equal(0f, Px(temp, 32, 20).a);
        Assert.Equal(Red, Px(temp, 32, 55));
        Send<IEndDragHandler>(tool.gameObject, h => h.OnEndDrag(Pointer(Vector2.zero, Vector2.zero, Vector2.zero, true)));
        Assert.True(a.gameObject.activeSelf && b.gameObject.activeSelf);
        Assert.False(b.isInited);
        Assert.Null(GameObject.Find("temp paint canvas"));
        Assert.Equal(0f, Px(a, 32, 20).a);
        Assert.Equal(Red, Px(a, 32, 55));
        Assert.Equal(Red, Px(a, 5, 20));
    }

    [Fact]
    public void MakeupModelItemsLoadHideAndTheModelIsKeptAcrossScenes()
    {
        MakeupModelController m;
        using (Engine.Deferred()) m = MakeupModel();
        Run(0.1f);
        var eye = m.eye.sprite;
        m.eyelashPainter.sourceTex = Tex(Red);
        m.eyelashPainter.isEraser = true;
        m.eyelashPainter.Init();
        m.ChangeEyelash(2);
        Run(0.1f);
        Assert.Equal(0f, Px(m.eyelashPainter, 32, 32).a);
        var lash = m.eyelash.sprite;
        Assert.Same(BasePageManager.cacheSprite["Makeup/eyelash/2.png"], lash);
        m.RemoveEyelash();
        Assert.Null(m.eyelash.sprite);
        m.ChangeEyelash(2);
        Run(0.1f);
        Assert.Same(lash, m.eyelash.sprite);
        m.ChangeContactLens(2);
        Run(0.1f);
        var lens = m.eye.sprite;
        Assert.Equal("2.png", lens.texture.name);
        m.ChangeContactLens(0);
        Run(0.1f);
        Assert.Same(eye, m.eye.sprite);
        Assert.False(lens.texture);
        m.ChangeHeadWear(2);
        Run(0.1f);
        Assert.Equal("2.png", m.headWear.sprite.texture.name);
        Assert.True(m.headWear.gameObject.activeSelf && m.hairStyle.gameObject.activeSelf);
        Assert.Equal("1.png", m.hairStyle.sprite.texture.name);
        Assert.False(m.hair1.gameObject.activeSelf);
        var hair = m.hairStyle.sprite;
        m.ChangeHairStyle(1);
        Run(0.1f);
        Assert.Same(hair, m.hairStyle.sprite);
        m.ChangeEarings(2);
        m.ChangeNecklace(2);
        Run(0.1f);
        Assert.Equal("2.png", m.earing.sprite.texture.name);
        Assert.Equal("2.png", m.necklace.sprite.texture.name);
        Assert.True(m.earing.gameObject.activeSelf && m.necklace.gameObject.activeSelf);
        m.ChangeHeadWear(1);
        m.ChangeEarings(1);
        m.ChangeNecklace(1);
        Assert.False(m.headWear.gameObject.activeSelf || m.earing.gameObject.activeSelf || m.necklace.gameObject.activeSelf);
        m.transform.SetParent(Make("Root").transform);
        m.CacheModel();
        Engine.RegisterScene("DressPage", 5, () => Make("Dress"));
        Engine.LoadScene("DressPage");
        Assert.True(m);
        Assert.Null(m.transform.parent);
        Assert.Same(m.gameObject, BasePageManager.sharedData["model"]);
    }

    [Fact]
    public void ModelVoiceLinesAreRandomAndNeverTalkOver()
    {
        MakeupModelController m; DressModelController d;
        using (Engine.Deferred()) { m = MakeupModel(); DressPage(out d); }
        Run(0.1f);
        var lines = new[] { "so_different_now", "nice", "it_looks_so_good_on_me", "aha_i_like_lt", "this_is_just_wonderful", "cool", "so_pretty", "wow_look_at_me" }.Select(s => "Model/" + s);
        Assert.Equal(lines.OrderBy(s => s), Voices(d.PlayRandomSound, d.GetComponent<AudioSource>()).OrderBy(s => s));
        Assert.Equal(lines.OrderBy(s => s), Voices(m.PlayRandomSound2, m.GetComponent<AudioSource>()).OrderBy(s => s));
        Assert.Subset(Voices(m.PlayRandomSound, m.GetComponent<AudioSource>()), new HashSet<string>(new[] { "aha_i_like_lt", "lovely", "this_is_just_wonderful", "so_pretty", "wow_look_at_me" }.Select(s => "Model/" + s)));
    }

    [Fact]
    public void DressPageSlidesItsBarsAndTakesOverTheCachedMakeupModel()
    {
        var makeup = Make("MakeupModel");
        var hair = S("Hair_Style", makeup.transform);
        hair.sprite = Sp();
        Make("Necklace", makeup.transform).SetActive(false);
        Make("Extra", makeup.transform);
        BasePageManager.sharedData["model"] = makeup;
        BasePageManager.sharedData["bgindex"] = 2;
        DressPageUIController ui; DressModelController m; SceneLoading2 loading;
        using (Engine.Deferred())
        {
            loading = Loading("Overlay").GetComponent<SceneLoading2>();
            var pm = DressPage(out m);
            pm.uicontroller = ui = Make("UI", null, typeof(RectTransform)).AddComponent<DressPageUIController>();
            ui.toolIconBar = R("ToolIconBar", ui.transform);
            ui.content = R("Content", ui.toolIconBar);
            Fill(ui, n => R(n, ui.transform));
        }
        var oldHair = m.transform.Find("Hair_Style");
        var ownNecklace = m.transform.Find("Necklace");
        Run(1.6f);
        Assert.False(loading);
        Assert.False(oldHair);
        Assert.False(makeup);
        Assert.Same(hair.transform, m.transform.Find("Hair_Style"));
        Assert.Equal(new Vector3(0, 1, 0), hair.transform.localPosition);
        Assert.Same(ownNecklace, m.transform.Find("Necklace"));
        Assert.Null(m.transform.Find("Extra"));
        Assert.Empty(BasePageManager.sharedData);
        Assert.Same(BasePageManager.cacheSprite["Dress/dress/1.png"], m.dress.sprite);
        Assert.Same(BasePageManager.cacheSprite["Dress/shoes/1.png"], m.shoe.sprite);
        Assert.Contains("DressPage/dress_leadinline", Engine.Played);
        Assert.Equal(63f, ui.bottomBar.anchoredPosition.y, 2);
        var shows = new Action[] { ui.ShowHairStyleBar, ui.ShowNecklaceBar, ui.ShowHeadwearBar, ui.ShowEaringsBar, ui.ShowTopClothesBar, ui.ShowBottomClothesBar,
            ui.ShowOutfitsBar, ui.ShowStockingBar, ui.ShowShoesBar, ui.ShowAccessoriesBar, ui.ShowDressBar };
        var bars = new[] { ui.hairIcons, ui.necklaceIcons, ui.headwearIcons, ui.earingsIcons, ui.topClothesIcons, ui.bottomClothesIcons,
            ui.outfitsIcons, ui.stockingIcons, ui.shoesIcons, ui.accessoriesIcons, ui.dressIcons };
        for (int i = 0; i < 11; i++)
        {
            shows[i]();
            Run(0.6f);
            Assert.Same(ui.content, bars[i].parent);
            Assert.True(bars[i].gameObject.activeSelf);
            Assert.Equal(-66f, ui.toolIconBar.anchoredPosition.x, 2);
            if (i > 0) Assert.False(bars[i - 1].gameObject.activeSelf);
        }
        ui.ShowDressBar();
        Run(0.6f);
        Assert.False(ui.toolIconBar.gameObject.activeSelf);
        ui.ShowDressBar();
        Run(0.6f);
        Assert.True(ui.toolIconBar.gameObject.activeSelf);
    }

    [Fact]
    public void DressingLoadsEachPartWithAChangeParticleAndTheMagicSound()
    {
        DressModelController m;
        using (Engine.Deferred()) DressPage(out m);
        Run(0.1f);
        Assert.Same(BasePageManager.cacheSprite["Makeup/hair_style/1.png"], m.transform.Find("Hair_Style").GetComponent<SpriteRenderer>().sprite);
        var cases = new (Action<int>, string, int)[] { (m.ChangeShoes, "shoe", 1), (m.ChangeDress, "dress", 3), (m.ChangeTopCloth, "clothTop", 1),
            (m.ChangeBottomCloth, "clothBottom", 3), (m.ChangeNecklace, "Necklace", 1), (m.ChangeEarings, "Earings", 1), (m.ChangeHairStyle, "Hair_Style", 1),
            (m.ChangeHeadwear, "Head_Wear", 1), (m.ChangeOutfits, "outfits", 1), (m.ChangeStocking, "stocking", 1), (m.ChangeAccessories, "handThing", 1) };
        foreach (var (change, part, fx) in cases)
        {
            var sr = m.transform.Find(part).GetComponent<SpriteRenderer>();
            int n = Engine.Played.Count;
            change(2);
            Run(0.05f);
            Assert.Equal("2.png", sr.sprite.texture.name);
            Assert.True(sr.gameObject.activeSelf);
            var p = GameObject.Find("changeParticlePrefab" + fx + "(Clone)");
            Assert.Equal(sr.transform.position, p.transform.position);
            UnityEngine.Object.DestroyImmediate(p);
            Assert.EndsWith("/magic", Engine.Played[n]);
        }
        Assert.False(m.dress.gameObject.activeSelf);
        m.ChangeDress(1);
        Run(0.05f);
        Assert.True(m.dress.gameObject.activeSelf);
        Assert.False(m.clothTop.gameObject.activeSelf || m.clothBottom.gameObject.activeSelf);
        foreach (var (change, part, _) in cases.Skip(7))
        {
            change(1);
            Assert.False(m.transform.Find(part).gameObject.activeSelf);
        }
    }

    [Fact]
    public void NextScenePicksABackdropAndTakesTheDressedModelToThePhotoStage()
    {
        Engine.RegisterScene("ShowPage", 7, () => Make("Stage"));
        DressPageManager pm; DressModelController m;
        using (Engine.Deferred())
        {
            pm = DressPage(out m);
            Make("Canvas", null, typeof(RectTransform));
            var pop = Make("Pop", null, typeof(RectTransform)).AddComponent<ShowPageBgSelectPopUp>();
            pop.mask = Make("Mask", pop.transform, typeof(RectTransform)).AddComponent<Image>();
            pop.container = R("Container", pop.transform);
            pop.bottles = new Transform[] { R("B0", pop.container), R("B1", pop.container) };
            pop.particle = Make("Fx", pop.transform).AddComponent<ParticleSystem>();
            pm.bgSelectPopPrefab = Engine.MakePrefab(pop.gameObject).transform;
        }
        Run(0.1f);
        pm.NextScene();
        var picker = GameObject.Find("/Canvas").GetComponentInChildren<ShowPageBgSelectPopUp>();
        Run(1f);
        picker.OnClickBottle(1);
        Run(0.6f);
        Assert.Equal(1, BasePageManager.sharedData["bgindex"]);
        Assert.Same(m.gameObject, BasePageManager.sharedData["model"]);
        Assert.Null(m.transform.parent);
        var loading = GameObject.Find("[SceneLoading2]");
        Assert.Equal(0.75f, loading.GetComponent<SceneLoading2>().delay);
        Assert.Equal("ShowPage", loading.GetComponent<SceneLoadingAdsController>().nextScene);
        Run(4f);
        Assert.Equal("ShowPage", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Stage"));
        Assert.True(m);
    }
}
