using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShowPageTests : GameTest
{
    ShowPageModelController model; ShowPageSceneController scene; ShowPageUIController ui; DressModelController dressed;
    Toggle[] toggles;
    static readonly string[] Corners = { "BottomRight_Anchor", "ButtonMap", "TopLeft_Buttons" };

    static T Add<T>(string name, Transform parent) where T : Component { return Make(name, parent, typeof(RectTransform)).AddComponent<T>(); }
    static SpriteRenderer Sr(string name, Transform parent) { return Make(name, parent).AddComponent<SpriteRenderer>(); }
    static Transform Prefab(Component c) { return Engine.MakePrefab(c.gameObject).transform; }
    Sprite Slot(int bg, int i) { return scene.bgs[bg].Find("people" + i).GetComponent<SpriteRenderer>().sprite; }

    void Stage(bool dress = false, object bgindex = null)
    {
        if (bgindex != null) BasePageManager.sharedData["bgindex"] = bgindex;
        using (Engine.Deferred())
        {
            var canvas = Make("Canvas", null, typeof(RectTransform)).transform;
            ((RectTransform)canvas).sizeDelta = new Vector2(1024, 768);
            foreach (var n in Corners) Make(n, canvas);
            Loading("[SceneLoading2]");
            var m = Make("Manager").AddComponent<ShowPageManager>();
            m.preLoadTextures = new[] { "Makeup/hair_style/1.png", "Dress/dress/1.png", "Dress/shoes/1.png", "Show/people_1.png", "Show/people_2.png" }
                .Select(p => new BasePageManager.Asset { path = p }).ToArray();
            var stage = Make("Stage").transform;
            stage.localScale = Vector3.one * 2;
            m.modelController = model = Make("Model", stage, typeof(AudioSource)).AddComponent<ShowPageModelController>();
            model.transform.localPosition = new Vector3(1, 2, 0);
            model.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            model.hairStyle = Sr("Hair", model.transform); model.dress = Sr("Dress", model.transform); model.shoe = Sr("Shoe", model.transform);
            m.sceneController = scene = Make("Scene").AddComponent<ShowPageSceneController>();
            scene.particles = new[] { 1, 2 }.Select(i => Make("Effect" + i, scene.transform).AddComponent<ParticleSystem>()).ToArray();
            foreach (var p in scene.particles) p.gameObject.SetActive(false);
            scene.bgs = new[] { 0, 1 }.Select(i => { var b = Make("Bg" + i, scene.transform).transform; Sr("people1", b); Sr("people2", b); return b; }).ToArray();
            scene.showPeopleParticlePrefab = Prefab(Make("Sparkle").transform);
            m.uiController = ui = Add<ShowPageUIController>("UI", canvas);
            ui.mask = Add<Image>("Mask", ui.transform);
            toggles = new[] { 1, 2 }.Select(i => Add<Toggle>("Toggle" + i, ui.transform)).ToArray();
            ui.particleBtns = toggles.Select((t, i) => { var r = (RectTransform)t.transform; r.anchoredPosition = new Vector2(100 + 100 * i, 5); return r; }).ToArray();
            foreach (var t in toggles) { var tt = t; t.onValueChanged.AddListener(v => scene.ToggleParticle(tt)); }

            var bg = Add<ShowPageBgSelectPopUp>("BgPop", null);
            bg.mask = Add<Image>("Mask", bg.transform);
            bg.container = (RectTransform)Make("Box", bg.transform, typeof(RectTransform)).transform;
            bg.bottles = new[] { 0, 1, 2 }.Select(i => { var t = Make("B" + i, bg.container).transform; t.localPosition = new Vector3(10 * i, 3, 0); return t; }).ToArray();
            bg.particle = Make("Burst", bg.transform).AddComponent<ParticleSystem>();
            ui.bgSelectPopPrefab = Prefab(bg);
            var pp = Add<ShowPagePeopleSelectPopUp>("PeoplePop", null);
            pp.mask = Add<Image>("Mask", pp.transform);
            pp.btnClose = Add<Image>("Close", pp.transform);
            pp.container = (RectTransform)Make("Box", pp.transform, typeof(RectTransform)).transform;
            pp.people = new[] { 0, 1 }.Select(i => Make("P" + i, pp.container).transform).ToArray();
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
                BasePageManager.sharedData["model"] = dressed.gameObject;
            }
        }
    }

    [Fact]
    public void PlaceholderGetsDefaultsAndLeadInAfterThePreloadAndTheOverlayGoes()
    {
        Stage();
        var kept = model.hairStyle.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        Engine.Step();
        Assert.Null(model.dress.sprite);
        Run(0.1f);
        Assert.Same(kept, model.hairStyle.sprite);
        Assert.Same(BasePageManager.cacheSprite["Dress/dress/1.png"], model.dress.sprite);
        Assert.Same(BasePageManager.cacheSprite["Dress/shoes/1.png"], model.shoe.sprite);
        Assert.True(model.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(new[] { "ShowPage/photo_leadinline" }, Engine.Played);
        Assert.True(scene.bgs[0].gameObject.activeSelf && !scene.bgs[1].gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("[SceneLoading2]"));
        Run(0.6f);
        Assert.Null(GameObject.Find("[SceneLoading2]"));
    }

    [Fact]
    public void DressedModelTakesThePlaceholdersPlaceVoiceAndSetUp()
    {
        Stage(true);
        BasePageManager.sharedData["other"] = 1;
        Run(0.1f);
        Assert.Equal("Stage", dressed.transform.parent.name);
        Assert.Equal(new Vector3(2, 4, 0), dressed.transform.position);
        Assert.Equal(new Vector3(0.5f, 0.5f, 1), dressed.transform.localScale);
        Assert.True(dressed.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("ShowPage/photo_leadinline", Engine.Played[0]);
        Assert.Same(BasePageManager.cacheSprite["Makeup/hair_style/1.png"], dressed.transform.Find("Hair_Style").GetComponent<SpriteRenderer>().sprite);
        Assert.Same(BasePageManager.cacheSprite["Dress/dress/1.png"], dressed.dress.sprite);
        Assert.Empty(BasePageManager.sharedData);
        Assert.False(model);
    }

    static readonly string[] Lines = { "so_different_now", "nice", "it_looks_so_good_on_me", "aha_i_like_lt", "this_is_just_wonderful", "cool", "so_pretty", "wow_look_at_me" };

    [Fact]
    public void RandomVoiceLinesWaitForTheModelAndSomeCallsStaySilent()
    {
        Stage();
        Run(0.1f);
        for (int i = 0; i < 10; i++) model.PlayRandomSound();
        Assert.Single(Engine.Played);
        Run(1f);
        int silent = 0;
        for (int i = 0; i < 40; i++)
        {
            int n = Engine.Played.Count;
            model.PlayRandomSound();
            silent += Engine.Played.Count == n ? 1 : 0;
            Run(1.05f);
        }
        Assert.All(Engine.Played.Skip(1), p => Assert.Contains(p.Substring(6), Lines));
        Assert.InRange(silent, 1, 39);
    }

    [Fact]
    public void EffectsToggleAndBackdropsAndFiguresSwitch()
    {
        Stage(false, 1);
        Engine.Step();
        Assert.False(BasePageManager.sharedData.ContainsKey("bgindex"));
        Assert.True(scene.bgs[1].gameObject.activeSelf && !scene.bgs[0].gameObject.activeSelf);
        Run(0.1f);
        var p = scene.particles[1];
        toggles[1].isOn = true;
        Assert.True(p.gameObject.activeSelf && p.isPlaying && !scene.particles[0].gameObject.activeSelf);
        Assert.Contains("UI/magic", Engine.Played);
        toggles[1].isOn = false;
        Assert.False(p.gameObject.activeSelf || p.isPlaying);
        Assert.Equal("UI/button_common2", Engine.Played.Last());

        scene.ShowPeople(2);
        Assert.Same(BasePageManager.cacheSprite["Show/people_2.png"], Slot(1, 2));
        Assert.Equal("Sparkle(Clone)", scene.bgs[1].Find("people2").GetChild(0).name);
        Assert.Equal("UI/magic", Engine.Played.Last());
        scene.ShowPeople(0);
        Assert.Null(Slot(1, 2));
        Assert.Null(Slot(1, 1));
        scene.ShowPeople(1);
        toggles[0].isOn = true;
        ui.ShowOrHideParticleBtns();
        scene.ShowBg(0);
        Assert.Equal("UI/button1", Engine.Played.Last());
        Assert.Null(Slot(1, 1));
        Assert.True(scene.bgs[0].gameObject.activeSelf && !scene.bgs[1].gameObject.activeSelf);
        Assert.False(scene.particles[0].gameObject.activeSelf || toggles[0].isOn || toggles[0].gameObject.activeSelf);
    }

    [Fact]
    public void EffectButtonsFoldUnfoldAndResetAndTheMaskFlashes()
    {
        Stage();
        Engine.Step();
        var b = ui.particleBtns[1];
        Assert.Equal(new Vector2(0, 5), b.anchoredPosition);
        Assert.False(b.gameObject.activeSelf || ui.mask.gameObject.activeSelf);
        ui.ShowOrHideParticleBtns();
        Run(0.35f);
        Assert.Equal(200, b.anchoredPosition.x, 3);
        Assert.Equal(100, ui.particleBtns[0].anchoredPosition.x, 3);
        ui.ShowOrHideParticleBtns();
        Run(0.15f);
        Assert.True(b.gameObject.activeSelf);
        ui.ShowOrHideParticleBtns();
        Run(0.4f);
        Assert.True(b.gameObject.activeSelf);
        Assert.Equal(200, b.anchoredPosition.x, 3);
        ui.ShowOrHideParticleBtns();
        Run(0.35f);
        Assert.Equal(0, b.anchoredPosition.x, 3);
        Assert.False(b.gameObject.activeSelf);
        ui.ShowOrHideParticleBtns();
        toggles[1].isOn = true;
        Run(0.1f);
        ui.SetParticleBtnsDefault();
        Run(0.4f);
        Assert.False(toggles[1].isOn || b.gameObject.activeSelf);
        Assert.Equal(new Vector2(0, 5), b.anchoredPosition);

        ui.ShowMask(0.2f, 0.3f);
        Run(0.1f);
        Assert.InRange(ui.mask.color.a, 0.2f, 0.9f);
        Run(0.3f);
        Assert.Equal(Color.white, ui.mask.color);
        Run(0.2f);
        Assert.InRange(ui.mask.color.a, 0.1f, 0.9f);
        Assert.True(ui.mask.gameObject.activeSelf);
        Run(0.15f);
        Assert.False(ui.mask.gameObject.activeSelf);
    }

    [Fact]
    public void BackdropPickerBurstsFlashesShowsThePickAndIgnoresLaterClicks()
    {
        Stage();
        Run(0.1f);
        int got = -1;
        ui.OnClickBgSelectButton();
        var pop = ui.GetComponentInChildren<ShowPageBgSelectPopUp>();
        pop.OnCallBack += i => got = i;
        Run(0.3f);
        pop.OnClickClose();
        Run(1f);
        Assert.False(pop);
        Assert.Equal(-1, got);

        ui.OnClickBgSelectButton();
        pop = ui.GetComponentInChildren<ShowPageBgSelectPopUp>();
        pop.OnCallBack += i => got = i;
        Run(1f);
        Assert.Equal(Vector3.one, pop.container.localScale);
        Assert.Equal(Vector3.one, pop.bottles[2].localScale);
        Assert.Equal(0.5f, pop.mask.color.a, 3);
        Assert.Contains("UI/button2", Engine.Played);
        pop.OnClickBottle(1);
        pop.OnClickBottle(2);
        pop.OnClickClose();
        Assert.Equal("Tools/magic", Engine.Played.Last());
        Assert.True(pop.particle.isPlaying);
        Assert.Equal(pop.bottles[1].position, pop.particle.transform.position);
        Run(0.55f);
        Assert.True(ui.mask.gameObject.activeSelf);
        Assert.Equal(-1, got);
        Run(0.5f);
        Assert.Equal(1, got);
        Assert.True(scene.bgs[1].gameObject.activeSelf && !scene.bgs[0].gameObject.activeSelf);
        Run(0.5f);
        Assert.False(pop);
    }

    [Fact]
    public void FigurePickerCallsBackOnceClosedWithThePickOrZero()
    {
        Stage();
        Run(0.1f);
        ui.OnClickPeopleSelectButton();
        var pop = ui.GetComponentInChildren<ShowPagePeopleSelectPopUp>();
        Assert.Equal(new Vector2(462, 334), pop.btnClose.rectTransform.anchoredPosition);
        Run(1.6f);
        Assert.Equal(Vector3.one, pop.btnClose.transform.localScale);
        pop.OnClickPeople(2);
        Run(1.2f);
        Assert.Null(Slot(0, 2));
        Run(0.1f);
        Assert.NotNull(Slot(0, 2));
        Assert.False(pop);

        ui.OnClickPeopleSelectButton();
        pop = ui.GetComponentInChildren<ShowPagePeopleSelectPopUp>();
        Run(1f);
        pop.OnClickClose();
        Run(1.3f);
        Assert.False(pop);
        Assert.Null(Slot(0, 2));
    }

    [Theory]
    [InlineData(200, 100, 800, 400)]
    [InlineData(100, 200, 400, 800)]
    public void SnapshotHidesCornersCapturesShowsSavesSendsAndCloses(int w, int h, float pw, float ph)
    {
        string file = Path.Combine(Application.persistentDataPath, "screenshot.png");
        File.Delete(file);
        Stage();
        Run(0.1f);
        Screen.SetResolution(w, h, true);
        ui.OnClickCamera();
        var pop = ui.GetComponentInChildren<ScreenShotPopUP>();
        Assert.Equal("UI/button_camera", Engine.Played.Last());
        Engine.Step();
        Assert.DoesNotContain(Corners, n => GameObject.Find("/Canvas/" + n));
        var png = new Texture2D(1, 1);
        png.LoadImage(ScreenShot.imgBytes);
        Assert.Equal(new[] { w, h }, new[] { png.width, png.height });
        Engine.Step();
        Assert.All(Corners, n => Assert.NotNull(GameObject.Find("/Canvas/" + n)));
        Assert.True(ui.mask.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, pop.transform.localScale);
        Run(0.5f);
        Assert.Equal(Vector3.one, pop.transform.localScale);
        var tex = pop.pic.texture;
        Assert.Equal(new[] { w, h }, new[] { tex.width, tex.height });
        Assert.Equal(new Vector2(pw, ph), pop.pic.rectTransform.sizeDelta);
        Assert.Empty(Engine.AndroidCalls);
        Run(0.1f);
        Assert.Equal(ScreenShot.imgBytes, File.ReadAllBytes(file));
        pop.OnClickEmail();
        ScreenShot.SetGameObject("Receiver");
        Assert.Equal(new[] { "screenshotWriteToAlbum", "sendEmail", "setGameObject" }, Engine.AndroidCalls.Select(c => c.Key));
        Assert.Equal(new object[] { file, file, "Receiver" }, Engine.AndroidCalls.Select(c => c.Value.Single()));
        pop.OnClickClose();
        Engine.Step();
        Assert.False(pop);
        Engine.Step();
        Assert.False(tex);
        Assert.Null(ScreenShot.imgBytes);
        ScreenShot.SendEmail();
        Application.platform = RuntimePlatform.IPhonePlayer;
        ScreenShot.SetGameObject("Receiver");
        Assert.Equal(3, Engine.AndroidCalls.Count);
    }
}
