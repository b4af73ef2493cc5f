/*
 * Builds the bath scene in code and drives it with timed runs, drags and clicks. The scene holds
 * the loading overlay, the model, the tub, the page manager and a five-page tool pane. The tests
 * check the page's asset caching and cleanup, the pane's slide-in and page turns, and how each
 * tool kind reacts when dragged onto its colliders. Build wires every object inside one
 * Engine.Deferred scope and runs an optional callback there, so tests add their tools in the same
 * scope. Asserts read back BasePageManager's static cacheSprite and cacheTexture2D, the clips in
 * Engine.Played, and object states.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static BasePageManager;

public class BathPageTests : GameTest
{
    BathPageManager page; BathModelController model; BathtubController tub; PageView view; RectTransform pane;
    SceneLoading2 overlay; RectTransform block;
    /// <summary>
    /// Filled by Build; Tool parents each tool to one of these five pages.
    /// </summary>
    readonly Transform[] pages = new Transform[5];
    static readonly Vector2 At = new Vector2(512, 134);

    /// <summary>
    /// Each call makes a new sprite on its own 2x2 texture, so sprites compare by identity; for
    /// example, the eye's open and closed sprites differ.
    /// </summary>
    static Sprite Spr() { return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one * 0.5f); }
    /// <summary>
    /// Adds T through Make and sets only the local y, leaving x and z at zero.
    /// </summary>
    static T Mk<T>(string name, Transform parent = null, float y = 0) where T : Component
    {
        var c = Make(name, parent, typeof(T)).GetComponent<T>();
        c.transform.localPosition = new Vector3(0, y);
        return c;
    }
    static Collider2D Box(Component c, float size) { var b = c.gameObject.AddComponent<BoxCollider2D>(); b.size = Vector2.one * size; return b; }
    static string Hair(string h) { return "Model/Hair/" + h + "_hair1.png"; }
    static int Count(string clip) { return Engine.Played.Count(p => p == clip); }
    /// <summary>
    /// Up drags from At straight up by dy screen pixels in five steps, and releases unless told not
    /// to; Release ends a held drag at At.
    /// </summary>
    static void Up(BaseTool t, float dy, bool release = true) { Drag(t.gameObject, At, At + new Vector2(0, dy), 5, release); }
    static void Release(BaseTool t) { Send<IEndDragHandler>(t.gameObject, h => h.OnEndDrag(Pointer(At, At, Vector2.zero, true))); }

    // Bath scene: overlay from the map, model, tub, manager, a pane of five 200 px pages (canvas 100 px a unit).
    void Build(Action tools = null)
    {
        using (Engine.Deferred())
        {
            overlay = Loading("[SceneLoading2]").GetComponent<SceneLoading2>();
            model = Make("Model", null, typeof(SpriteMask), typeof(AudioSource)).AddComponent<BathModelController>();
            var m = model.transform;
            // The model starts at 0.7 scale; page 4 is expected to enlarge it to 1.
            m.localScale = Vector3.one * 0.7f;
            model.hair = Mk<SpriteRenderer>("Hair", m, 1.5f); model.hair1 = Mk<SpriteRenderer>("Hair1", m, 1.5f);
            // hair1 sits over hair and starts hidden; the towel tests expect it to show the towel
            // hair.
            model.hair1.gameObject.SetActive(false);
            model.eye = Mk<SpriteRenderer>("Eye", m); model.eye.sprite = Spr(); model.eyeClosedSprite = Spr();
            model.dripParticle = Mk<ParticleSystem>("Drip", m);
            tub = Mk<BathtubController>("Tub");
            // Two candle layers, each a Transform holding two candle renderers.
            tub.candleLayers = new[] { 0, 1 }.Select(i => { var l = Mk<Transform>("L", tub.transform); Mk<SpriteRenderer>("C", l); Mk<SpriteRenderer>("C", l); return l; }).ToArray();
            tub.bathWaterZone = Mk<SpriteRenderer>("Water", tub.transform, -1).transform;
            page = Mk<BathPageManager>("Page");
            page.bgMusic = AudioClip.Create("bath_bg", 44100, 1, 44100, false);
            // The four hair textures are preloaded by default; a test callback may replace this
            // list or set it to null.
            page.preLoadTextures = new[] { "mess", "wet", "dry", "towel_on" }.Select(h => new Asset { path = Hair(h) }).ToArray();
            page.modelController = model; page.bathtubController = tub;
            var ui = page.uiController = Mk<BathPageUIController>("Canvas");
            // At 0.01 scale, 100 canvas pixels make one world unit, the ratio the position asserts
            // rely on.
            ui.transform.localScale = Vector3.one * 0.01f;
            pane = ui.toolsPageView = Mk<RectTransform>("Tools", ui.transform);
            view = Mk<RectTransform>("PageView", pane).gameObject.AddComponent<PageView>();
            view.content = ui.pageContent = Mk<RectTransform>("Content", view.transform);
            ((RectTransform)view.transform).sizeDelta = view.content.sizeDelta = new Vector2(200, 200);
            for (int i = 0; i < 5; i++) (pages[i] = Mk<RectTransform>("P", view.content)).localPosition = new Vector3(200 * i, 0);
            block = ui.pageViewTouchBlockLayer = Mk<RectTransform>("Block", pane);
            ui.toolPageViewController = view.gameObject.AddComponent<PageViewController>();
            ui.toolPageViewController.pageView = view;
            if (tools != null) tools();
        }
    }

    // A tool 250 px below the pane's centre (screen At, world (0, -2.5) on page 0), with its sounds.
    T Tool<T>(int pg, params Collider2D[] cols) where T : CollisionTriggerTool
    {
        var t = Make(typeof(T).Name, pages[pg], typeof(Image), typeof(T), typeof(UGUIDrag)).GetComponent<T>();
        t.transform.localPosition = new Vector3(0, -250);
        t.tool_default_Image = Mk<Image>("Default", t.transform);
        t.tool_default_Image.sprite = Spr();
        t.tool_bottom_img = Mk<Image>("Bottom", t.transform);
        // Targets a drag is tested against; they may belong to other objects, such as the model's
        // hair or the tub water.
        t.colliders = cols;
        t.clickToolSoundPath = "Tools/click"; t.startDragSoundPath = "Tools/start";
        t.dragingToolSoundPath = "Tools/drag"; t.endDragSoundPath = "Tools/end";
        return t;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PageLoadsItsAssetsThenRemovesTheOverlayAndSetsUpTheModel(bool preload)
    {
        var tex = new Texture2D(4, 4);
        Engine.RegisterResource("Bath/rose", tex);
        // With preload, the list gains a water texture loaded as a Texture2D only and a sprite
        // from the registered Resources texture Bath/rose. Without preload, the list is null and
        // the mess hair is placed in the cache by hand.
        Build(() => page.preLoadTextures = preload ? page.preLoadTextures.Concat(new[] {
            new Asset { path = "Bath/lush_bath_bomb_water1.png", type = AssetType.Texture2D },
            new Asset { path = "Bath/rose", folder = AssetPath.Resources } }).ToArray() : null);
        if (!preload) cacheSprite[Hair("mess")] = Spr();
        Engine.Step();
        // After one step the background music plays in both cases; the lead-in voice has already
        // played only without preload, and with preload it follows within 0.1 s.
        Assert.Equal((preload ? 0 : 1, true), (Count("BathPage/bath_leadinline"), Engine.Played.Contains("bath_bg")));
        Run(0.1f);
        Sprite mess = cacheSprite[Hair("mess")];
        Assert.Equal((mess, 1), (model.hair.sprite, Count("BathPage/bath_leadinline")));
        if (preload)
        {
            // There are six texture entries for the six assets. Every asset except the water
            // texture gets a sprite, the wet hair texture loads 64 px wide, and the rose sprite
            // wraps the registered texture.
            Assert.Equal((6, 64, tex), (cacheTexture2D.Count, cacheTexture2D[Hair("wet")].width, cacheSprite["Bath/rose"].texture));
            Assert.Equal(new[] { "Bath/rose", Hair("dry"), Hair("mess"), Hair("towel_on"), Hair("wet") }, cacheSprite.Keys.OrderBy(k => k));
        }
        // At 0.1 s the overlay is still fading, with alpha between 0.1 and 0.99, and it is
        // destroyed by 0.6 s.
        Assert.InRange(overlay.group.alpha, 0.1f, 0.99f);
        Run(0.5f);
        Assert.False(overlay);
        // Destroying the page manager empties both static caches and destroys the cached sprites,
        // so mess reads false.
        UnityEngine.Object.Destroy(page.gameObject);
        Engine.Step();
        Assert.Equal((0, 0, false), (cacheSprite.Count, cacheTexture2D.Count, (bool)mess));
    }

    [Fact]
    public void ToolPaneSlidesInAndASidewaysDragOnAToolTurnsThePage()
    {
        CleanTool a = null, b = null;
        Build(() => { a = Tool<CleanTool>(0, Box(Mk<SpriteRenderer>("Leaf0"), 1)); b = Tool<CleanTool>(1, Box(Mk<SpriteRenderer>("Leaf1"), 1)); });
        // At 0.5 s the pane is still off to the right at anchored x 568; it is partway in at 1 s
        // and home at 1.6 s, with the touch block layer destroyed.
        Run(0.5f);
        Assert.Equal(new Vector2(568, 0), pane.anchoredPosition);
        Run(0.5f);
        Assert.InRange(pane.anchoredPosition.x, 260, 310);
        Run(0.6f);
        Assert.Equal(Vector2.zero, pane.anchoredPosition);
        Assert.False(block);
        // Closes the eye and hides leaf1, so the page turn can be seen to reset them.
        model.CloseEye();
        var leaf1 = b.colliders[0].GetComponent<SpriteRenderer>();
        leaf1.color = new Color(1, 1, 1, 0);
        // A 150 px sideways drag that starts on tool a turns to page 1 instead of moving the tool.
        // Tool a ends 2 units left, where its page now sits; the eye reopens, a's collider object
        // is hidden, and leaf1 is opaque again.
        Drag(a.gameObject, At, At - new Vector2(150, 0));
        Run(0.6f);
        Assert.Equal((1, new Vector3(-2, -2.5f), model.m_eyeOpenSprite, false, 1f),
            (view.currentPage, a.transform.position, model.eye.sprite, a.colliders[0].gameObject.activeSelf, leaf1.color.a));
        model.ShowWetHair();
        // Each page sets the hair sprite, the model scale and the mask height. Page 2 gives mess
        // at 0.7 and page 3 gives wet; page 4 enlarges to 1 with mask -4. Back on page 3 the scale
        // returns to 0.7, but the mask is -1.2, not the 0 seen the first time.
        foreach (var (pg, hair, scale, mask) in new[] { (2, "mess", 0.7f, 0f), (3, "wet", 0.7f, 0f), (4, "wet", 1f, -4f), (3, "wet", 0.7f, -1.2f) })
        {
            view.GotoPage(pg, true);
            Run(0.6f);
            Assert.Equal((cacheSprite[Hair(hair)], Vector3.one * scale, mask), (model.hair.sprite, model.transform.localScale, model.GetComponent<SpriteMask>().maskSize.y));
        }
    }

    [Fact]
    public void ClickJumpsTheToolAndAnUpwardDragTakesItWithinItsZoneUntilReleased()
    {
        CollisionTriggerTool t = null;
        // anchorMin (0.5, 0) with the default anchorMax (0.5, 0.5) puts the anchor point at (0.25
        // - 0.5) x 100 = -25 px in the tool's 100 px rect, so the image's local y of 0 reads as
        // anchored y 25.
        Build(() => { t = Tool<CollisionTriggerTool>(0, Box(model.hair, 2)); t.tool_used_sprite = Spr(); t.tool_default_Image.rectTransform.anchorMin = new Vector2(0.5f, 0); t.dragingParticle = Mk<ParticleSystem>("Fx", t.transform); });
        Run(1.6f);
        var log = "";
        t.onToolClick.AddListener(() => log += "click ");
        t.onToolStart.AddListener(() => log += "start ");
        t.onToolEnd.AddListener(() => log += "end");
        var img = t.tool_default_Image;
        Sprite def = img.sprite;
        Func<object> state = () => (img.sprite == def, t.tool_bottom_img.color.a, t.colliders[0].enabled, t.dragingParticle.isPlaying,
            GameObject.Find("[AudioManager]").GetComponents<AudioSource>().Count(a => a.loop && a.isPlaying), Count("Tools/end"));
        Click(t.gameObject);
        Run(0.1f);
        // The click lifts the image to anchored y 50 within 0.1 s.
        Assert.Equal(50, img.rectTransform.anchoredPosition.y, 0);
        // An upward drag 0.1 s after the click starts nothing: by 0.4 s the image is back at 25
        // and only the click sound has played.
        Up(t, 300);
        Run(0.4f);
        Assert.Equal((25f, 1, 0), (img.rectTransform.anchoredPosition.y, Count("Tools/click"), Count("Tools/start")));
        // Held 100 px right and 300 px up, the raw offset would put the tool at (1, 0.5), but it
        // stays at (0.8, -0.1). It shows the used sprite with the bottom image hidden, the
        // collider on, and the particle and two loops playing.
        Drag(t.gameObject, At, At + new Vector2(100, 300), 5, false);
        Run(0.5f);
        Assert.Equal((false, 0f, true, true, 2, 0), state());
        Assert.Equal(new Vector3(0.8f, -0.1f), t.transform.position);
        // Once released, the tool is back at (0, -2.5) by 0.3 s. By 0.8 s everything is undone
        // except one looping source, with one end sound and the events fired in click, start, end
        // order.
        Release(t);
        Run(0.3f);
        Assert.Equal(new Vector3(0, -2.5f), t.transform.position);
        Run(0.5f);
        Assert.Equal((true, 1f, false, false, 1, 1), state());
        Assert.Equal("click start end", log);
        // After a short 35 px sideways drag, an upward drag leaves the tool back at its local spot
        // within 1 s.
        Drag(t.gameObject, At, At - new Vector2(35, 0));
        Up(t, 300);
        Run(1f);
        Assert.Equal(new Vector3(0, -250), t.transform.localPosition);
        // With restrict and canEdgeFlip set, dragging to the left edge stops x at -3.84 and
        // mirrors the image. At the right edge, x stops at 3.84 and y at -3, and the image faces
        // forward again.
        t.restrict = t.canEdgeFlip = true;
        Engine.SetMouse(new Vector2(10, 700), true);
        Drag(t.gameObject, At, new Vector2(10, 700), 5, false);
        Assert.Equal(-3.84f, t.transform.position.x);
        Assert.Equal(-1, t.tool_default_Image.transform.localScale.x);
        Engine.SetMouse(new Vector2(1020, 100), true);
        Send<IDragHandler>(t.gameObject, h => h.OnDrag(Pointer(At, new Vector2(1020, 100), Vector2.zero, true)));
        Assert.Equal(new Vector3(3.84f, -3), t.transform.position);
        Assert.Equal(1, t.tool_default_Image.transform.localScale.x);
    }

    [Fact]
    public void CandlesGrowAndShrinkByLayerAndABathBombColoursTheWaterOnce()
    {
        BathWaterTool b1 = null, b2 = null;
        Build(() => { b1 = Tool<BathWaterTool>(0, Box(tub.bathWaterZone, 1.5f)); b1.showWaterIndex = 1;
            // b2 shares b1's collider and sits at x -200 on page 1, which starts 200 px to the
            // right, so both bombs rest at the same screen point At.
            b2 = Tool<BathWaterTool>(1, b1.colliders); b2.showWaterIndex = 2; b2.transform.localPosition = new Vector3(-200, -250); });
        Run(1.6f);
        var candles = tub.candleLayers.Select(l => l.GetComponentsInChildren<SpriteRenderer>()).ToArray();
        // Calling ShowOrHideCandles(0) twice first grows layer 0's candles to full size with the
        // light sound, then shrinks them with another sound; layer 1 stays at zero throughout.
        foreach (var (sound, scale) in new[] { ("Tools/candle_light", Vector3.one), ("Tools/mask_pick", Vector3.zero) })
        {
            tub.ShowOrHideCandles(0);
            Run(0.5f);
            Assert.Equal(1, Count(sound));
            Assert.Equal(new[] { scale, scale, Vector3.zero, Vector3.zero }, candles.SelectMany(l => l.Select(c => c.transform.localScale)));
        }
        var water = tub.bathWaterZone.GetComponent<SpriteRenderer>();
        // Bomb 1 twice, then bomb 2. Each drop sets the water sprite from that bomb's texture and
        // disables the bomb until it is back at (0, -2.5), 0.5 s later, with the water opaque. The
        // voice count rises only for a bomb not used before, and only the switch to bomb 2
        // destroys the previous water texture.
        foreach (var (bomb, name, n) in new[] { (b1, "1", 1), (b1, "1", 1), (b2, "2", 2) })
        {
            Run(1.1f);
            Sprite old = water.sprite;
            Up(bomb, 200);
            Engine.Step();
            Assert.Equal(("lush_bath_bomb_water" + name + ".png", n, name == "2", false), (water.sprite.texture.name,
                Count("BathPage/wow_stunning") + Count("BathPage/that's_a_special_one"), old is object && !old.texture, bomb.GetTouchEnable()));
            Run(0.5f);
            Assert.Equal((1f, true, new Vector3(0, -2.5f)), (water.color.a, bomb.GetTouchEnable(), bomb.transform.position));
        }
        // Three drops give three start sounds, the repeat included.
        Assert.Equal(3, Count("Tools/start"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CleanerSinksTheLeavesItPassesAndPageChangesResetThem(bool keep)
    {
        CleanTool t = null;
        SpriteRenderer[] leaves = null;
        // The 200 px drag moves the tool from y -2.5 to -0.5, past leaf A at -0.9 but short of
        // leaf B at 2.
        Build(() => { leaves = new[] { Mk<SpriteRenderer>("LeafA", null, -0.9f), Mk<SpriteRenderer>("LeafB", null, 2) }; t = Tool<CleanTool>(0, leaves.Select(l => Box(l, 0.3f)).ToArray()); t.keepStatus = keep; });
        Run(1.6f);
        Up(t, 200);
        Run(1f);
        // The passed leaf fades over time: it is part faded at 1 s and hidden by 2.1 s.
        Assert.InRange(leaves[0].color.a, 0.1f, 0.9f);
        Run(1.1f);
        Assert.False(leaves[0].gameObject.activeSelf);
        // ResetStatus leaves the untouched leaf B active only with keepStatus. InitStatus restores
        // A only without it: with keep, A stays hidden, transparent and 5 units lower at -5.9;
        // without keep, A is back and opaque at -0.9.
        t.ResetStatus();
        Run(0.6f);
        Assert.Equal(keep, leaves[1].gameObject.activeSelf);
        t.InitStatus();
        Run(0.6f);
        Assert.Equal((!keep, true, keep ? 0f : 1f), (leaves[0].gameObject.activeSelf, leaves[1].gameObject.activeSelf, leaves[0].color.a));
        Assert.Equal(keep ? -5.9f : -0.9f, leaves[0].transform.localPosition.y, 3);
    }

    [Fact]
    public void TowelOverTheHeadPutsTheTowelHairOnAndStopsTheToolUntilReset()
    {
        ToweiTool t = null;
        Build(() => t = Tool<ToweiTool>(0, Box(model.hair, 2)));
        Run(1.6f);
        // Held 400 px up and then moved 70 px sideways in 70 steps, the towel stays at (0, 0.7)
        // rather than following the pointer. By then hair1 shows the towel hair at full alpha,
        // hair is hidden, and the towel voice has played once.
        Up(t, 400, false);
        Drag(t.gameObject, At + new Vector2(0, 400), At + new Vector2(70, 400), 70, false);
        Assert.Equal(new Vector3(0, 0.7f), t.transform.position);
        Assert.Equal((1f, cacheSprite[Hair("towel_on")], false, 1), (model.hair1.color.a, model.hair1.sprite, model.hair.gameObject.activeSelf, Count("BathPage/bath_after_towel")));
        Release(t);
        Run(0.5f);
        // After release, the tool image fades to alpha 0 and a further drag plays no start sound;
        // ResetStatus restores alpha 1 at once, and the next drag starts the tool again.
        Assert.Equal(0, t.tool_default_Image.color.a);
        Up(t, 400);
        t.ResetStatus();
        Assert.Equal((1, 1f), (Count("Tools/start"), t.tool_default_Image.color.a));
        Up(t, 100);
        Assert.Equal(2, Count("Tools/start"));
    }

    [Fact]
    public void ReplaceToolGoesBackOnAHitAndDragsAgainOnceBack()
    {
        CollisionReplaceTool t = null;
        Build(() => t = Tool<CollisionReplaceTool>(0, Box(model.hair, 2)));
        Run(1.6f);
        int hits = 0;
        t.onHoverCollisionsEvt.AddListener(() => hits++);
        Up(t, 400, false);
        // Holding the tool over the hair fires the hover event once, plays the end sound and
        // disables touch. Within 0.35 s the tool is back at (0, -2.5) and accepts a new drag,
        // which hits again.
        Assert.Equal((1, 1, false), (hits, Count("Tools/end"), t.GetTouchEnable()));
        Run(0.35f);
        Assert.Equal((new Vector3(0, -2.5f), true), (t.transform.position, t.GetTouchEnable()));
        Up(t, 400);
        Assert.Equal(2, hits);
    }

    [Fact]
    public void ModelCrossFadesHairFromTheCacheAndDropsAVoiceWhileOneIsPlaying()
    {
        Build();
        Run(0.1f);
        // Requested while the lead-in voice is still playing, this clip is dropped: it is absent
        // from the final list of played paths.
        model.PlayModelSound("BathPage/dropped");
        Run(1f);
        model.ShowWetHair();
        // ShowWetHair cross-fades through a clone named Hair(Clone) that holds the previous mess
        // sprite; by 0.6 s the clone is gone and hair is at alpha 1.
        var clone = GameObject.Find("Hair(Clone)").GetComponent<SpriteRenderer>();
        Assert.Equal(cacheSprite[Hair("mess")], clone.sprite);
        Run(0.6f);
        Assert.Equal((false, 1f), ((bool)clone, model.hair.color.a));
        model.ShowTowei();
        Run(0.6f);
        // After the towel, ShowDryHair sets the wet sprite while the towel layer stays.
        // ShowMessHair then gives mess, and a second ShowDryHair gives dry, each with hair shown
        // and hair1 hidden.
        foreach (var (show, hair) in new (Action, string)[] { (model.ShowDryHair, "wet"), (model.ShowMessHair, "mess"), (model.ShowDryHair, "dry") })
        {
            show();
            Run(0.6f);
            Assert.Equal(cacheSprite[Hair(hair)], model.hair.sprite);
            Assert.Equal(hair != "wet", model.hair.gameObject.activeSelf && !model.hair1.gameObject.activeSelf);
        }
        model.PlayWaterDrip();
        model.CloseEye();
        Assert.Equal((true, model.eyeClosedSprite), (model.dripParticle.isPlaying, model.eye.sprite));
        model.StopWaterDrip();
        model.OpenEye();
        // OpenEye restores the sprite the model keeps as its open eye, and the drip particle stops
        // independently of the eye.
        Assert.Equal((false, model.m_eyeOpenSprite), (model.dripParticle.isPlaying, model.eye.sprite));
        // Filtering on "/" keeps the path-named clips and drops the bath_bg music.
        Assert.Equal(new[] { "BathPage/bath_leadinline", "BathPage/bath_after_towel", "Model/spa_more_water" }, Engine.Played.Where(p => p.Contains("/")));
    }
}
