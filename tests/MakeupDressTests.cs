/*
 * Tests the makeup and dress pages: icon bars, locked icons, brush textures, painting and erasing,
 * model items, voice lines, dressing and the hand-over to the photo stage. Builders fill the
 * controllers' public fields by reflection with fresh objects, so only the fields a test cares
 * about are set by hand. Loaded textures are checked through Png, which combines a texture's name
 * and width. Painted results are read back pixel by pixel from render textures.
 */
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
    /// <summary>
    /// 4096 is the 64 x 64 pixel count.
    /// </summary>
    static Texture2D Tex(Color c) { var t = new Texture2D(64, 64); t.SetPixels(Enumerable.Repeat(c, 4096).ToArray()); return t; }
    static Sprite Sp() { return Sprite.Create(Tex(Color.white), new Rect(0, 0, 64, 64), Vector2.one * 0.5f); }
    /// <summary>
    /// For example, a 64-wide texture named 2.png gives "2.png64".
    /// </summary>
    static string Png(Sprite s) { return s.texture.name + s.texture.width; }
    static bool On(Component c) { return c.gameObject.activeSelf; }
    /// <summary>
    /// Gives every public field of static type C whose type is exactly T and whose value is still
    /// null the value make(fieldName). Fields set earlier are left as they are, so the order of
    /// Fill calls decides which objects a field gets.
    /// </summary>
    static void Fill<C, T>(C c, Func<string, T> make) { foreach (var f in typeof(C).GetFields().Where(f => f.FieldType == typeof(T) && f.GetValue(c) == null)) f.SetValue(c, make(f.Name)); }
    static BasePageManager.Asset[] Assets(params string[] paths) { return paths.Select(p => new BasePageManager.Asset { path = p, type = BasePageManager.AssetType.Sprite }).ToArray(); }

    static Color Px(RenderTexturePainter p, int x, int y)
    {
        // Copies the render texture into a readable texture through RenderTexture.active, then
        // clears the active target again.
        var t = new Texture2D(p.renderTexture.width, p.renderTexture.height);
        RenderTexture.active = p.renderTexture;
        t.ReadPixels(new Rect(0, 0, t.width, t.height), 0, 0);
        RenderTexture.active = null;
        return t.GetPixel(x, y);
    }

    static T Tool<T>(Transform page = null) where T : BaseTool
    {
        // Without a page, builds a PageView with a Pages container and one page to hold the tool.
        if (page == null)
        {
            var view = Make("View", null, typeof(RectTransform)).AddComponent<PageView>();
            page = R("Page", view.content = R("Pages", view.transform));
        }
        var t = Make(typeof(T).Name, page, typeof(RectTransform), typeof(UGUIDrag)).AddComponent<T>();
        t.tool_default_Image = Make("default", t.transform, typeof(RectTransform)).AddComponent<Image>();
        // Each tool starts at world position (0, -1, 0) with a drag handler and a default image.
        t.transform.position = new Vector3(0, -1, 0);
        return t;
    }

    /// <summary>
    /// A vertical drag of 120 screen pixels in five steps.
    /// </summary>
    static void Stroke(GameObject tool, bool release) { Drag(tool, new Vector2(512, 284), new Vector2(512, 404), 5, release); }

    static MakeupPageUIController MakeupUI(out PageView view)
    {
        var ui = Make("UI", null, typeof(RectTransform)).AddComponent<MakeupPageUIController>();
        // Content and the tool bar are set before Fill, so the plain RectTransforms from Fill
        // don't replace them. Content is the bar's first child, which Bars relies on.
        ui.content = R("Content", ui.toolIconBar = R("Bar", ui.transform));
        Fill(ui, n => R(n, ui.transform));
        view = Make("View", ui.transform, typeof(RectTransform)).AddComponent<PageView>();
        ((RectTransform)view.transform).sizeDelta = Vector2.one * 100;
        view.content = R("Pages", view.transform);
        for (int i = 0; i < 12; i++) R("Page", view.content);
        ui.toolPageViewController = view.gameObject.AddComponent<PageViewController>();
        // This runs after the first Fill has created pageContent, so every MakeupTool is built
        // inside it.
        Fill(ui, n => Tool<MakeupTool>(ui.pageContent));
        // Only after the tools exist can the eyeliner pair be gathered.
        ui.eyelinerTools = new[] { ui.eyelinerTool1, ui.eyelinerTool2 };
        return ui;
    }

    static MakeupModelController MakeupModel()
    {
        var m = Make("Model", null, typeof(AudioSource)).AddComponent<MakeupModelController>();
        Fill(m, n => S(n, m.transform));
        m.eye.sprite = Sp();
        // The eyelash painter starts from a solid red source as an eraser.
        var p = m.eyelashPainter = Make("Lash", m.transform).AddComponent<RenderTexturePainter>();
        p.sourceTex = Tex(Red);
        p.isEraser = p.isAutoInit = true;
        return m;
    }

    static DressPageManager DressPage(out DressModelController m)
    {
        var pm = Make("PM").AddComponent<DressPageManager>();
        pm.preLoadTextures = Assets("Makeup/hair_style/1.png", "Dress/dress/1.png", "Dress/shoes/1.png");
        var t = Make("Dress", Make("Root").transform, typeof(AudioSource)).transform;
        pm.modelController = m = t.gameObject.AddComponent<DressModelController>();
        // Named children that later lookups find by name. They come before the field fill, so the
        // first child is Hair_Style.
        foreach (var n in new[] { "Hair_Style", "Head_Wear", "Earings", "Necklace" }) S(n, t);
        Fill(m, n => S(n, t));
        // Transform fields get prefabs instead; this fill matches only fields of exactly type
        // Transform.
        Fill(m, n => Engine.MakePrefab(Make(n)).transform);
        // Children sit at (i, 1, 0), so Hair_Style, as child 0, is at (0, 1, 0).
        for (int i = 0; i < t.childCount; i++) t.GetChild(i).localPosition = new Vector3(i, 1, 0);
        return pm;
    }

    static void Bars(object ui, RectTransform toolBar)
    {
        // Show...Bar methods and ...Icons fields are each sorted by name and paired by position,
        // so the two lists must have the same length.
        var shows = ui.GetType().GetMethods().Where(x => x.Name.StartsWith("Show") && x.Name.EndsWith("Bar")).OrderBy(x => x.Name).ToArray();
        var bars = ui.GetType().GetFields().Where(f => f.Name.EndsWith("Icons")).OrderBy(f => f.Name).Select(f => (RectTransform)f.GetValue(ui)).ToArray();
        Assert.Equal(shows.Length, bars.Length);
        for (int i = 0; i < bars.Length; i++)
        {
            Assert.False(On(bars[i]));
            shows[i].Invoke(ui, null);
            Run(0.6f);
            // Each bar must end up under the toolbar's first child, shown, with the previous bar
            // hidden. The toolbar slides to x -66 within 0.6 s.
            Assert.True(bars[i].parent == toolBar.GetChild(0) && On(bars[i]) && (i == 0 || !On(bars[i - 1])));
            Assert.Equal(-66, toolBar.anchoredPosition.x, 2);
        }
    }

    static HashSet<string> Voices(Action say, Component c)
    {
        // A fixed seed keeps the 300 random picks the same on every run.
        UnityEngine.Random.InitState(3);
        var lines = new HashSet<string>();
        for (int i = 0; i < 300; i++)
        {
            c.GetComponent<AudioSource>().Stop();
            int n = Engine.Played.Count;
            // Two calls in a row must add at most one clip. The set returned holds every distinct
            // line heard.
            say();
            say();
            Assert.InRange(Engine.Played.Count - n, 0, 1);
            if (Engine.Played.Count > n) lines.Add(Engine.Played.Last());
        }
        return lines;
    }

    [Fact]
    public void MakeupPageAndBars()
    {
        MakeupPageUIController ui; PageView view; MakeupModelController m; SceneLoading2 loading;
        using (Engine.Deferred())
        {
            loading = Loading("Overlay").GetComponent<SceneLoading2>();
            var pm = Make("PM").AddComponent<MakeupPageManager>();
            pm.preLoadTextures = Assets("Model/Hair/towel_on_hair1.png");
            pm.uiController = ui = MakeupUI(out view);
            pm.modelController = m = MakeupModel();
        }
        Run(1f);
        // Within 1 s the loading overlay is gone and the hair uses the preloaded sprite from the
        // cache.
        Assert.False(loading);
        Assert.Same(BasePageManager.cacheSprite["Model/Hair/towel_on_hair1.png"], m.hair1.sprite);
        Assert.Contains("MakeupPage/make_leadinline", Engine.Played);
        Assert.False(On(ui.toolIconBar));
        Bars(ui, ui.toolIconBar);
        int played = Engine.Played.Count;
        // Showing the necklace bar at this point plays no sound.
        ui.ShowNecklaceBar();
        Assert.Equal(played, Engine.Played.Count);
        ui.ShowEaringBar();
        Assert.Same(ui.content, ui.earingsIcons.parent);
        // Page 11 hides the icon bar and sets the model to scale 0.8 at y -0.94. Page 3 gives
        // scale 1 at y -1.5.
        view.GotoPage(11, false);
        Run(0.6f);
        Assert.False(On(ui.toolIconBar));
        Assert.Equal(new Vector2(0.8f, -0.94f), new Vector2(m.transform.localScale.x, m.transform.localPosition.y));
        view.GotoPage(3, false);
        Run(0.6f);
        Assert.Equal(new Vector2(1, -1.5f), new Vector2(m.transform.localScale.x, m.transform.localPosition.y));
    }

    [Fact]
    public void SideIconUnlocksAfterTheRewardVideo()
    {
        MakeupPageUIController ui; PageView view; MakeupModelController m;
        using (Engine.Deferred()) { ui = MakeupUI(out view); m = MakeupModel(); }
        Make("X").AddComponent<SDKManager>();
        // With this key set, the DressUp icon is shown unlocked and only the BeautyItems icon gets
        // a lock.
        PlayerPrefs.SetInt(UnlockManager.allDressUpKey, 1);
        Func<string, ToolIconButton> icon = id =>
        {
            var b = Make(id, ui.earingsIcons, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
            b.onClick.AddListener(() => m.ChangeEarings(2));
            var i = b.gameObject.AddComponent<ToolIconButton>();
            i.id = id; i.adUnlockSprite = Sp(); i.unlockType = id == "paid" ? UnlockManager.Type.DressUp : UnlockManager.Type.BeautyItems;
            return i;
        };
        ToolIconButton locked = icon("ad"), paid = icon("paid");
        Run(0.1f);
        ui.ShowEaringBar();
        Run(0.6f);
        Assert.True(locked.transform.Find("lockImg") && !paid.transform.Find("lockImg"));
        // A locked click asks for one reward video and leaves the earring unchanged.
        Click(locked.gameObject);
        Run(0.1f);
        Assert.Equal("showRewardVideo", Engine.AndroidCalls.Single().Key);
        Assert.Null(m.earing.sprite);
        // Completing the ad removes the lock and sets the manager's number to 0. A second click
        // then changes the earring without another native call.
        GameObject.Find("SDKManager").SendMessage("onAdComplete");
        Run(0.1f);
        Assert.True(!locked.transform.Find("lockImg") && SDKManager.GetInstance().number == 0);
        Click(locked.gameObject);
        Run(0.1f);
        Assert.NotNull(m.earing.sprite);
        Assert.Single(Engine.AndroidCalls);
        // A new icon with the same id starts unlocked.
        var again = icon("ad");
        Run(0.1f);
        Assert.Null(again.transform.Find("lockImg"));
    }

    [Fact]
    public void BrushTextures()
    {
        MakeupPageUIController ui;
        using (Engine.Deferred()) ui = MakeupUI(out _);
        Run(0.1f);
        var loads = new (Action<int>, MakeupTool)[] { (ui.ChangeBrow, ui.browTool), (ui.ChangeEyeliner1, ui.eyelinerTool1),
            (ui.ChangeEyeliner2, ui.eyelinerTool2), (ui.ChangeEyeShadow, ui.eyeShadowTool), (ui.ChangeBlingEyeShadow, ui.blingEyeShadowTool) };
        // Every brush but the brow is turned off while its texture loads. Within 0.5 s the old
        // texture is destroyed and replaced by a 64-wide 2.png.
        foreach (var (change, tool) in loads)
        {
            var old = tool.sourceTex = Tex(Red);
            change(2);
            Assert.Equal(tool != ui.browTool, !tool.enabled);
            Run(0.5f);
            Assert.Equal("False 2.png64", (bool)old + " " + tool.sourceTex.name + tool.sourceTex.width);
        }
        var sps = ui.eyeliners2 = new[] { Sp(), Sp() };
        // Index 2 gives the eyeliner tools the sprites from eyeliners2 and the textures 1.png and
        // 2.png.
        ui.ChangeEyelashTool(2);
        Run(0.1f);
        for (int i = 0; i < 2; i++)
        {
            var tool = ui.eyelinerTools[i];
            Assert.Equal(sps[i], tool.tool_default_Image.sprite);
            Assert.Equal((i + 1) + ".png64", tool.sourceTex.name + tool.sourceTex.width);
        }
        var kept = ui.eyelinerTool1.sourceTex;
        // Asking for the same index again changes neither the texture nor the sprite, even with
        // new sprites on offer.
        ui.eyeliners2 = new[] { Sp(), Sp() };
        ui.ChangeEyelashTool(2);
        Run(0.1f);
        Assert.True(kept == ui.eyelinerTool1.sourceTex && sps[0] == ui.eyelinerTool1.tool_default_Image.sprite);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void MakeupToolPaints(bool cached, bool paint)
    {
        MakeupTool tool; RenderTexturePainter canvas;
        using (Engine.Deferred())
        {
            tool = Tool<MakeupTool>();
            tool.painterCanvas = canvas = Make("Canvas").AddComponent<RenderTexturePainter>();
            if (paint) canvas.paintType = RenderTexturePainter.PaintType.Paint;
            // The red texture comes either from the cache under sourceTexPath or directly from
            // sourceTex.
            if (cached) BasePageManager.cacheTexture2D[tool.sourceTexPath = "brow"] = Tex(Red);
            else tool.sourceTex = Tex(Red);
        }
        Run(0.1f);
        Stroke(tool.gameObject, true);
        Assert.Null(GameObject.Find("temp paint canvas"));
        // The stroke leaves red at (32, 20) and (32, 2) and leaves (32, 55) and (5, 20) clear. The
        // temporary canvas has been removed by then.
        Assert.Equal(new[] { Red, Red, Color.clear, Color.clear }, new[] { Px(canvas, 32, 20), Px(canvas, 32, 2), Px(canvas, 32, 55), Px(canvas, 5, 20) });
        // In Paint mode the canvas's own source is clear; otherwise it is red.
        Assert.Equal(paint ? Color.clear : Red, canvas.sourceTex.GetPixel(0, 0));
    }

    [Fact]
    public void MakeupCleanToolErases()
    {
        MakeupCleanTool tool; RenderTexturePainter a, b;
        using (Engine.Deferred())
        {
            tool = Tool<MakeupCleanTool>();
            a = Make("A").AddComponent<RenderTexturePainter>();
            a.sourceTex = Tex(Red);
            a.isEraser = a.isAutoInit = true;
            b = Make("B").AddComponent<RenderTexturePainter>();
            tool.painterCanvas = new[] { a, b };
        }
        Run(0.1f);
        Assert.Equal(Red, Px(a, 32, 20));
        // While the stroke is held, both painters are hidden. A temp canvas shows the erased spot
        // at alpha 0, while (32, 55) stays red.
        Stroke(tool.gameObject, false);
        Assert.False(On(a) || On(b));
        var temp = GameObject.Find("temp paint canvas").GetComponent<RenderTexturePainter>();
        Assert.Equal(new[] { new Color(1, 0, 0, 0), Red }, new[] { Px(temp, 32, 20), Px(temp, 32, 55) });
        // Ending the drag brings both painters back and removes the temp canvas. Painter b is left
        // uninitialised, and a keeps the erased spot.
        Send<IEndDragHandler>(tool.gameObject, h => h.OnEndDrag(Pointer(Vector2.zero, Vector2.zero, Vector2.zero, true)));
        Assert.True(On(a) && On(b) && !b.isInited && GameObject.Find("temp paint canvas") == null);
        Assert.Equal(new[] { 0f, 1, 1 }, new[] { Px(a, 32, 20).a, Px(a, 32, 55).r, Px(a, 5, 20).r });
    }

    [Fact]
    public void MakeupModelItems()
    {
        MakeupModelController m;
        using (Engine.Deferred()) m = MakeupModel();
        Run(0.1f);
        var eye = m.eye.sprite;
        // Index 2 clears the eyelash painter at its centre.
        m.ChangeEyelash(2);
        Run(0.1f);
        Assert.Equal(0f, Px(m.eyelashPainter, 32, 32).a);
        var lash = m.eyelash.sprite;
        m.RemoveEyelash();
        Assert.Null(m.eyelash.sprite);
        // Choosing lash 2 again reuses the same sprite. The contact lens loads 2.png, and index 0
        // restores the original eye sprite.
        m.ChangeEyelash(2);
        m.ChangeContactLens(2);
        Run(0.1f);
        var lens = m.eye.sprite;
        Assert.True(lash == m.eyelash.sprite && Png(lash) + Png(lens) == "2.png642.png64");
        m.ChangeContactLens(0);
        Assert.Same(eye, m.eye.sprite);
        m.ChangeHeadWear(2);
        Run(0.1f);
        // By now the lens sprite's texture is destroyed. Headwear 2 shows the headwear along with
        // hair style 1.png and hides hair1.
        Assert.True(!lens.texture && On(m.headWear) && On(m.hairStyle) && !On(m.hair1));
        Assert.Equal("2.png64 1.png64", Png(m.headWear.sprite) + " " + Png(m.hairStyle.sprite));
        var hair = m.hairStyle.sprite;
        // Hair style 1 keeps the same sprite, while earring 2 and necklace 2 load 2.png and are
        // shown.
        m.ChangeHairStyle(1);
        m.ChangeEarings(2);
        m.ChangeNecklace(2);
        Run(0.1f);
        Assert.True(hair == m.hairStyle.sprite && On(m.earing) && On(m.necklace));
        Assert.Equal("2.png64 2.png64", Png(m.earing.sprite) + " " + Png(m.necklace.sprite));
        // Index 1 hides headwear, earrings and necklace.
        foreach (var hide in new Action<int>[] { m.ChangeHeadWear, m.ChangeEarings, m.ChangeNecklace }) hide(1);
        Assert.False(On(m.headWear) || On(m.earing) || On(m.necklace));
        m.transform.SetParent(Make("Root").transform);
        // After caching, the model survives the load of DressPage, is unparented and is stored as
        // shared "model".
        m.CacheModel();
        Engine.RegisterScene("DressPage", 5, () => { });
        Engine.LoadScene("DressPage");
        Assert.True(m && m.transform.parent == null && (GameObject)BasePageManager.sharedData["model"] == m.gameObject);
    }

    [Fact]
    public void RandomVoiceLines()
    {
        MakeupModelController m; DressModelController d;
        using (Engine.Deferred()) { m = MakeupModel(); DressPage(out d); }
        Run(0.1f);
        var lines = "so_different_now nice it_looks_so_good_on_me cool aha_i_like_lt this_is_just_wonderful so_pretty wow_look_at_me".Split(' ').Select(s => "Model/" + s);
        // The dress model draws from all eight lines. The makeup model draws only from the last
        // four plus lovely.
        Assert.True(Voices(d.PlayRandomSound, d).SetEquals(lines));
        Assert.Subset(Voices(m.PlayRandomSound, m), lines.Skip(4).Append("Model/lovely").ToHashSet());
    }

    [Fact]
    public void DressPageAndBars()
    {
        var makeup = Make("MakeupModel");
        // This stands in as the makeup page's model, and the dress page takes parts from it.
        SpriteRenderer hair = S("Hair_Style", makeup.transform), dress = S("dress", makeup.transform);
        Make("Necklace", makeup.transform).SetActive(false);
        Make("Extra", makeup.transform);
        BasePageManager.sharedData["model"] = makeup;
        DressPageUIController ui; DressModelController m; SceneLoading2 loading;
        using (Engine.Deferred())
        {
            loading = Loading("Overlay").GetComponent<SceneLoading2>();
            var pm = DressPage(out m);
            pm.uicontroller = ui = Make("UI", null, typeof(RectTransform)).AddComponent<DressPageUIController>();
            ui.content = R("Content", ui.toolIconBar = R("Bar", ui.transform));
            Fill(ui, n => R(n, ui.transform));
        }
        Transform oldHair = m.transform.Find("Hair_Style"), necklace = m.transform.Find("Necklace");
        Run(1.6f);
        // Within 1.6 s the overlay, the dress model's old hair, the makeup root and its Extra
        // child are all gone.
        Assert.False(loading || oldHair || makeup || m.transform.Find("Extra"));
        // The makeup model's hair and dress are used, but its inactive necklace is not, so the
        // dress model keeps its own. The shared data ends up empty.
        Assert.True(m.transform.Find("Hair_Style") == hair.transform && m.dress == dress && m.transform.Find("Necklace") == necklace && BasePageManager.sharedData.Count == 0);
        // The new hair takes the old hair's spot at (0, 1, 0).
        Assert.Equal(new Vector3(0, 1, 0), hair.transform.localPosition);
        Assert.Equal(new[] { "Dress/dress/1.png", "Dress/shoes/1.png" }.Select(k => BasePageManager.cacheSprite[k]), new[] { m.dress.sprite, m.shoe.sprite });
        Assert.Contains("DressPage/dress_leadinline", Engine.Played);
        // The dress and shoes come from the preloaded cache, and the bottom bar sits at y 63.
        Assert.Equal(63f, ui.bottomBar.anchoredPosition.y, 2);
        Bars(ui, ui.toolIconBar);
        ui.ShowTopClothesBar();
        Run(0.6f);
        Assert.False(On(ui.toolIconBar));
    }

    [Fact]
    public void Dressing()
    {
        DressModelController m;
        using (Engine.Deferred()) DressPage(out m);
        Run(0.1f);
        Assert.Same(BasePageManager.cacheSprite["Makeup/hair_style/1.png"], m.transform.Find("Hair_Style").GetComponent<SpriteRenderer>().sprite);
        var cases = new (Action<int>, string, int)[] { (m.ChangeShoes, "shoe", 1), (m.ChangeDress, "dress", 3), (m.ChangeTopCloth, "clothTop", 1),
            (m.ChangeBottomCloth, "clothBottom", 3), (m.ChangeNecklace, "Necklace", 1), (m.ChangeEarings, "Earings", 1), (m.ChangeHairStyle, "Hair_Style", 1),
            (m.ChangeHeadwear, "Head_Wear", 1), (m.ChangeOutfits, "outfits", 1), (m.ChangeStocking, "stocking", 1), (m.ChangeAccessories, "handThing", 1) };
        // Index 2 loads 2.png, shows the part and plays a magic clip first. It also spawns
        // changeParticlePrefab1 or changeParticlePrefab3 at the part's position.
        foreach (var (change, part, fx) in cases)
        {
            var sr = m.transform.Find(part).GetComponent<SpriteRenderer>();
            int n = Engine.Played.Count;
            change(2);
            Run(0.05f);
            Assert.True(Png(sr.sprite) == "2.png64" && On(sr));
            var p = GameObject.Find("changeParticlePrefab" + fx + "(Clone)");
            Assert.Equal(sr.transform.position, p.transform.position);
            UnityEngine.Object.DestroyImmediate(p);
            Assert.EndsWith("/magic", Engine.Played[n]);
        }
        // The top or bottom clothes set later in the loop have hidden the dress. Dress 1 shows it
        // again and hides both.
        Assert.False(On(m.dress));
        m.ChangeDress(1);
        Run(0.05f);
        Assert.True(On(m.dress) && !On(m.clothTop) && !On(m.clothBottom));
        // Index 1 hides each of the last four parts: headwear, outfits, stocking and hand item.
        foreach (var (change, part, _) in cases.Skip(7))
        {
            change(1);
            Assert.False(m.transform.Find(part).gameObject.activeSelf);
        }
    }

    [Fact]
    public void NextSceneToPhotoStage()
    {
        Engine.RegisterScene("ShowPage", 7, () => Make("Stage"));
        DressPageManager pm; DressModelController m;
        using (Engine.Deferred())
        {
            pm = DressPage(out m);
            Make("Canvas", null, typeof(RectTransform));
            var pop = Make("Pop", null, typeof(RectTransform)).AddComponent<ShowPageBgSelectPopUp>();
            pop.mask = Make("Mask", pop.transform, typeof(RectTransform)).AddComponent<Image>();
            pop.bottles = new Transform[] { R("B0", pop.container = R("Box", pop.transform)), R("B1", pop.container) };
            pop.particle = Make("Fx", pop.transform).AddComponent<ParticleSystem>();
            pm.bgSelectPopPrefab = Engine.MakePrefab(pop.gameObject).transform;
        }
        Run(0.1f);
        // The picker appears under Canvas, and bottle 1 is picked after 1 s.
        pm.NextScene();
        var picker = GameObject.Find("/Canvas").GetComponentInChildren<ShowPageBgSelectPopUp>();
        Run(1f);
        picker.OnClickBottle(1);
        Run(0.6f);
        // Within 0.6 s the model is unparented and shared, bgindex is 1, and an overlay to
        // ShowPage has a 0.75 s delay.
        Assert.True((GameObject)BasePageManager.sharedData["model"] == m.gameObject && m.transform.parent == null && (int)BasePageManager.sharedData["bgindex"] == 1);
        var loading = GameObject.Find("[SceneLoading2]");
        Assert.Equal("0.75 ShowPage", loading.GetComponent<SceneLoading2>().delay + " " + loading.GetComponent<SceneLoadingAdsController>().nextScene);
        // After 4 s ShowPage is active and the model still exists.
        Run(4f);
        Assert.Equal("ShowPage", SceneManager.GetActiveScene().name);
        Assert.True(GameObject.Find("Stage") && m);
    }
}
