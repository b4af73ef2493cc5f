using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Asset = BasePageManager.Asset;

public class BathPageTests : GameTest
{
    BathPageManager page; BathModelController model; BathtubController tub; PageView view; RectTransform pane;
    SceneLoading2 overlay; GameObject block;
    readonly Transform[] pages = new Transform[5];
    static readonly Vector2 ToolAt = new Vector2(512, 134);

    static Sprite Spr() { return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one * 0.5f); }
    static SpriteRenderer Sr(string name, Transform parent, float y = 0)
    {
        var sr = Make(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        sr.transform.localPosition = new Vector3(0, y);
        return sr;
    }
    static Collider2D Box(SpriteRenderer sr, float size) { var b = sr.gameObject.AddComponent<BoxCollider2D>(); b.size = Vector2.one * size; return b; }
    static string Hair(string h) { return "Model/Hair/" + h + "_hair1.png"; }

    // The bath scene: the overlay from the map, model, tub, the manager and a tool pane of five pages (canvas 100 px a unit).
    void Build(Action tools = null)
    {
        using (Engine.Deferred())
        {
            overlay = Loading("[SceneLoading2]").GetComponent<SceneLoading2>();
            model = Make("Model", null, typeof(SpriteMask), typeof(AudioSource)).AddComponent<BathModelController>();
            model.transform.localScale = Vector3.one * 0.7f;
            model.hair = Sr("Hair", model.transform, 1.5f); model.hair1 = Sr("Hair1", model.transform, 1.5f);
            model.hair1.gameObject.SetActive(false);
            model.eye = Sr("Eye", model.transform); model.eye.sprite = Spr(); model.eyeClosedSprite = Spr();
            model.dripParticle = Make("Drip", model.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            tub = Make("Tub").AddComponent<BathtubController>();
            tub.candleLayers = new[] { 0, 1 }.Select(i => { var l = Make("L" + i, tub.transform).transform; Sr("C", l); Sr("C", l); return l; }).ToArray();
            tub.bathWaterZone = Sr("Water", tub.transform, -1).transform;
            page = Make("Page").AddComponent<BathPageManager>();
            page.bgMusic = AudioClip.Create("bath_bg", 44100, 1, 44100, false);
            page.preLoadTextures = new[] { "mess", "wet", "dry", "towel_on" }.Select(h => new Asset { path = Hair(h) }).ToArray();
            page.modelController = model; page.bathtubController = tub;
            var canvas = Make("Canvas", null, typeof(RectTransform));
            canvas.transform.localScale = Vector3.one * 0.01f;
            pane = (RectTransform)Make("Tools", canvas.transform, typeof(RectTransform)).transform;
            view = Make("PageView", pane, typeof(RectTransform)).AddComponent<PageView>();
            ((RectTransform)view.transform).sizeDelta = new Vector2(200, 200);
            view.content = (RectTransform)Make("Content", view.transform, typeof(RectTransform)).transform;
            view.content.sizeDelta = new Vector2(200, 200);
            for (int i = 0; i < 5; i++) (pages[i] = Make("P" + i, view.content, typeof(RectTransform)).transform).localPosition = new Vector3(200 * i, 0);
            block = Make("Block", pane, typeof(RectTransform));
            var ui = page.uiController = canvas.AddComponent<BathPageUIController>();
            ui.toolPageViewController = view.gameObject.AddComponent<PageViewController>();
            ui.toolPageViewController.pageView = view;
            ui.toolsPageView = pane; ui.pageContent = view.content; ui.pageViewTouchBlockLayer = (RectTransform)block.transform;
            if (tools != null) tools();
        }
    }

    T Tool<T>(int pg, params Collider2D[] cols) where T : CollisionTriggerTool
    {
        var go = Make(typeof(T).Name, pages[pg], typeof(RectTransform), typeof(Image));
        go.transform.localPosition = new Vector3(0, -250);
        var t = go.AddComponent<T>();
        go.AddComponent<UGUIDrag>();
        t.tool_default_Image = Make("Default", go.transform, typeof(Image)).GetComponent<Image>();
        t.tool_default_Image.sprite = Spr();
        t.tool_bottom_img = Make("Bottom", go.transform, typeof(Image)).GetComponent<Image>();
        t.colliders = cols;
        t.clickToolSoundPath = "Tools/click"; t.startDragSoundPath = "Tools/start";
        t.dragingToolSoundPath = "Tools/drag"; t.endDragSoundPath = "Tools/end";
        return t;
    }

    static int Count(string clip) { return Engine.Played.Count(p => p == clip); }
    static bool Looping(string clip) { return GameObject.Find("[AudioManager]").GetComponents<AudioSource>().Any(s => s.clip != null && s.isPlaying && s.clip.name == clip); }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PageLoadsItsAssetsThenRemovesTheOverlayAndSetsUpTheModel(bool preload)
    {
        var tex = new Texture2D(4, 4);
        Engine.RegisterResource("Bath/rose", tex);
        Build(() => page.preLoadTextures = preload ? page.preLoadTextures.Concat(new[] {
            new Asset { path = "Bath/lush_bath_bomb_water1.png", type = BasePageManager.AssetType.Texture2D },
            new Asset { path = "Bath/rose", folder = BasePageManager.AssetPath.Resources } }).ToArray() : null);
        if (!preload) BasePageManager.cacheSprite[Hair("mess")] = Spr();
        Engine.Step();
        Assert.Equal(preload ? 0 : 1, Count("BathPage/bath_leadinline"));
        Assert.Contains("bath_bg", Engine.Played);
        Run(0.1f);
        Assert.Equal(BasePageManager.cacheSprite[Hair("mess")], model.hair.sprite);
        Assert.Equal(1, Count("BathPage/bath_leadinline"));
        if (preload)
        {
            Assert.Equal(6, BasePageManager.cacheTexture2D.Count);
            Assert.Equal(new[] { "Bath/rose", Hair("dry"), Hair("mess"), Hair("towel_on"), Hair("wet") }, BasePageManager.cacheSprite.Keys.OrderBy(k => k));
            Assert.Equal(64, BasePageManager.cacheTexture2D[Hair("wet")].width);
            Assert.Same(tex, BasePageManager.cacheSprite["Bath/rose"].texture);
        }
        Assert.True(overlay.group.alpha < 1);
        Run(0.5f);
        Assert.False(overlay);
        UnityEngine.Object.Destroy(page.gameObject);
        Engine.Step();
        Assert.Empty(BasePageManager.cacheSprite);
        Assert.Empty(BasePageManager.cacheTexture2D);
        Assert.Equal(!preload, (bool)tex);
    }

    [Fact]
    public void ToolPaneSlidesInAndASidewaysDragOnAToolTurnsThePage()
    {
        CleanTool a = null, b = null;
        Build(() => { a = Tool<CleanTool>(0, Box(Sr("Leaf0", null), 1)); b = Tool<CleanTool>(1, Box(Sr("Leaf1", null), 1)); });
        Run(0.5f);
        Assert.Equal(new Vector2(568, 0), pane.anchoredPosition);
        Run(0.5f);
        Assert.InRange(pane.anchoredPosition.x, 260, 310);
        Assert.True(block);
        Run(0.6f);
        Assert.Equal(Vector2.zero, pane.anchoredPosition);
        Assert.False(block);
        model.CloseEye();
        Vector3 at = a.transform.position;
        b.colliders[0].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        Drag(a.gameObject, ToolAt, ToolAt - new Vector2(150, 0));
        Run(0.6f);
        Assert.Equal(1, view.currentPage);
        Assert.Equal(-200, view.content.anchoredPosition.x, 1);
        Assert.Equal(at - new Vector3(2, 0), a.transform.position);
        Assert.Equal(0, Count("Tools/start"));
        Assert.Equal(model.m_eyeOpenSprite, model.eye.sprite);
        Assert.False(a.colliders[0].gameObject.activeSelf);
        Assert.Equal(1, b.colliders[0].GetComponent<SpriteRenderer>().color.a);
        model.ShowWetHair();
        var steps = new[] { (2, Hair("mess"), 0.7f, 0f), (3, Hair("wet"), 0.7f, 0f), (4, Hair("wet"), 1f, -4f), (3, Hair("wet"), 0.7f, -1.2f) };
        foreach (var (pg, hair, scale, mask) in steps)
        {
            view.GotoPage(pg, true);
            Run(0.6f);
            Assert.Equal(BasePageManager.cacheSprite[hair], model.hair.sprite);
            Assert.Equal(scale, model.transform.localScale.x, 3);
            Assert.Equal(mask, model.GetComponent<SpriteMask>().maskSize.y);
        }
    }

    [Fact]
    public void ClickJumpsTheToolAndAnUpwardDragTakesItUntilReleased()
    {
        CollisionTriggerTool t = null;
        Build(() => { t = Tool<CollisionTriggerTool>(0, Box(model.hair, 2)); t.tool_used_sprite = Spr(); t.dragingParticle = Make("Fx", t.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>(); });
        Run(1.6f);
        var log = "";
        t.onToolClick.AddListener(() => log += "click ");
        t.onToolStart.AddListener(() => log += "start ");
        t.onToolEnd.AddListener(() => log += "end");
        Sprite def = t.tool_default_Image.sprite;
        Vector3 home = t.transform.position;
        Click(t.gameObject);
        Run(0.1f);
        Assert.Equal(25, t.tool_default_Image.rectTransform.anchoredPosition.y, 0);
        Drag(t.gameObject, ToolAt, ToolAt + new Vector2(0, 300));
        Assert.Equal(0, Count("Tools/start"));
        Run(0.4f);
        Assert.Equal(0, t.tool_default_Image.rectTransform.anchoredPosition.y, 3);
        Assert.Equal(1, Count("Tools/click"));
        Drag(t.gameObject, ToolAt, ToolAt + new Vector2(100, 300), 5, false);
        Assert.Equal(t.tool_used_sprite, t.tool_default_Image.sprite);
        Assert.Equal(1, Count("Tools/start"));
        Assert.True(Looping("Tools/drag"));
        Assert.True(t.colliders[0].enabled);
        Assert.True(t.dragingParticle.isPlaying);
        Assert.Equal(home + new Vector3(0.8f, 2.4f), t.transform.position);
        Run(0.5f);
        Assert.Equal(0, t.tool_bottom_img.color.a);
        Send<IEndDragHandler>(t.gameObject, h => h.OnEndDrag(Pointer(ToolAt, ToolAt + new Vector2(100, 300), Vector2.zero, true)));
        Engine.Step();
        Assert.Equal(1, Count("Tools/end"));
        Assert.False(Looping("Tools/drag"));
        Assert.False(t.colliders[0].enabled);
        Assert.False(t.dragingParticle.isPlaying);
        Assert.Equal(t.tool_used_sprite, t.tool_default_Image.sprite);
        Run(0.3f);
        Assert.Equal(home, t.transform.position);
        Assert.Equal(def, t.tool_default_Image.sprite);
        Run(0.5f);
        Assert.Equal(1, t.tool_bottom_img.color.a);
        Assert.Equal("click start end", log);
    }

    [Fact]
    public void DraggedToolKeepsToItsZoneAndFlipsNearTheScreenEdge()
    {
        BaseTool t = null;
        Build(() => { t = Tool<CollisionTriggerTool>(0); t.restrict = t.canEdgeFlip = true; });
        Run(1.6f);
        Engine.SetMouse(new Vector2(10, 700), true);
        Drag(t.gameObject, ToolAt, new Vector2(10, 700), 5, false);
        Assert.Equal(-3.84f, t.transform.position.x);
        Assert.Equal(-1, t.tool_default_Image.transform.localScale.x);
        Engine.SetMouse(new Vector2(1020, 100), true);
        Send<IDragHandler>(t.gameObject, h => h.OnDrag(Pointer(ToolAt, new Vector2(1020, 100), new Vector2(1010, -600), true)));
        Assert.Equal(new Vector3(3.84f, -3), t.transform.position);
        Assert.Equal(1, t.tool_default_Image.transform.localScale.x);
    }

    [Fact]
    public void CandlesGrowAndShrinkByLayerAndABathBombColoursTheWaterOnce()
    {
        BathWaterTool b1 = null, b2 = null;
        Build(() => { b1 = Tool<BathWaterTool>(0, Box(tub.bathWaterZone.GetComponent<SpriteRenderer>(), 1.5f)); b1.showWaterIndex = 1;
            b2 = Tool<BathWaterTool>(1, b1.colliders); b2.showWaterIndex = 2; b2.transform.localPosition = new Vector3(-200, -250); });
        Run(1.6f);
        var candles = tub.candleLayers.Select(l => l.GetComponentsInChildren<SpriteRenderer>()).ToArray();
        tub.ShowOrHideCandles(0);
        Run(0.5f);
        Assert.Equal(1, Count("Tools/candle_light"));
        Assert.All(candles[0], c => Assert.Equal(Vector3.one, c.transform.localScale));
        Assert.All(candles[1], c => Assert.Equal(Vector3.zero, c.transform.localScale));
        tub.ShowOrHideCandles(0);
        Run(0.5f);
        Assert.Equal(1, Count("Tools/mask_pick"));
        Assert.All(candles[0], c => Assert.Equal(Vector3.zero, c.transform.localScale));
        var water = tub.bathWaterZone.GetComponent<SpriteRenderer>();
        Func<int> voices = () => Count("BathPage/wow_stunning") + Count("BathPage/that's_a_special_one");
        foreach (var (bomb, name, n) in new[] { (b1, "1", 1), (b1, "1", 1), (b2, "2", 2) })
        {
            Run(1.1f);
            Sprite old = water.sprite;
            Drag(bomb.gameObject, ToolAt, ToolAt + new Vector2(0, 200));
            Engine.Step();
            Assert.Equal("lush_bath_bomb_water" + name + ".png", water.sprite.texture.name);
            Assert.Equal(n, voices());
            Assert.Equal(name == "2", old is object && !old.texture);
            Assert.False(bomb.GetTouchEnable());
            Run(0.5f);
            Assert.Equal(1, water.color.a);
            Assert.True(bomb.GetTouchEnable());
            Assert.Equal(new Vector3(0, -2.5f), bomb.transform.position);
        }
        Assert.Equal(3, Count("Tools/start"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CleanerSinksTheLeavesItPassesAndPageChangesResetThem(bool keep)
    {
        CleanTool t = null;
        SpriteRenderer[] leaves = null;
        Build(() => { leaves = new[] { Sr("LeafA", null, -0.9f), Sr("LeafB", null, 2) }; t = Tool<CleanTool>(0, leaves.Select(l => Box(l, 0.3f)).ToArray()); t.keepStatus = keep; });
        Run(1.6f);
        Drag(t.gameObject, ToolAt, ToolAt + new Vector2(0, 200));
        Run(1f);
        Assert.InRange(leaves[0].color.a, 0.1f, 0.9f);
        Assert.InRange(leaves[0].transform.localPosition.y, -5.9f, -2);
        Assert.Equal(1, leaves[1].color.a);
        Run(1.1f);
        Assert.False(leaves[0].gameObject.activeSelf);
        t.ResetStatus();
        Run(0.6f);
        Assert.Equal(keep, leaves[1].gameObject.activeSelf);
        t.InitStatus();
        Run(0.6f);
        Assert.Equal(!keep, leaves[0].gameObject.activeSelf);
        Assert.True(leaves[1].gameObject.activeSelf);
        Assert.Equal(keep ? 0 : 1, leaves[0].color.a);
        Assert.Equal(keep ? -5.9f : -0.9f, leaves[0].transform.localPosition.y, 3);
    }

    [Fact]
    public void TowelOverTheHeadPutsTheTowelHairOnAndStopsTheToolUntilReset()
    {
        ToweiTool t = null;
        Build(() => t = Tool<ToweiTool>(0, Box(model.hair, 2)));
        Run(1.6f);
        Drag(t.gameObject, ToolAt, ToolAt + new Vector2(0, 400), 5, false);
        Vector3 at = t.transform.position;
        for (int i = 0; i < 70; i++)
        {
            Send<IDragHandler>(t.gameObject, h => h.OnDrag(Pointer(ToolAt, ToolAt + new Vector2(i, 400), new Vector2(1, 0), true)));
            Engine.Step();
        }
        Assert.Equal(1, model.hair1.color.a);
        Assert.Equal(at, t.transform.position);
        Send<IEndDragHandler>(t.gameObject, h => h.OnEndDrag(Pointer(ToolAt, ToolAt, Vector2.zero, true)));
        Assert.Equal(1, Count("BathPage/bath_after_towel"));
        Assert.Equal(BasePageManager.cacheSprite[Hair("towel_on")], model.hair1.sprite);
        Assert.Equal(1, model.hair1.color.a);
        Assert.False(model.hair.gameObject.activeSelf);
        Run(0.5f);
        Assert.Equal(0, t.tool_default_Image.color.a);
        Drag(t.gameObject, ToolAt, ToolAt + new Vector2(0, 400));
        Assert.Equal(1, Count("Tools/start"));
        t.ResetStatus();
        Assert.Equal(1, t.tool_default_Image.color.a);
        Drag(t.gameObject, ToolAt, ToolAt + new Vector2(0, 100));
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
        Drag(t.gameObject, ToolAt, ToolAt + new Vector2(0, 400), 5, false);
        Assert.Equal(1, hits);
        Assert.Equal(1, Count("Tools/end"));
        Assert.False(t.GetTouchEnable());
        Run(0.35f);
        Assert.Equal(new Vector3(0, -2.5f), t.transform.position);
        Assert.True(t.GetTouchEnable());
        Drag(t.gameObject, ToolAt, ToolAt + new Vector2(0, 400));
        Assert.Equal(2, hits);
    }

    [Fact]
    public void ModelCrossFadesHairFromTheCacheAndDropsAVoiceWhileOneIsPlaying()
    {
        Build();
        Run(0.1f);
        model.PlayModelSound("BathPage/dropped");
        Run(1f);
        model.ShowWetHair();
        var clone = GameObject.Find("Hair(Clone)").GetComponent<SpriteRenderer>();
        Assert.Equal(BasePageManager.cacheSprite[Hair("mess")], clone.sprite);
        Assert.Equal(0, model.hair.color.a);
        Run(0.6f);
        Assert.False(clone);
        Assert.Equal(1, model.hair.color.a);
        model.ShowTowei();
        Run(0.6f);
        foreach (var (show, hair) in new (Action, string)[] { (model.ShowDryHair, "wet"), (model.ShowMessHair, "mess"), (model.ShowDryHair, "dry") })
        {
            show();
            Run(0.6f);
            Assert.Equal(BasePageManager.cacheSprite[Hair(hair)], model.hair.sprite);
            Assert.Equal(hair != "wet", model.hair.gameObject.activeSelf && !model.hair1.gameObject.activeSelf);
        }
        model.PlayWaterDrip();
        Assert.True(model.dripParticle.isPlaying);
        model.StopWaterDrip();
        Assert.False(model.dripParticle.isPlaying);
        model.CloseEye();
        Assert.Equal(model.eyeClosedSprite, model.eye.sprite);
        model.OpenEye();
        Assert.Equal(model.m_eyeOpenSprite, model.eye.sprite);
        Assert.Equal(new[] { "BathPage/bath_leadinline", "BathPage/bath_after_towel", "Model/spa_more_water" }, Engine.Played.Where(p => p.Contains("/")));
    }
}
