/*
 * Exercises the show page end to end. Stage builds a canvas, a ShowPageManager wired to model,
 * scene and UI controllers, and prefabs for the backdrop, figure and screenshot pop-ups. The facts
 * then drive those objects and check sprites, active flags, played sound names, tweened positions,
 * saved bytes and Android calls. Every fact calls Stage first, because the fields and the helpers
 * that read scene and ui are only valid once it has run. Stage creates everything inside an
 * Engine.Deferred scope and disposes that scope before any time is run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShowPageTests : GameTest
{
    /// <summary>
    /// Filled by Stage on each test; dressed is only set when Stage is called with dress true.
    /// </summary>
    ShowPageModelController model; ShowPageSceneController scene; ShowPageUIController ui; DressModelController dressed;
    Toggle[] toggles;
    /// <summary>
    /// Canvas children that the snapshot fact expects to be hidden while the capture is taken and
    /// found again afterwards.
    /// </summary>
    static readonly string[] Corners = { "BottomRight_Anchor", "ButtonMap", "TopLeft_Buttons" };

    /// <summary>
    /// Makes an object carrying a RectTransform so the cast is valid, and returns that transform.
    /// </summary>
    static RectTransform Rt(string name, Transform parent) { return (RectTransform)Make(name, parent, typeof(RectTransform)).transform; }
    static T Add<T>(string name, Transform parent) where T : Component { return Rt(name, parent).gameObject.AddComponent<T>(); }
    static SpriteRenderer Sr(string name, Transform parent) { return Make(name, parent).AddComponent<SpriteRenderer>(); }
    /// <summary>
    /// Turns a configured scene object into a prefab; the UI later instantiates the pop-ups from
    /// these, and Pop finds the clones under ui.
    /// </summary>
    static Transform Prefab(Component c) { return Engine.MakePrefab(c.gameObject).transform; }
    static bool On(Component c) { return c.gameObject.activeSelf; }
    static Sprite Cached(string path) { return BasePageManager.cacheSprite[path]; }
    /// <summary>
    /// Sprite of figure slot "people" + i on backdrop bg; null means the slot is empty.
    /// </summary>
    Sprite Slot(int bg, int i) { return scene.bgs[bg].Find("people" + i).GetComponent<SpriteRenderer>().sprite; }
    /// <summary>
    /// Only finds pop-ups that were parented somewhere under the UI object.
    /// </summary>
    T Pop<T>() { return ui.GetComponentInChildren<T>(); }
    static string Last { get { return Engine.Played.Last(); } }
    /// <summary>
    /// Toggles the effect-button fan and then runs the given time, so a fact can look at a tween
    /// midway or after it ends.
    /// </summary>
    void Fan(float run) { ui.ShowOrHideParticleBtns(); Run(run); }
    /// <summary>
    /// Checks that exactly one backdrop is active; 1 - bg only works because there are two
    /// backdrops.
    /// </summary>
    void Shows(int bg) { Assert.True(On(scene.bgs[bg]) && !On(scene.bgs[1 - bg])); }

    /// <summary>
    /// dress adds a dressed model handed over through sharedData; run is the time run after setup,
    /// and 0 lets a fact change state before any time passes.
    /// </summary>
    void Stage(bool dress = false, float run = 0.1f)
    {
        var scope = Engine.Deferred();
        var canvas = Rt("Canvas", null);
        canvas.sizeDelta = new Vector2(1024, 768);
        foreach (var n in Corners) Make(n, canvas);
        // The overlay that the first fact expects to exist right after Stage and to be gone once
        // the preload ends.
        Loading("[SceneLoading2]");
        var m = Make("Manager").AddComponent<ShowPageManager>();
        // Only these five paths are preloaded, so Cached can only look up these keys in the facts.
        m.preLoadTextures = new[] { "Makeup/hair_style/1.png", "Dress/dress/1.png", "Dress/shoes/1.png", "Show/people_1.png", "Show/people_2.png" }
            .Select(p => new BasePageManager.Asset { path = p }).ToArray();
        var stage = Make("Stage").transform;
        // With the stage at scale 2 and the model at local (1, 2), the model's world position is
        // (2, 4), which the dressed fact expects the dressed model to take.
        stage.localScale = Vector3.one * 2;
        m.modelController = model = Make("Model", stage, typeof(AudioSource)).AddComponent<ShowPageModelController>();
        model.transform.localPosition = new Vector3(1, 2, 0); model.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        model.hairStyle = Sr("Hair", model.transform); model.dress = Sr("Dress", model.transform); model.shoe = Sr("Shoe", model.transform);
        m.sceneController = scene = Make("Scene").AddComponent<ShowPageSceneController>();
        scene.particles = new[] { 1, 2 }.Select(i => Make("Effect" + i, scene.transform).AddComponent<ParticleSystem>()).ToArray();
        // The effects start inactive, so the toggle fact can see that switching one on enables it.
        foreach (var p in scene.particles) p.gameObject.SetActive(false);
        // Each backdrop gets two figure slots, people1 and people2, which Slot reads.
        scene.bgs = new[] { 0, 1 }.Select(i => { var b = Make("Bg" + i, scene.transform).transform; Sr("people1", b); Sr("people2", b); return b; }).ToArray();
        scene.showPeopleParticlePrefab = Prefab(Make("Sparkle").transform);
        m.uiController = ui = Add<ShowPageUIController>("UI", canvas);
        ui.mask = Add<Image>("Mask", ui.transform);
        toggles = new[] { 1, 2 }.Select(i => Add<Toggle>("Toggle" + i, ui.transform)).ToArray();
        ui.particleBtns = toggles.Select(t => (RectTransform)t.transform).ToArray();
        // Every value change, on or off, calls ToggleParticle with that toggle, so setting isOn in
        // a fact drives the scene.
        foreach (var t in toggles) t.onValueChanged.AddListener(v => scene.ToggleParticle(t));
        // These are the unfolded positions; the fold fact expects button 1 at x 0 right after
        // Stage and back at x 200 once unfolded.
        ui.particleBtns[0].anchoredPosition = new Vector2(100, 5); ui.particleBtns[1].anchoredPosition = new Vector2(200, 5);

        var bg = Add<ShowPageBgSelectPopUp>("BgPop", null);
        bg.mask = Add<Image>("Mask", bg.transform);
        bg.container = Rt("Box", bg.transform);
        bg.bottles = new[] { 0, 1, 2 }.Select(i => Rt("B" + i, bg.container)).ToArray();
        // Bottle 1 is offset so the backdrop-picker fact can check that the burst moves to the
        // picked bottle.
        bg.bottles[1].localPosition = new Vector3(10, 3, 0);
        bg.particle = Make("Burst", bg.transform).AddComponent<ParticleSystem>();
        ui.bgSelectPopPrefab = Prefab(bg);
        var pp = Add<ShowPagePeopleSelectPopUp>("PeoplePop", null);
        pp.mask = Add<Image>("Mask", pp.transform);
        pp.btnClose = Add<Image>("Close", pp.transform);
        pp.container = Rt("Box", pp.transform);
        pp.people = new[] { 0, 1 }.Select(i => Rt("P" + i, pp.container)).ToArray();
        ui.peopleSelectPopPrefab = Prefab(pp);
        var sp = Add<ScreenShotPopUP>("ShotPop", null);
        sp.pic = Add<RawImage>("Pic", sp.transform);
        sp.pic.rectTransform.sizeDelta = new Vector2(400, 400);
        ui.screenshotPopPrefab = Prefab(sp);
        if (dress)
        {
            dressed = Make("Dressed", null, typeof(AudioSource)).AddComponent<DressModelController>();
            foreach (var n in new[] { "Hair_Style", "Head_Wear", "Earings", "Necklace" }) Sr(n, dressed.transform);
            dressed.dress = Sr("Dress", dressed.transform); dressed.shoe = Sr("Shoe", dressed.transform);
            // The fact that uses this expects the manager to consume the entry, leaving sharedData
            // empty.
            BasePageManager.sharedData["model"] = dressed.gameObject;
        }
        // The scope is closed before Run, so every reference above is assigned before time starts.
        scope.Dispose();
        Run(run);
    }

    [Fact]
    public void PlaceholderGetsDefaultsLeadInAndRandomLinesAfterThePreloadAndTheOverlayGoes()
    {
        // Run 0 lets the fact set a hair sprite before the preload finishes; the asserts expect
        // that sprite kept while dress and shoe get the cached sprites.
        Stage(false, 0);
        var kept = model.hairStyle.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        Run(0.1f);
        Shows(0);
        Assert.Same(kept, model.hairStyle.sprite);
        Assert.Same(Cached("Dress/dress/1.png"), model.dress.sprite);
        Assert.Same(Cached("Dress/shoes/1.png"), model.shoe.sprite);
        Assert.NotNull(GameObject.Find("[SceneLoading2]"));
        // Ten calls during the lead-in add nothing: only the lead-in line is recorded.
        for (int i = 0; i < 10; i++) model.PlayRandomSound();
        Assert.Equal(new[] { "ShowPage/photo_leadinline" }, Engine.Played);
        Run(1f);
        Assert.Null(GameObject.Find("[SceneLoading2]"));
        // A fixed seed keeps the random voice choice repeatable; 40 calls 1.05 s apart are
        // expected to play between 12 and 28 lines, so not every call plays one.
        Random.InitState(8);
        for (int i = 0; i < 40; i++, Run(1.05f)) model.PlayRandomSound();
        // Skip(1) passes over the lead-in line, which is always first.
        Assert.All(Engine.Played.Skip(1), p => Assert.StartsWith("Model/", p));
        Assert.InRange(Engine.Played.Count, 12, 28);
    }

    [Fact]
    public void DressedModelTakesThePlaceholdersPlaceVoiceAndSetUp()
    {
        Stage(true);
        Assert.Equal("Stage", dressed.transform.parent.name);
        // World (2, 4) is the stage scale 2 applied to the placeholder's local (1, 2); the local
        // scale is copied from the placeholder.
        Assert.Equal(new[] { new Vector3(2, 4, 0), new Vector3(0.5f, 0.5f, 1) }, new[] { dressed.transform.position, dressed.transform.localScale });
        Assert.True(dressed.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("ShowPage/photo_leadinline", Engine.Played[0]);
        Assert.Same(Cached("Dress/dress/1.png"), dressed.dress.sprite);
        Assert.Empty(BasePageManager.sharedData);
        // Unity's bool conversion is false for a destroyed object, so this checks the placeholder
        // was destroyed.
        Assert.False(model);
    }

    [Fact]
    public void EffectsToggleAndBackdropsAndFiguresSwitch()
    {
        // Set before Stage so the manager starts on backdrop 1 and removes the key.
        BasePageManager.sharedData["bgindex"] = 1;
        Stage(false, 0);
        Engine.Step();
        Assert.Empty(BasePageManager.sharedData);
        Shows(1);
        Run(0.1f);
        var p = scene.particles[1];
        toggles[1].isOn = true;
        Assert.True(On(p) && p.isPlaying && !On(scene.particles[0]));
        Assert.Contains("UI/magic", Engine.Played);
        toggles[1].isOn = false;
        Assert.False(On(p) || p.isPlaying);
        Assert.Equal("UI/button_common2", Last);

        // Filling slot 2 uses the cached figure sprite and adds a Sparkle clone under it;
        // ShowPeople(0) then empties both slots.
        scene.ShowPeople(2);
        Assert.Same(Cached("Show/people_2.png"), Slot(1, 2));
        Assert.Equal("Sparkle(Clone)", scene.bgs[1].Find("people2").GetChild(0).name);
        scene.ShowPeople(0);
        Assert.Null(Slot(1, 2) ?? Slot(1, 1));
        scene.ShowPeople(1);
        // With effect 0 on and the buttons shown, switching backdrop is expected to clear the
        // figure, stop the effect, reset the toggle and hide its button.
        toggles[0].isOn = true;
        ui.ShowOrHideParticleBtns();
        scene.ShowBg(0);
        Assert.Equal("UI/button1", Last);
        Assert.Null(Slot(1, 1));
        Shows(0);
        Assert.False(On(scene.particles[0]) || toggles[0].isOn || On(toggles[0]));
    }

    [Fact]
    public void EffectButtonsFoldUnfoldAndResetAndTheMaskFlashes()
    {
        Stage();
        var b = ui.particleBtns[1];
        // Stage leaves the buttons folded at x 0 and hidden.
        Assert.Equal(new Vector2(0, 5), b.anchoredPosition);
        Assert.False(On(b) || On(ui.mask));
        // Opening for 0.35 s reaches x 200; folding for 0.15 s still leaves the button active,
        // reopening ends past 199.9, and folding for 0.35 s hides it at x 0.
        Fan(0.35f);
        Assert.Equal(200, b.anchoredPosition.x, 3);
        Fan(0.15f);
        Assert.True(On(b));
        Fan(0.4f);
        Assert.True(On(b) && b.anchoredPosition.x > 199.9f);
        Fan(0.35f);
        Assert.False(On(b) || b.anchoredPosition.x > 0.01f);
        ui.ShowOrHideParticleBtns();
        toggles[1].isOn = true;
        Run(0.1f);
        // The reset is expected to switch the toggle off and fold the buttons back to (0, 5).
        ui.SetParticleBtnsDefault();
        Run(0.4f);
        Assert.False(toggles[1].isOn || On(b));
        Assert.Equal(new Vector2(0, 5), b.anchoredPosition);

        // Traced here: at 0.1 s the mask is part way in, at 0.4 s fully white, at 0.6 s fading,
        // and at 0.75 s inactive.
        ui.ShowMask(0.2f, 0.3f);
        Run(0.1f);
        Assert.InRange(ui.mask.color.a, 0.2f, 0.9f);
        Run(0.3f);
        Assert.Equal(Color.white, ui.mask.color);
        Run(0.2f);
        Assert.InRange(ui.mask.color.a, 0.1f, 0.9f);
        Run(0.15f);
        Assert.False(On(ui.mask));
    }

    [Fact]
    public void PickersShowTheBackdropOrFigurePickedOnceAndCloseWithoutAPick()
    {
        Stage();
        int got = -1;
        ui.OnClickBgSelectButton();
        var pop = Pop<ShowPageBgSelectPopUp>();
        pop.OnCallBack += i => got = i;
        Run(0.3f);
        // Closing without a pick never fires the callback and destroys the pop-up.
        pop.OnClickClose();
        Run(1f);
        Assert.False(pop);
        Assert.Equal(-1, got);

        ui.OnClickBgSelectButton();
        pop = Pop<ShowPageBgSelectPopUp>();
        pop.OnCallBack += i => got = i;
        Run(1f);
        Assert.True(pop.container.localScale == Vector3.one && pop.bottles[2].localScale == Vector3.one && pop.mask.color.a > 0.49f);
        Assert.Contains("UI/button2", Engine.Played);
        // Only the first pick counts: bottle 2 is ignored, and closing afterwards still delivers 1
        // just over a second later.
        pop.OnClickBottle(1);
        pop.OnClickBottle(2);
        pop.OnClickClose();
        Assert.Equal("Tools/magic", Last);
        Assert.True(pop.particle.isPlaying);
        // The burst is moved to the bottle that was picked.
        Assert.Equal(pop.bottles[1].position, pop.particle.transform.position);
        Run(0.55f);
        Assert.True(On(ui.mask) && got == -1);
        Run(0.5f);
        Assert.Equal(1, got);
        Shows(1);
        Run(0.5f);
        Assert.False(pop);

        ui.OnClickPeopleSelectButton();
        var fig = Pop<ShowPagePeopleSelectPopUp>();
        // Expected position of the close button on the 1024 x 768 canvas set up in Stage.
        Assert.Equal(new Vector2(462, 334), fig.btnClose.rectTransform.anchoredPosition);
        Run(1.6f);
        // The picked figure is expected in slot 2 after between 1.2 and 1.3 s, with the pop-up
        // gone.
        fig.OnClickPeople(2);
        Run(1.2f);
        Assert.Null(Slot(1, 2));
        Run(0.1f);
        Assert.NotNull(Slot(1, 2));
        Assert.False(fig);

        ui.OnClickPeopleSelectButton();
        fig = Pop<ShowPagePeopleSelectPopUp>();
        Run(1f);
        // After this round, closed without a pick, slot 2, filled by the earlier pick, is expected
        // to be empty.
        fig.OnClickClose();
        Run(1.3f);
        Assert.False(fig);
        Assert.Null(Slot(1, 2));
    }

    [Theory]
    [InlineData(200, 100, 800, 400)]
    [InlineData(100, 200, 400, 800)]
    public void SnapshotHidesCornersCapturesShowsSavesSendsAndCloses(int w, int h, float pw, float ph)
    {
        string file = Path.Combine(Application.persistentDataPath, "screenshot.png");
        // Deleting first makes the later ReadAllBytes prove that this run wrote the file.
        File.Delete(file);
        Stage();
        Screen.SetResolution(w, h, true);
        ui.OnClickCamera();
        var pop = Pop<ScreenShotPopUP>();
        // The first step takes the capture with the corners hidden; the next step brings them back
        // and opens the pop-up at scale 0.
        Engine.Step();
        Assert.DoesNotContain(Corners, n => GameObject.Find("/Canvas/" + n));
        var png = new Texture2D(1, 1);
        Assert.True(png.LoadImage(ScreenShot.imgBytes) && png.width == w && png.height == h);
        Engine.Step();
        Assert.All(Corners, n => Assert.NotNull(GameObject.Find("/Canvas/" + n)));
        Assert.True(On(ui.mask));
        Assert.Equal(Vector3.zero, pop.transform.localScale);
        Run(0.5f);
        Assert.Equal(Vector3.one, pop.transform.localScale);
        var tex = pop.pic.texture;
        Assert.Equal(new Vector2(pw, ph), pop.pic.rectTransform.sizeDelta);
        Run(0.1f);
        Assert.Equal(ScreenShot.imgBytes, File.ReadAllBytes(file));
        pop.OnClickEmail();
        ScreenShot.SetGameObject("Receiver");
        // Saving to the album, sending email and setting the receiver each make one Android call,
        // in this order, each with a single argument.
        Assert.Equal(new[] { "screenshotWriteToAlbum " + file, "sendEmail " + file, "setGameObject Receiver" }, Engine.AndroidCalls.Select(c => c.Key + " " + c.Value.Single()));
        pop.OnClickClose();
        Run(0.05f);
        // Closing destroys both the pop-up and its texture and clears the captured bytes.
        Assert.False(pop || tex);
        Assert.Null(ScreenShot.imgBytes);
        // Once the bytes are cleared, SendEmail adds no call, and neither does SetGameObject on
        // iPhone, so the count stays at 3.
        ScreenShot.SendEmail();
        Application.platform = RuntimePlatform.IPhonePlayer;
        ScreenShot.SetGameObject("Receiver");
        Assert.Equal(3, Engine.AndroidCalls.Count);
    }
}
