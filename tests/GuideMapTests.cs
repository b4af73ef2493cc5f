/*
 * Tests for the story intro, the guide ending, the map narrator, map buildings and page music.
 * Each test builds its objects by hand inside an Engine.Deferred block and wires their fields
 * there, before any time is run. It then advances the clock with Run in measured chunks and checks
 * state between them. Sounds are checked through Engine.Played and native calls through
 * Engine.AndroidCalls. Overlays are found by name and renamed once seen, so a later lookup finds
 * only overlays created since then.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GuideMapTests : GameTest
{
    /// <summary>
    /// The cast holds because Make adds RectTransform to the new object, which makes it the
    /// object's transform.
    /// </summary>
    static RectTransform Rt(Transform p = null) { return (RectTransform)Make("R", p, typeof(RectTransform)).transform; }
    static Image Img() { return Make("I").AddComponent<Image>(); }
    /// <summary>
    /// A sprite with no texture and an empty rect; here it serves only as a distinct reference for
    /// Assert.Same.
    /// </summary>
    static Sprite Spr() { return Sprite.Create(null, new Rect(), Vector2.zero); }
    /// <summary>
    /// Returns the first component of type T on a new object built from the given types.
    /// </summary>
    static T Get<T>(params Type[] t) { return Make("O", null, t).GetComponent<T>(); }
    /// <summary>
    /// Number of entries in Engine.Played equal to the given clip path.
    /// </summary>
    static int Count(string clip) { return Engine.Played.Count(c => c == clip); }
    /// <summary>
    /// Passes if any recorded native call has this key.
    /// </summary>
    static void Asked(string call) { Assert.Contains(Engine.AndroidCalls, c => c.Key == call); }
    /// <summary>
    /// Compares the anchored y to three decimal places.
    /// </summary>
    static void Y(RectTransform r, float y) { Assert.Equal(y, r.anchoredPosition.y, 3); }
    /// <summary>
    /// Presses the mouse at the screen point of a world position for one frame, then releases it at
    /// zero for one more. This needs the main camera that the GameTest constructor creates.
    /// </summary>
    static void Tap(Vector3 world)
    {
        Engine.SetMouse(Camera.main.WorldToScreenPoint(world), true); Engine.Step();
        Engine.SetMouse(Vector2.zero, false); Engine.Step();
    }
    // The last overlay put up, renamed so that a later one can be told apart.
    static SceneLoadingAdsController Overlay(string name = "SceneLoading2(Clone)")
    {
        var go = GameObject.Find(name);
        // Null when nothing has the name. A NotNull lookup followed by a Null lookup therefore
        // shows that exactly one overlay was put up.
        if (!go) return null;
        go.name = "seen";
        return go.GetComponent<SceneLoadingAdsController>();
    }

    [Theory, InlineData(false), InlineData(true)]
    public void StoryIntroPlaysTheThreeGuidesThenLoads(bool skip)
    {
        // Scene "Next" at index 2 builds an object named N when it loads.
        Engine.RegisterScene("Next", 2, () => Make("N"));
        // One controller type per guide animator, in guide order.
        var ctl = new[] { typeof(Guide1AnimController), typeof(Guide2AnimController), typeof(Guide3AnimController) };
        var a = new Animator[3];
        GuideViewController v;
        using (Engine.Deferred())
        {
            // The loader starts inactive with a one-second delay and targets "Next".
            var l = Get<SceneLoading>(typeof(CanvasGroup), typeof(SceneLoading));
            l.group = l.GetComponent<CanvasGroup>(); l.nextScene = "Next"; l.delay = 1;
            l.gameObject.SetActive(false);
            for (int i = 0; i < 3; i++) a[i] = Get<Animator>(typeof(Animator), ctl[i]);
            v = Make("V").AddComponent<GuideViewController>();
            v.guide1 = a[0].transform; v.guide2 = a[1].transform; v.guide3 = a[2].transform;
            v.dialog1 = Spr(); v.dialog2 = Spr(); v.dialog3 = Spr();
            v.bottomAnchor = Rt(); v.dialogImage = Img(); v.maskImg = Img(); v.loading = l;
        }
        // The banner is requested right after setup, before any time runs.
        Asked("showNativeBanner");
        // At 0.1 s only the first guide's object is active and every animator is still off.
        Run(0.1f);
        Assert.Equal(new[] { true, false, false }, a.Select(x => x.gameObject.activeSelf));
        Assert.DoesNotContain(a, x => x.enabled);
        // By 0.22 s the first guide's animator has been turned on.
        Run(0.12f);
        Assert.True(a[0].enabled);
        var d = new[] { v.dialog1, v.dialog2, v.dialog3 };
        // For each guide, showing the dialog brings that guide's sprite and raises the bottom
        // anchor to y 0 within 1.5 s. Hiding it lowers the anchor to -250 within 1 s.
        for (int i = 0; i < 3; i++)
        {
            a[i].SendMessage("OnGuideShowDialog");
            Run(1.5f);
            Assert.Same(d[i], v.dialogImage.sprite);
            Y(v.bottomAnchor, 0);
            a[i].SendMessage("OnGuideHideDialog");
            Run(1f);
            Y(v.bottomAnchor, -250);
            // With skip the loop ends at the first guide. Otherwise OnAnimOver advances to the
            // next guide, and the third one ends the loop.
            if (skip) v.OnClickSkip(); else a[i].SendMessage("OnAnimOver");
            if (i == 2 || skip) break;
            // At 0.8 s the current guide is hidden and the next one is shown with its animator
            // still off. At 1.56 s the mask is off and the next animator runs.
            Run(0.8f);
            Assert.True(!a[i].gameObject.activeSelf && a[i + 1].gameObject.activeSelf && !a[i + 1].enabled);
            Run(0.76f);
            Assert.True(!v.maskImg.enabled && a[i + 1].enabled);
        }
        // The button2 click sound plays only on the skip path.
        Assert.Equal(skip ? 1 : 0, Count("UI/button2"));
        // Skipping reaches the scene within 0.7 s. The full path needs 1.7 s after the last
        // OnAnimOver.
        Run(skip ? 0.7f : 1.7f);
        Assert.Equal("Next", SceneManager.GetActiveScene().name);
    }

    [Theory, InlineData(0), InlineData(2), InlineData(3)]
    public void GuideEndPutsUpOneOverlayToTheMap(int way)
    {
        // Way 0 plays the whole ending and way 2 skips it. Way 3 skips it too, but with an extra
        // loading object named Other made before setup.
        if (way == 3) Loading("Other");
        GameObject root;
        GuideOverViewController v;
        using (Engine.Deferred())
        {
            // The controller sits on the input layer, while the Root child carries the animator,
            // the layer controller and the tap collider.
            var layer = Make("GameLayer", null, typeof(SpriteLayerInputManager));
            root = Make("Root", layer.transform, typeof(Animator), typeof(GuideLayerController), typeof(BoxCollider2D));
            v = layer.AddComponent<GuideOverViewController>();
            v.dialog4 = Spr(); v.dialog5 = Spr(); v.dialog6 = Spr();
            v.bottomAnchor = Rt(); v.btnSkip = Rt(); v.dialogImage = Img();
            v.mirrorParticle = Get<ParticleSystem>(typeof(ParticleSystem));
        }
        Run(0.1f);
        Asked("showNativeBanner");
        // Way 2 gets exactly one overlay named [SceneLoading2] even after two skips, and way 3
        // gets none. In both ways the mirror particle stays off.
        if (way > 1)
        {
            v.OnClickSkip();
            v.OnClickSkip();
            root.SendMessage("ShowNextScene");
            Assert.Equal(way == 2, Overlay("[SceneLoading2]") != null);
            Assert.Null(Overlay("[SceneLoading2]"));
            Assert.False(v.mirrorParticle.isPlaying);
            return;
        }
        // ShowDialog3, 4 and 5 map to dialog4, 5 and 6. For example, at i = 0 the message
        // ShowDialog3 must show dialog4 after 2.3 s.
        for (int i = 0; i < 3; i++)
        {
            root.SendMessage("ShowDialog" + (i + 3));
            Run(2.3f);
            Assert.Same(new[] { v.dialog4, v.dialog5, v.dialog6 }[i], v.dialogImage.sprite);
            Y(v.bottomAnchor, 0);
        }
        // A tap on the collider at the origin before AnimOver leaves the particle off.
        Tap(Vector3.zero);
        Assert.False(v.mirrorParticle.isPlaying);
        // After AnimOver the bottom anchor drops to -250 within 0.75 s.
        root.SendMessage("AnimOver");
        Run(0.75f);
        Y(v.bottomAnchor, -250);
        // Within 0.5 s of the tap and the skip, the skip button shrinks to zero and the root
        // animator enters GuideLayerScaleBig. The particle is also playing and rotated past 1
        // degree.
        Tap(Vector3.zero);
        v.OnClickSkip();
        Run(0.5f);
        Assert.Equal(Vector3.zero, v.btnSkip.localScale);
        Assert.True(root.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("GuideLayerScaleBig"));
        Assert.True(v.mirrorParticle.isPlaying && v.mirrorParticle.transform.localEulerAngles.z > 1);
        // Over the whole test only these two clips were played, magic first.
        Assert.Equal(new[] { "GuidePage/magic", "UI/button2" }, Engine.Played);
        // Nothing has put up an overlay before ShowNextScene.
        Assert.Null(Overlay());
        root.SendMessage("ShowNextScene");
        Assert.Equal("MapPage", Overlay("[SceneLoading2]").nextScene);
        // The ending records guideOverScene in the shared data; the map test reads and clears this
        // key.
        Assert.Equal("guideOverScene", BasePageManager.sharedData["currentScene"]);
        // With a GuideOverPageManager present, a pause and resume now puts up no new clone
        // overlay.
        var g = Make("M").AddComponent<GuideOverPageManager>(); g.animators = new Animator[0]; g.animAudios = new AnimationAudios[0];
        Engine.SendPause(true); Engine.SendPause(false);
        Assert.Null(Overlay());
    }

    // Pauses, resumes twice; the sound (and animator) run again only once the one overlay is gone.
    static void PauseAndResume(AudioSource s, float at, Behaviour a = null)
    {
        Engine.SendPause(true);
        Run(1f);
        // The a && a.enabled check uses Unity's object truth test, so a null animator counts as
        // off.
        Assert.False(s.isPlaying || a && a.enabled);
        // Two resumes in a row must yield a single overlay. The first lookup renames it and the
        // second finds nothing.
        Engine.SendPause(false);
        Engine.SendPause(false);
        Assert.NotNull(Overlay());
        Assert.Null(Overlay());
        // Both the sound and the animator stay held at 2.9 s and run again by 3.1 s. Playback must
        // resume near where it paused, for example between 1.0 and 1.2 s for a sound paused at 1
        // s.
        Run(2.9f);
        Assert.False(s.isPlaying || a && a.enabled);
        Run(0.2f);
        Assert.True(s.isPlaying && (!a || a.enabled));
        Assert.InRange(s.time, at, at + 0.2f);
    }

    [Theory, InlineData(typeof(GuideController)), InlineData(typeof(GuideOverPageManager))]
    public void GuidePauseHoldsAnimatorsAndSoundsUntilTheOverlayGoes(Type type)
    {
        var a = Get<Animator>(typeof(Animator), typeof(AnimationAudios));
        var s = Make("S", a.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        // A ten-second clip, so it is still playing when it is checked about five seconds in.
        s.clip = AudioClip.Create("s", 441000, 1, 44100, false);
        // Dynamic, so that both manager types can have their animators and animAudios fields set
        // the same way.
        dynamic c = Make("C").AddComponent(type);
        c.animators = new[] { a };
        c.animAudios = a.GetComponents<AnimationAudios>();
        s.Play();
        Run(1f);
        PauseAndResume(s, 1f, a);
    }

    [Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3)]
    public void MapNarratorTalksPausesAndLeavesOnce(int way)
    {
        // Only way 2 lacks the guideOverScene marker; ways 0, 1 and 3 all set it.
        if (way != 2) BasePageManager.sharedData["currentScene"] = "guideOverScene";
        var u = Make("UI").AddComponent<MapPageUIController>();
        var b = (u.bottomAnchor = Rt()).gameObject;
        u.girl = Rt(u.bottomAnchor);
        u.girlAudio = u.girl.gameObject.AddComponent<AudioSource>();
        u.girlAudio.clip = AudioClip.Create("girl", 88200, 1, 44100, false);
        u.mask = Img(); u.btnSkip = Rt();
        Run(0.1f);
        Asked("showBanner");
        // The map controller removes the marker within 0.1 s.
        Assert.False(BasePageManager.sharedData.ContainsKey("currentScene"));
        // At 1.3 s the narrator's anchor stays active and the girl clip has played once. Without
        // the marker (way 2) the anchor is inactive and no clip plays.
        Run(1.2f);
        Assert.Equal(way != 2, b.activeSelf);
        Assert.Equal(way != 2 ? 1 : 0, Count("girl"));
        if (way == 2) return;
        Assert.Equal(-200f, u.girl.anchoredPosition.x, 3);
        // The girl clip is two seconds long. Pausing 0.7 s later should resume it between 0.7 and
        // 0.9 s.
        if (way == 3) { Run(0.7f); PauseAndResume(u.girlAudio, 0.7f); return; }
        // Way 1 skips twice in a row and gets one button2 sound. Way 0 skips once after the clip's
        // two seconds and gets no sound.
        if (way == 1) u.OnClickSkip(); else Run(2f);
        u.OnClickSkip();
        Assert.Equal(way, Count("UI/button2"));
        // 1.1 s later the mask is clear and the skip button is at zero scale. The anchor object
        // has been destroyed, which !b tests, and the girl sits at x -611.
        Run(1.1f);
        Assert.True(u.mask.color.a == 0 && u.btnSkip.localScale == Vector3.zero && !b);
        Assert.Equal(-611f, u.girl.anchoredPosition.x, 3);
    }

    [Fact]
    public void MapBuildingClickPutsUpTheOverlayToItsPage()
    {
        // The first four buildings map to a page in the same order. PlaceBuilding has no page and
        // opens the background picker instead.
        string[] names = { "BathBuilding", "FashionBuilding", "BeautyBuilding", "SpaBuilding", "PlaceBuilding" };
        string[] pages = { "BathPage", "DressPage", "MakeupPage", "SpaPage" };
        var b = new Transform[5];
        ParticleSystem magic;
        using (Engine.Deferred())
        {
            var c = Get<MapGameLayerController>(typeof(SpriteLayerInputManager), typeof(MapGameLayerController));
            for (int i = 0; i < 5; i++)
            {
                // Each building is a right triangle with unit legs at x = i - 2, so a point 0.2
                // right of and 0.2 above its position lies inside it.
                b[i] = Make(names[i], c.transform, typeof(PolygonCollider2D)).transform;
                b[i].position = new Vector3(i - 2, 0, 0);
                b[i].GetComponent<PolygonCollider2D>().points = new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1) };
            }
            c.magicParticle = magic = Get<ParticleSystem>(typeof(ParticleSystem));
            magic.gameObject.SetActive(false);
            Make("Canvas", null, typeof(RectTransform));
            var pop = Make("Pop", null, typeof(RectTransform)).AddComponent<ShowPageBgSelectPopUp>();
            pop.mask = Img(); pop.container = Rt();
            pop.bottles = new[] { Rt(), Rt() };
            pop.particle = Get<ParticleSystem>(typeof(ParticleSystem));
            c.bgSelectPopPrefab = Engine.MakePrefab(pop.gameObject).transform;
        }
        var on = new Vector3(0.2f, 0.2f);
        Run(0.1f);
        // A tap off every triangle hits nothing, and a tap while the pointer is over UI is
        // ignored.
        Tap(-on);
        Engine.PointerOverUI = true;
        Tap(b[0].position + on);
        Engine.PointerOverUI = false;
        Assert.Null(Overlay());
        Assert.False(magic.gameObject.activeSelf);
        for (int i = 0; i < 4; i++)
        {
            // The magic particle moves half a unit right of and above the tapped building.
            // Building 0 at x -2, for example, gives (-1.5, 0.5).
            Tap(b[i].position + on);
            Assert.True(magic.gameObject.activeSelf && magic.isPlaying);
            Assert.Equal(new Vector3(i - 1.5f, 0.5f), magic.transform.position);
            var o = Overlay();
            Assert.Equal(pages[i], o.nextScene);
            Assert.True(!o.isAutoRemoveLoading && o.GetComponent<SceneLoading2>().delay == 2);
            // Within 0.18 s the tapped building grows to 1.05.
            Run(0.18f);
            Assert.Equal(1.05f, b[i].localScale.x, 2);
            // Destroyed now, so the next lookup sees only the overlay from the next tap.
            UnityEngine.Object.DestroyImmediate(o.gameObject);
        }
        // The picker is instantiated under Canvas as Pop(Clone) rather than as an overlay.
        Tap(b[4].position + on);
        Assert.Null(Overlay());
        Run(1f);
        // Choosing bottle 1 stores bgindex 1 and, within 0.55 s, puts up an overlay to ShowPage.
        GameObject.Find("/Canvas/Pop(Clone)").GetComponent<ShowPageBgSelectPopUp>().OnClickBottle(1);
        Run(0.55f);
        Assert.Equal(1, BasePageManager.sharedData["bgindex"]);
        Assert.Equal("ShowPage", Overlay().nextScene);
        // Five magic sounds, one per building tap; the empty tap and the UI tap add none.
        Assert.Equal(5, Count("GuidePage/magic"));
    }

    [Theory, InlineData(typeof(HomePageManager)), InlineData(typeof(MapPageManager)), InlineData(typeof(GuideOverPageManager))]
    public void PageMusicStartsAfterATenth(Type type)
    {
        dynamic m = Make("M").AddComponent(type);
        m.bgMusic = AudioClip.Create("bg", 44100, 1, 44100, false);
        // Background music starts between 0.08 and 0.12 s.
        Run(0.08f);
        Assert.Equal(0, Count("bg"));
        Run(0.04f);
        Assert.Equal(1, Count("bg"));
    }
}
