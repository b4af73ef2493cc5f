/*
 * Tests the spa page. Page builds the model, a manager preloading three textures and a UI whose
 * PageView holds two tool pages, lets a fact add tools in a callback, then runs 1.6 s; the first
 * fact expects the overlay gone by then. Tools are made on page 0 with an Image, and with a
 * UGUIDrag unless asked not to. Facts drive them with clicks, with mouse positions in screen
 * pixels (Mouse, built by S) or with drag events (Move), and read the results from sprites,
 * colliders, particles, sound names and painter pixels (Px). BaseTool.currentTool is static, so
 * Cur shows which tool is active across the whole page.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SpaPageTests : GameTest
{
    /// <summary>
    /// Assigned in order to hair1, faceDirty and waterDrop by the preload, as the first fact
    /// checks.
    /// </summary>
    static readonly string[] Art = { "Model/Hair/towel_on_hair1.png", "Spa/facial_dullness.png", "Spa/water_drop.png" };
    static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);
    static readonly Type RT = typeof(RectTransform);
    SpaModelController model;
    PageView view;
    SceneLoading2 overlay;
    /// <summary>
    /// The two tool pages, and the parent for hand images.
    /// </summary>
    Transform p0, p1, hands;

    // The spa page with a tool page view of two pages; tools() adds the test's tools.
    void Page(Action tools)
    {
        // The deferred scope ends with the using block, before the run below.
        using (Engine.Deferred())
        {
            overlay = Loading("SceneLoading2").GetComponent<SceneLoading2>();
            model = Make("Model", null, typeof(AudioSource)).AddComponent<SpaModelController>();
            // The model's art is made without colliders.
            var art = new[] { "Hair", "Dirt", "Drop" }.Select(n => Spot(n, model.transform, 0, false)).ToArray();
            model.hair1 = art[0]; model.faceDirty = art[1]; model.waterDrop = art[2]; model.closeEye = Make("Eyes", model.transform);
            var m = Make("Manager").AddComponent<SpaPageManager>();
            m.modelController = model; m.preLoadTextures = Art.Select(p => new BasePageManager.Asset { path = p }).ToArray();
            var ui = Make("UI").AddComponent<SpaPageUIController>();
            view = Make("Tools", ui.transform, RT).AddComponent<PageView>();
            ui.toolsPageView = (RectTransform)view.transform; ui.toolPageViewController = Add<PageViewController>(view);
            ui.pageContent = view.content = (RectTransform)Make("Content", view.transform, RT).transform;
            p0 = Make("Page0", view.content, RT).transform; p1 = Make("Page1", view.content, RT).transform;
            ui.pageViewTouchBlockLayer = (RectTransform)Make("Block", ui.transform, RT).transform;
            hands = Make("Hands", null, RT).transform;
            if (tools != null) tools();
        }
        // 1.6 s covers the preload and the overlay in every fact.
        Run(1.6f);
    }

    /// <summary>
    /// Puts the tool on page 0; drag false leaves out the UGUIDrag, for tools worked by clicking
    /// and mouse moves.
    /// </summary>
    T Tool<T>(bool drag = true) where T : BaseTool
    {
        var go = Make(typeof(T).Name, p0, drag ? new[] { RT, typeof(UGUIDrag) } : new[] { RT });
        var t = go.AddComponent<T>();
        t.tool_default_Image = Make("Image", go.transform).AddComponent<Image>();
        return t;
    }

    /// <summary>
    /// Without a hand the tool is a drag pen and gets a UGUIDrag; with a hand it follows the mouse
    /// and has no UGUIDrag.
    /// </summary>
    T Scribbler<T>(string src, RenderTexturePainter p, Image hand) where T : ScribbleTool
    {
        var t = Tool<T>(hand == null);
        t.scribbleMode = hand == null ? ScribbleTool.ScribbleMode.DragPen : ScribbleTool.ScribbleMode.MouseMove;
        t.sourceTexPath = src; t.painterCanvas = p; t.hand = hand;
        return t;
    }

    Image Hand() { return Make("Hand", hands).AddComponent<Image>(); }
    static BaseTool Cur { get { return BaseTool.currentTool; } }
    static Collider2D Col(Component c) { return c.GetComponent<Collider2D>(); }
    static T Add<T>(Component c) where T : Component { return c.gameObject.AddComponent<T>(); }
    /// <summary>
    /// A texture-less sprite used only as an identity for Assert.Same.
    /// </summary>
    static Sprite Spr() { return Sprite.Create(null, new Rect(), Vector2.zero); }
    /// <summary>
    /// 100 screen pixels per unit about (512, 384); for example S(1.1, 0) is (622, 384), which the
    /// foam fact expects to put the hand at world x 1.1.
    /// </summary>
    static Vector2 S(float x, float y) { return new Vector2(512 + x * 100, 384 + y * 100); }
    /// <summary>
    /// Sets the pointer and runs one frame; down false is a release.
    /// </summary>
    static void Mouse(float x, float y, bool down = true) { Engine.SetMouse(S(x, y), down); Engine.Step(); }
    static void Frames(int n) { while (n-- > 0) Engine.Step(); }

    /// <summary>
    /// Targets get a 0.5 x 0.5 box collider unless collider is false.
    /// </summary>
    static SpriteRenderer Spot(string name, Transform parent, float x, bool collider = true)
    {
        var s = Make(name, parent).AddComponent<SpriteRenderer>();
        s.transform.localPosition = new Vector3(x, 0);
        if (collider) Add<BoxCollider2D>(s).size = Vector2.one * 0.5f;
        return s;
    }

    // A painter; with src, caches a 200 x 200 source of colour c under that key.
    static RenderTexturePainter Paint(string src = null, Color c = default(Color))
    {
        // 40000 is 200 x 200, so every pixel of the source gets colour c.
        if (src != null) (BasePageManager.cacheTexture2D[src] = new Texture2D(200, 200)).SetPixels(Enumerable.Repeat(c, 40000).ToArray());
        return Make("Canvas").AddComponent<RenderTexturePainter>();
    }

    // The pixel under world point (x, y) of a 200 x 200 canvas at the origin.
    static Color Px(RenderTexturePainter p, float x, float y)
    {
        var t = new Texture2D(200, 200);
        RenderTexture.active = p.renderTexture;
        t.ReadPixels(new Rect(0, 0, 200, 200), 0, 0);
        // For world (0.5, 0) this reads pixel (150, 100); for (0.06, 0.08) it reads (106, 108).
        return t.GetPixel((int)(100 + x * 100), (int)(100 + y * 100));
    }

    // Drags a tool up from its place, then its tip through world points (x, y pairs), a frame apart.
    static void Move(BaseTool tool, bool release, params float[] xy)
    {
        // Every event starts one pixel below the tool's screen point with an upward delta; release
        // false leaves the drag open for facts that hold the tool in place.
        Vector2 at = Camera.main.WorldToScreenPoint(tool.transform.position), up = new Vector2(0, 1);
        Send<IBeginDragHandler>(tool.gameObject, h => h.OnBeginDrag(Pointer(at - up, at, up, true)));
        for (int i = 0; i < xy.Length; i += 2)
        {
            var e = Pointer(at - up, S(xy[i], xy[i + 1]), up, true);
            Send<IDragHandler>(tool.gameObject, h => h.OnDrag(e));
            // One frame passes per point, so a point counts as one frame of use.
            Engine.Step();
        }
        if (release) Send<IEndDragHandler>(tool.gameObject, h => h.OnEndDrag(Pointer(at - up, at, up, true)));
    }

    [Fact]
    public void PreloadShowsModelAndPageChangeResetsToolsLeft()
    {
        var ps = new RenderTexturePainter[3];
        Page(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                var t = Scribbler<ScribbleTool>(null, ps[i] = Paint(), null);
                // Tools 0 and 1 sit on page 0 and tool 2 on page 1; only tool 1 keeps its status.
                t.transform.SetParent(i < 2 ? p0 : p1); t.keepStatus = i == 1;
                ps[i].isAutoInit = true; ps[i].sourceTex = new Texture2D(2, 2);
            }
        }); Assert.False(overlay); Assert.Contains("SpaPage/spa_leadinline", Engine.Played);
        Assert.Equal(Art.Select(p => BasePageManager.cacheSprite[p]), new[] { model.hair1.sprite, model.faceDirty.sprite, model.waterDrop.sprite });
        // Changing page is expected to hide the closed eyes.
        model.CloseEye(); view.GotoPage(1, true);
        Assert.False(model.closeEye.activeSelf);
        // 25 frames after a page change painter 0 is at half alpha; going back and forth restarts
        // the fade from the start.
        Frames(25); Assert.Equal(0.5f, ps[0].GetCanvasAlpha(), 3);
        view.GotoPage(0, true); view.GotoPage(1, true);
        Frames(25); Assert.Equal(0.5f, ps[0].GetCanvasAlpha(), 3);
        // After 50 frames only the painter of the tool that keeps its status is still set up, and
        // the dirt is destroyed.
        Frames(25); Assert.Equal(new[] { false, true, false }, ps.Select(p => p.isInited)); Assert.False(model.faceDirty);
    }

    [Fact]
    public void CleaningFadesDirtOverTenSecondsAndStopHaltsIt()
    {
        Page(null);
        // Halfway through cleaning, the dirt is part faded while the water drop stays fully
        // opaque.
        model.StartCleanFaceDirty(); Run(5);
        float a = model.faceDirty.color.a;
        Assert.Equal(1f, model.waterDrop.color.a); Assert.InRange(a, 0.1f, 0.9f);
        // Stopping plays the more-water line, hides the drop and freezes the dirt's alpha.
        model.StopCleanFaceDirty(); Run(1.1f);
        Assert.Contains("Model/spa_more_water", Engine.Played); Assert.False(model.waterDrop.gameObject.activeSelf);
        Assert.Equal(a, model.faceDirty.color.a);
        // A fresh start still takes about ten seconds despite the earlier partial fade: the dirt
        // exists at 9.9 s and is gone by 10.1 s.
        model.StartCleanFaceDirty(); Run(9.9f); Assert.True(model.faceDirty);
        Run(0.2f); Assert.False(model.faceDirty);
    }

    [Fact]
    public void FoamGoesOnceOnPointsNearHandAndShowerWashesIt()
    {
        FoamTool foam = null; FoamCleanTool shower = null; int start = 0, end = 0;
        Page(() =>
        {
            foam = Tool<FoamTool>(false); foam.hand = Hand(); foam.addFoamSoundPath = "add";
            foam.foamPrefab = Engine.MakePrefab(new GameObject("Foam")).transform; foam.foamAddContainer = Make("Foams").transform;
            // Three check points at x 0, 1 and 3 on a 60-unit grid; only those near the hand get
            // foam.
            foam.checkData = Add<ScribbleCheckData>(foam); foam.checkData.gridSize = Vector2.one * 60;
            foam.checkData.checkPoints.AddRange(new[] { Vector2.zero, new Vector2(1, 0), new Vector2(3, 0) });
            foam.onToolStart.AddListener(() => start++); foam.onToolEnd.AddListener(() => end++);
            shower = Tool<FoamCleanTool>(); shower.foamTools = new[] { foam };
            shower.GetComponent<UGUIDrag>().triggerPos = shower.transform; shower.showerParticle = Add<ParticleSystem>(shower);
        });
        var box = foam.foamAddContainer;
        Click(foam.gameObject); Run(0.6f); Assert.Same(foam, Cur); Assert.Equal(1f, foam.hand.color.a);
        // A 5-pixel move from the first press adds no foam.
        Mouse(0, 0); Mouse(0.05f, 0); Assert.Equal(0, box.childCount);
        Mouse(1, 0); Mouse(0, 0); Mouse(1.1f, 0); Mouse(1.1f, 0, false);
        Assert.Equal(1.1f, foam.hand.transform.position.x, 3);
        // Points 0 and 1 each get one foam and one sound, and going back to them adds no more;
        // point 3 is never reached; one press-release gives one start and one end.
        Assert.Equal(new[] { 2, 2, 1, 1 }, new[] { box.childCount, Engine.Played.Count(s => s == "add"), start, end });
        // A second click drops the tool and hides its hand.
        Click(foam.gameObject); Run(0.6f); Assert.Null(Cur); Assert.False(foam.hand.gameObject.activeSelf);
        Click(foam.gameObject); Mouse(0, 0); Mouse(1, 0); Move(shower, false, 0, 0);
        // Dragging the shower while foam is active clears the current tool, ends foam a second
        // time and starts the shower effect.
        Assert.Null(Cur); Assert.True(shower.showerParticle.isPlaying); Assert.Equal(2, end);
        // Only the foam under the shower's tip at the origin is washed off, leaving the one at x
        // 1.
        Move(shower, true); Run(0.3f); Assert.Equal(1, box.childCount);
        // The reset removes the remaining foam and hides the hand.
        foam.ResetStatus(); Run(0.6f); Assert.Equal(0, box.childCount); Assert.False(foam.hand.gameObject.activeSelf);
    }

    [Fact]
    public void SqueezerPopsPimplesAndSwabTakesOnlyPopped()
    {
        var pop = Spr(); PimpleTool squeezer = null; CottonSwabTool swab = null; SpriteRenderer[] pims = null;
        Page(() =>
        {
            var face = Make("Pimples").transform;
            pims = new[] { 0f, 1, 2 }.Select(x => Spot("Pimple", face, x)).ToArray();
            squeezer = Tool<PimpleTool>(); squeezer.collidersContainer = face; squeezer.douYin = pop;
            squeezer.pusPrefab = Engine.MakePrefab(new GameObject("Pus", typeof(SpriteRenderer))).transform;
            swab = Tool<CottonSwabTool>(); swab.collidersContainer = face; swab.douYin = pop;
        });
        // Pimples 0 and 1 get the popped sprite and one pus child each, even though 0 is passed
        // twice; pimple 2 is not reached.
        Move(squeezer, true, 0, 0, 0, 0, 1, 0); Assert.Equal(new[] { pop, pop, null }, pims.Select(p => p.sprite));
        Assert.Equal(new[] { 1, 1, 0 }, pims.Select(p => p.transform.childCount));
        // Exactly one of these two lines is recorded.
        Assert.Single(Engine.Played, s => s == "SpaPage/spa_ouch_hurts" || s == "SpaPage/spa_showerhead_2");
        // Pus is removed after about two seconds.
        Run(2.1f); Assert.Equal(0, pims[0].transform.childCount);
        // The swab takes the popped pimple 0, removing its collider first and the object 1.3 s
        // later; unpopped pimple 2 keeps its collider.
        Move(swab, true, 0, 0, 2, 0); Assert.False(Col(pims[0]));
        Run(1.3f); Assert.False(pims[0]); Assert.True(pims[1] && Col(pims[2]));
    }

    [Fact]
    public void TweezersPluckHairHeldHundredFramesCountingAnew()
    {
        TweezersTool tw = null; SpriteRenderer a = null, b = null;
        Page(() =>
        {
            var hairs = Make("Hairs").transform;
            a = Spot("A", hairs, 0); b = Spot("B", hairs, 1);
            tw = Tool<TweezersTool>(); tw.collidersContainer = hairs; tw.usedSprite1 = Spr(); tw.usedSprite2 = Spr();
            tw.usingParticle = Add<ParticleSystem>(tw);
        });
        // The drag is held: the effect plays and the image shows the first used sprite, then the
        // second after nine frames.
        Move(tw, false, 0, 0);
        Assert.True(tw.usingParticle.isPlaying); Assert.Same(tw.usedSprite1, tw.tool_default_Image.sprite);
        Frames(9); Assert.Same(tw.usedSprite2, tw.tool_default_Image.sprite);
        // Hair A was held 60 frames without effect; the move to B is frame 1, 98 more make 99, and
        // the next frame, the 100th, takes B's collider, so the count starts anew on each hair.
        Frames(50); Move(tw, false, 1, 0); Frames(98);
        Assert.True(Col(a) && Col(b));
        Frames(1); Assert.False(Col(b));
        Run(0.6f); Assert.False(b);
        // Releasing stops the effect, and A keeps its collider with the tool no longer on it.
        Move(tw, true, 0, 0); Assert.False(tw.usingParticle.isPlaying);
        Frames(120); Assert.True(Col(a));
    }

    [Fact]
    public void EyeMaskCoversOneEyeStopsDragAndGoesOnReset()
    {
        EyeMaskTool mask = null; SpriteRenderer l = null, r = null; int drops = 0;
        Page(() =>
        {
            // The face collider is 3 units wide around x 0.5, so it covers both eyes, L at world x
            // 0 and R at x 1.
            var face = Spot("Face", null, 0.5f);
            face.GetComponent<BoxCollider2D>().size = new Vector2(3, 1);
            l = Spot("L", face.transform, -0.5f); r = Spot("R", face.transform, 0.5f); l.sortingOrder = 3;
            mask = Tool<EyeMaskTool>(); mask.collidersContainer = face.transform; mask.tool_used_sprite = Spr();
            mask.OnDropEyeMask.AddListener(() => drops++);
        });
        Move(mask, true, 0, 0, 1, 0);
        var m = l.transform.Find("eye_mask").GetComponent<SpriteRenderer>(); Assert.Same(mask.tool_used_sprite, m.sprite);
        // The mask goes on L only, drawn at sorting order 8 though L is at 3, and the drop fires
        // once even though the drag passed R.
        Assert.Equal(new[] { 8, 0, 1 }, new[] { m.sortingOrder, r.transform.childCount, drops });
        // The tool snaps to L's x, and L's renderer and collider are switched off.
        Assert.Equal(0f, mask.transform.position.x, 3); Assert.False(l.enabled || Col(l).enabled);
        Assert.Single(Engine.Played, s => s == "SpaPage/spa_after_eye_scroller" || s == "Model/aha_i_like_lt");
        // A second later the tool's own image is fully transparent.
        Run(1); Assert.Equal(0f, mask.tool_default_Image.color.a);
        // Reset keeps the placed mask while keepStatus is true and removes it once keepStatus is
        // false.
        mask.keepStatus = true; mask.ResetStatus(); Run(0.6f);
        Assert.True(m);
        mask.keepStatus = false; mask.ResetStatus(); Run(0.6f);
        Assert.False(m);
    }

    [Fact]
    public void ScribblePaintsSourceUnderHandPastTenPixels()
    {
        ScribbleTool a = null, b = null; int ends = 0;
        Page(() =>
        {
            var hand = Hand();
            a = Scribbler<ScribbleTool>("red", Paint("red", Red), hand); a.onToolEnd.AddListener(() => ends++);
            // Both tools share the canvas and hand; the second Paint only caches the blue source,
            // and the painter it returns is unused.
            b = Scribbler<ScribbleTool>("blue", a.painterCanvas, hand); Paint("blue", Blue);
        });
        var p = a.painterCanvas;
        Click(a.gameObject); Run(0.5f); Assert.Same(a, Cur);
        // (518, 392) is 6 and 8 pixels from (512, 384), a distance of exactly 10, which does not
        // move the hand.
        Mouse(0, 0); Engine.SetMouse(new Vector2(518, 392), true); Engine.Step();
        Assert.Equal(0f, a.hand.transform.position.x);
        Mouse(0.5f, 0); Mouse(0.5f, 0, false); Assert.Equal(0.5f, a.hand.transform.position.x, 3); Assert.Equal(1, ends);
        // Red is painted at the hand, but nothing at the 10-pixel point.
        Assert.Equal(new[] { Red, default(Color) }, new[] { Px(p, 0.5f, 0), Px(p, 0.06f, 0.08f) });
        Click(a.gameObject); Run(0.5f); Assert.Null(Cur); Assert.False(a.hand.gameObject.activeSelf);
        // Disabling the current scribble tool ends its stroke, giving the second end.
        Click(a.gameObject); Mouse(0, 0); Mouse(0.3f, 0); ScribbleTool.DisableCurrentScribbleTool(); Mouse(0.3f, 0); Assert.Equal(2, ends);
        Click(b.gameObject); Mouse(0, 0); Mouse(-0.5f, 0); Mouse(-0.5f, 0, false);
        // The blue tool paints on the same canvas without touching the earlier red.
        Assert.Equal(new[] { Blue, Red }, new[] { Px(p, -0.5f, 0), Px(p, 0.5f, 0) });
    }

    [Fact]
    public void CreamCanvasFadesOutClearsAndFadesBackIn()
    {
        CreamTool c = null;
        Page(() => c = Scribbler<CreamTool>("cream", Paint("cream", Red), Hand()));
        var p = c.painterCanvas;
        // After the stroke, 60 frames leave the canvas part faded with the red still there.
        Click(c.gameObject); Mouse(0, 0); Mouse(0.5f, 0); Mouse(0.5f, 0, false); Frames(60);
        Assert.InRange(p.GetCanvasAlpha(), 0.3f, 0.5f); Assert.Equal(Red, Px(p, 0.5f, 0));
        // By 120 frames the canvas is nearly transparent and the paint is cleared; 100 frames
        // later the canvas is back to full alpha.
        Frames(60); Assert.InRange(p.GetCanvasAlpha(), 0f, 0.3f); Assert.Equal(0f, Px(p, 0.5f, 0).a);
        Frames(100); Assert.Equal(1f, p.GetCanvasAlpha());
    }

    [Fact]
    public void DragPenPaintsAndCleanerAndEraserClearAtTip()
    {
        ScribbleTool pen = null; ScribbleCleanTool cleaner = null; EarserTool eraser = null;
        Page(() =>
        {
            pen = Scribbler<ScribbleTool>("red", Paint("red", Red), null);
            cleaner = Tool<ScribbleCleanTool>(); cleaner.painterCanvas = new[] { pen.painterCanvas, Paint() }; cleaner.penScale = 2;
            eraser = Tool<EarserTool>(); eraser.painterCanvas = cleaner.painterCanvas;
        });
        var p = pen.painterCanvas;
        Move(pen, true, -0.8f, 0, 0.8f, 0);
        // The pen paints along the drag line, but not 50 pixels above it.
        Assert.Same(pen, Cur); Assert.Equal(new[] { Red, default(Color) }, new[] { Px(p, 0.3f, 0), Px(p, 0, 0.5f) });
        Move(cleaner, true, 0.5f, 0);
        // The cleaner at 0.5 clears 0.5 and 0.62 but keeps 0.3, so it clears 12 pixels from its
        // tip but not 20, and no tool is current afterwards.
        Assert.Null(Cur); Assert.Equal(new[] { 1f, 0, 0 }, new[] { 0.3f, 0.5f, 0.62f }.Select(x => Px(p, x, 0).a));
        Move(eraser, true, -0.5f, 0); Move(eraser, true, -0.1f, 0);
        // Two separate eraser drags clear only at their tips; -0.3 between them keeps its paint.
        Assert.Equal(new[] { 0f, 1, 0 }, new[] { -0.5f, -0.3f, -0.1f }.Select(x => Px(p, x, 0).a));
    }
}
