using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SpaPageTests : GameTest
{
    static readonly string[] Art = { "Model/Hair/towel_on_hair1.png", "Spa/facial_dullness.png", "Spa/water_drop.png" };
    static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);
    SpaModelController model;
    PageView view;
    SceneLoading2 overlay;
    Transform p0, p1, hands;

    // The spa page (overlay, manager, model, tool page view of two pages); tools() adds the test's tools.
    void Page(Action tools)
    {
        using (Engine.Deferred())
        {
            overlay = Loading("SceneLoading2").GetComponent<SceneLoading2>();
            model = Make("Model", null, typeof(AudioSource)).AddComponent<SpaModelController>();
            model.hair1 = Spot("Hair", model.transform, 0, false);
            model.faceDirty = Spot("Dirt", model.transform, 0, false);
            model.waterDrop = Spot("Drop", model.transform, 0, false);
            model.closeEye = Make("Eyes", model.transform);
            var m = Make("Manager").AddComponent<SpaPageManager>();
            m.modelController = model;
            m.preLoadTextures = Art.Select(p => new BasePageManager.Asset { path = p }).ToArray();
            var ui = Make("UI").AddComponent<SpaPageUIController>();
            view = Make("Tools", ui.transform, typeof(RectTransform)).AddComponent<PageView>();
            view.content = (RectTransform)Make("Content", view.transform, typeof(RectTransform)).transform;
            p0 = Make("Page0", view.content, typeof(RectTransform)).transform;
            p1 = Make("Page1", view.content, typeof(RectTransform)).transform;
            ui.toolPageViewController = view.gameObject.AddComponent<PageViewController>();
            ui.toolsPageView = (RectTransform)view.transform;
            ui.pageContent = view.content;
            ui.pageViewTouchBlockLayer = (RectTransform)Make("Block", ui.transform, typeof(RectTransform)).transform;
            hands = Make("Hands", null, typeof(RectTransform)).transform;
            if (tools != null) tools();
        }
        Run(1.6f);
    }

    T Tool<T>(bool drag = true, Transform page = null) where T : BaseTool
    {
        var go = Make(typeof(T).Name, page ?? p0, typeof(RectTransform));
        if (drag) go.AddComponent<UGUIDrag>();
        var t = go.AddComponent<T>();
        t.tool_default_Image = Make("Image", go.transform).AddComponent<Image>();
        return t;
    }

    T Scribbler<T>(string src, RenderTexturePainter p, Image hand) where T : ScribbleTool
    {
        var t = Tool<T>(hand == null);
        t.scribbleMode = hand == null ? ScribbleTool.ScribbleMode.DragPen : ScribbleTool.ScribbleMode.MouseMove;
        t.sourceTexPath = src;
        t.painterCanvas = p;
        t.hand = hand;
        return t;
    }

    Image Hand() { return Make("Hand", hands).AddComponent<Image>(); }

    static SpriteRenderer Spot(string name, Transform parent, float x, bool collider = true)
    {
        var s = Make(name, parent).AddComponent<SpriteRenderer>();
        s.transform.localPosition = new Vector3(x, 0);
        if (collider) s.gameObject.AddComponent<BoxCollider2D>().size = Vector2.one * 0.5f;
        return s;
    }

    static Sprite Spr() { return Sprite.Create(null, new Rect(), Vector2.zero); }

    static Texture2D Src(string key, Color c)
    {
        var t = new Texture2D(200, 200);
        t.SetPixels(Enumerable.Repeat(c, 40000).ToArray());
        return BasePageManager.cacheTexture2D[key] = t;
    }

    static RenderTexturePainter Paint() { return Make("Canvas").AddComponent<RenderTexturePainter>(); }

    // The canvas pixel under world point (x, y) of a 200 x 200 canvas at the origin.
    static Color Px(RenderTexturePainter p, float x, float y)
    {
        RenderTexture.active = p.renderTexture;
        var t = new Texture2D(200, 200);
        t.ReadPixels(new Rect(0, 0, 200, 200), 0, 0);
        return t.GetPixel((int)(100 + x * 100), (int)(100 + y * 100));
    }

    static Vector2 S(float x, float y) { return new Vector2(512 + x * 100, 384 + y * 100); }

    static void Mouse(float x, float y, bool down = true) { Engine.SetMouse(S(x, y), down); Engine.Step(); }

    static void Frames(int n) { while (n-- > 0) Engine.Step(); }

    // Drags a tool upward from where it is, then its tip through world points (x, y pairs), a frame apart.
    static void Move(BaseTool tool, bool release, params float[] xy)
    {
        Vector2 at = Camera.main.WorldToScreenPoint(tool.transform.position), up = new Vector2(0, 1);
        Send<IBeginDragHandler>(tool.gameObject, h => h.OnBeginDrag(Pointer(at - up, at, up, true)));
        for (int i = 0; i < xy.Length; i += 2)
        {
            var e = Pointer(at - up, S(xy[i], xy[i + 1]), up, true);
            Send<IDragHandler>(tool.gameObject, h => h.OnDrag(e));
            Engine.Step();
        }
        if (release) Send<IEndDragHandler>(tool.gameObject, h => h.OnEndDrag(Pointer(at - up, at, up, true)));
    }

    [Fact]
    public void PreloadDressesTheModelAndAPageChangeOpensEyesResetsToolsLeftAndFadesTheDirt()
    {
        var ps = new RenderTexturePainter[3];
        Page(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                var t = Tool<ScribbleTool>(false, i < 2 ? p0 : p1);
                t.scribbleMode = ScribbleTool.ScribbleMode.DragPen;
                t.keepStatus = i == 1;
                ps[i] = t.painterCanvas = Paint();
                ps[i].isAutoInit = true;
                ps[i].sourceTex = new Texture2D(2, 2);
            }
        });
        Assert.False(overlay);
        Assert.Equal(Art.Select(p => BasePageManager.cacheSprite[p]), new[] { model.hair1.sprite, model.faceDirty.sprite, model.waterDrop.sprite });
        Assert.Contains("SpaPage/spa_leadinline", Engine.Played);
        model.CloseEye();
        view.GotoPage(1, true);
        Assert.False(model.closeEye.activeSelf);
        Frames(25);
        Assert.Equal(0.5f, ps[0].GetCanvasAlpha(), 3);
        Assert.True(model.faceDirty);
        Frames(25);
        Assert.Equal(new[] { false, true, true }, ps.Select(p => p.isInited));
        Assert.False(model.faceDirty);
    }

    [Fact]
    public void CleaningShowsTheDropAndFadesTheDirtOverTenSecondsAndStoppingHaltsIt()
    {
        Page(null);
        model.StartCleanFaceDirty();
        Run(5);
        float a = model.faceDirty.color.a;
        Assert.Equal(1f, model.waterDrop.color.a);
        Assert.InRange(a, 0.1f, 0.9f);
        model.StopCleanFaceDirty();
        Run(1.1f);
        Assert.Contains("Model/spa_more_water", Engine.Played);
        Assert.False(model.waterDrop.gameObject.activeSelf);
        Assert.Equal(a, model.faceDirty.color.a);
        model.StartCleanFaceDirty();
        Run(9.9f);
        Assert.True(model.faceDirty);
        Run(0.2f);
        Assert.False(model.faceDirty);
    }

    [Fact]
    public void FoamGoesOnceOnCheckPointsNearTheHandAndTheShowerWashesItNearItsTip()
    {
        FoamTool foam = null;
        FoamCleanTool shower = null;
        Transform box = null;
        int start = 0, end = 0;
        Page(() =>
        {
            foam = Tool<FoamTool>(false);
            foam.hand = Hand();
            foam.foamPrefab = Engine.MakePrefab(new GameObject("Foam")).transform;
            foam.foamAddContainer = box = Make("Foams").transform;
            foam.checkData = box.gameObject.AddComponent<ScribbleCheckData>();
            foam.checkData.checkPoints.AddRange(new[] { Vector2.zero, new Vector2(1, 0), new Vector2(3, 0) });
            foam.checkData.gridSize = Vector2.one * 60;
            foam.addFoamSoundPath = "add";
            foam.onToolStart.AddListener(() => start++);
            foam.onToolEnd.AddListener(() => end++);
            shower = Tool<FoamCleanTool>();
            shower.GetComponent<UGUIDrag>().triggerPos = shower.transform;
            shower.showerParticle = shower.gameObject.AddComponent<ParticleSystem>();
            shower.foamTools = new[] { foam };
        });
        Click(foam.gameObject);
        Run(0.6f);
        Assert.Same(foam, BaseTool.currentTool);
        Assert.Equal(1f, foam.hand.color.a);
        Assert.NotEqual(0f, foam.tool_default_Image.transform.localEulerAngles.z);
        Mouse(0, 0);
        Mouse(0.05f, 0);
        Assert.Equal(0, box.childCount);
        Mouse(1, 0);
        Mouse(0, 0);
        Mouse(1.1f, 0);
        Mouse(1.1f, 0, false);
        Assert.Equal(1.1f, foam.hand.transform.position.x, 3);
        Assert.Equal(2, box.childCount);
        Assert.Equal(2, Engine.Played.Count(s => s == "add"));
        Assert.Equal(new[] { 1, 1 }, new[] { start, end });
        Click(foam.gameObject);
        Run(0.6f);
        Assert.Null(BaseTool.currentTool);
        Assert.False(foam.hand.gameObject.activeSelf);
        Click(foam.gameObject);
        Move(shower, false, 0, 0);
        Assert.Null(BaseTool.currentTool);
        Assert.True(shower.showerParticle.isPlaying);
        Move(shower, true);
        Run(0.3f);
        Assert.Equal(1, box.childCount);
        foam.ResetStatus();
        Run(0.6f);
        Assert.Equal(0, box.childCount);
        Assert.False(foam.hand.gameObject.activeSelf);
    }

    [Fact]
    public void SqueezerPopsPimplesOnceWithPusAndOneVoiceAndTheSwabTakesOnlyPoppedOnes()
    {
        var pop = Spr();
        PimpleTool squeezer = null;
        CottonSwabTool swab = null;
        SpriteRenderer[] pims = null;
        Page(() =>
        {
            var face = Make("Pimples").transform;
            pims = new[] { 0f, 1, 2 }.Select(x => Spot("Pimple", face, x)).ToArray();
            squeezer = Tool<PimpleTool>();
            squeezer.collidersContainer = face;
            squeezer.douYin = pop;
            squeezer.pusPrefab = Engine.MakePrefab(new GameObject("Pus", typeof(SpriteRenderer))).transform;
            swab = Tool<CottonSwabTool>();
            swab.collidersContainer = face;
            swab.douYin = pop;
        });
        Move(squeezer, true, 0, 0, 0, 0, 1, 0);
        Assert.Equal(new[] { pop, pop, null }, pims.Select(p => p.sprite));
        Assert.Equal(new[] { 1, 1, 0 }, pims.Select(p => p.transform.childCount));
        Assert.Equal(1, Engine.Played.Count(s => s == "SpaPage/spa_ouch_hurts" || s == "SpaPage/spa_showerhead_2"));
        Run(2.1f);
        Assert.Equal(0, pims[0].transform.childCount);
        Move(swab, true, 0, 0, 2, 0);
        Assert.False(pims[0].GetComponent<Collider2D>());
        Run(1.3f);
        Assert.False(pims[0]);
        Assert.True(pims[1] && pims[2].GetComponent<Collider2D>());
    }

    [Fact]
    public void TweezersPluckAHairHeldAHundredFramesAndCountAgainOnAnotherHairOrRelease()
    {
        Sprite s1 = Spr(), s2 = Spr();
        TweezersTool tw = null;
        SpriteRenderer a = null, b = null;
        Page(() =>
        {
            var hairs = Make("Hairs").transform;
            a = Spot("A", hairs, 0);
            b = Spot("B", hairs, 1);
            tw = Tool<TweezersTool>();
            tw.collidersContainer = hairs;
            tw.usedSprite1 = s1;
            tw.usedSprite2 = s2;
            tw.usingParticle = tw.gameObject.AddComponent<ParticleSystem>();
        });
        Move(tw, false, 0, 0);
        Assert.True(tw.usingParticle.isPlaying);
        Assert.Same(s1, tw.tool_default_Image.sprite);
        Frames(9);
        Assert.Same(s2, tw.tool_default_Image.sprite);
        Frames(50);
        Move(tw, false, 1, 0);
        Frames(98);
        Assert.True(a.GetComponent<Collider2D>() && b.GetComponent<Collider2D>());
        Frames(1);
        Assert.False(b.GetComponent<Collider2D>());
        Run(0.6f);
        Assert.False(b);
        Move(tw, true, 0, 0);
        Assert.False(tw.usingParticle.isPlaying);
        Frames(120);
        Assert.True(a.GetComponent<Collider2D>());
    }

    [Fact]
    public void EyeMaskDroppedOnAnEyeCoversItStopsTheDragAndFadesAwayOnReset()
    {
        EyeMaskTool mask = null;
        SpriteRenderer l = null, r = null;
        int drops = 0;
        Page(() =>
        {
            var face = Spot("Face", null, 0.5f);
            face.GetComponent<BoxCollider2D>().size = new Vector2(3, 1);
            l = Spot("L", face.transform, -0.5f);
            r = Spot("R", face.transform, 0.5f);
            l.sortingOrder = 3;
            mask = Tool<EyeMaskTool>();
            mask.collidersContainer = face.transform;
            mask.tool_used_sprite = Spr();
            mask.OnDropEyeMask.AddListener(() => drops++);
        });
        Move(mask, true, 0, 0, 1, 0);
        var m = l.transform.Find("eye_mask").GetComponent<SpriteRenderer>();
        Assert.Same(mask.tool_used_sprite, m.sprite);
        Assert.Equal(8, m.sortingOrder);
        Assert.Equal(0f, mask.transform.position.x, 3);
        Assert.Equal(0, r.transform.childCount);
        Assert.False(l.enabled || l.GetComponent<Collider2D>().enabled);
        Assert.Equal(1, drops);
        Assert.Equal(1, Engine.Played.Count(s => s == "SpaPage/spa_after_eye_scroller" || s == "Model/aha_i_like_lt"));
        Run(1);
        Assert.Equal(0f, mask.tool_default_Image.color.a);
        mask.keepStatus = true;
        mask.ResetStatus();
        Run(0.6f);
        Assert.True(m);
        mask.keepStatus = false;
        mask.ResetStatus();
        Run(0.6f);
        Assert.False(m);
    }

    [Fact]
    public void ScribblePaintsItsSourceUnderTheHandPastTenPixelsAndLaterUsesSwapTheSource()
    {
        ScribbleTool a = null, b = null;
        RenderTexturePainter p = null;
        int ends = 0;
        Page(() =>
        {
            Src("red", Red);
            Src("blue", Blue);
            var hand = Hand();
            a = Scribbler<ScribbleTool>("red", p = Paint(), hand);
            b = Scribbler<ScribbleTool>("blue", p, hand);
            a.onToolEnd.AddListener(() => ends++);
        });
        Click(a.gameObject);
        Run(0.5f);
        Assert.Same(a, BaseTool.currentTool);
        Assert.Equal(1f, a.hand.color.a);
        Mouse(0, 0);
        Engine.SetMouse(new Vector2(518, 392), true);
        Engine.Step();
        Assert.Equal(0f, a.hand.transform.position.x);
        Mouse(0.5f, 0);
        Mouse(0.5f, 0, false);
        Assert.Equal(0.5f, a.hand.transform.position.x, 3);
        Assert.Equal(Red, Px(p, 0.5f, 0));
        Assert.Equal(Color.clear, Px(p, 0.06f, 0.08f));
        Assert.Equal(1, ends);
        Click(a.gameObject);
        Run(0.5f);
        Assert.Null(BaseTool.currentTool);
        Assert.False(a.hand.gameObject.activeSelf);
        var rt = p.renderTexture;
        Click(b.gameObject);
        Mouse(0, 0);
        Mouse(-0.5f, 0);
        Mouse(-0.5f, 0, false);
        Assert.Same(rt, p.renderTexture);
        Assert.Equal(new[] { Blue, Red }, new[] { Px(p, -0.5f, 0), Px(p, 0.5f, 0) });
        ScribbleTool.DisableCurrentScribbleTool();
        Assert.Null(BaseTool.currentTool);
    }

    [Fact]
    public void CreamCanvasFadesOutClearsAndFadesBackInEmptyAfterAStroke()
    {
        CreamTool c = null;
        RenderTexturePainter p = null;
        Page(() =>
        {
            Src("cream", Color.white);
            c = Scribbler<CreamTool>("cream", p = Paint(), Hand());
        });
        Click(c.gameObject);
        Mouse(0, 0);
        Mouse(0.5f, 0);
        Mouse(0.5f, 0, false);
        Frames(60);
        Assert.InRange(p.GetCanvasAlpha(), 0.3f, 0.5f);
        Assert.Equal(1f, Px(p, 0.5f, 0).a);
        Frames(60);
        Assert.InRange(p.GetCanvasAlpha(), 0f, 0.3f);
        Assert.Equal(0f, Px(p, 0.5f, 0).a);
        Frames(100);
        Assert.Equal(1f, p.GetCanvasAlpha());
    }

    [Fact]
    public void DragPenPaintsAtTheTipAndTheCleanerAndEraserClearUnderTheirTips()
    {
        ScribbleTool pen = null;
        ScribbleCleanTool cleaner = null;
        EarserTool eraser = null;
        RenderTexturePainter p = null;
        Page(() =>
        {
            Src("red", Red);
            pen = Scribbler<ScribbleTool>("red", p = Paint(), null);
            var both = new[] { p, Paint() };
            cleaner = Tool<ScribbleCleanTool>();
            cleaner.painterCanvas = both;
            cleaner.penScale = 2;
            eraser = Tool<EarserTool>();
            eraser.painterCanvas = both;
        });
        Move(pen, true, -0.8f, 0, 0.8f, 0);
        Assert.Same(pen, BaseTool.currentTool);
        Assert.Equal(Red, Px(p, 0.3f, 0));
        Assert.Equal(0f, Px(p, 0, 0.5f).a);
        Move(cleaner, true, 0.5f, 0);
        Assert.Null(BaseTool.currentTool);
        Assert.Equal(new[] { 1f, 0, 0 }, new[] { 0.3f, 0.5f, 0.62f }.Select(x => Px(p, x, 0).a));
        Move(eraser, true, -0.5f, 0);
        Move(eraser, true, -0.1f, 0);
        Assert.Equal(new[] { 0f, 1, 0 }, new[] { -0.5f, -0.3f, -0.1f }.Select(x => Px(p, x, 0).a));
    }
}
