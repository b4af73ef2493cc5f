/*
 * Tests the launch page's delayed loader and the next-page tool's overlay. Both drive the engine
 * clock with Run and check, in order, when the loader appears, when the target scene becomes
 * active and when the loader is gone. Scenes are registered with a builder that makes a named
 * marker object, so its presence shows that the load happened.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LaunchTests : GameTest
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LaunchShowsTheLoadingAfterTwoSecondsAndLoadsItsNextScene(bool loadedFade)
    {
        // HomePage is registered at index 1, and loading it builds an object named Home.
        Engine.RegisterScene("HomePage", 1, () => Make("Home"));
        SceneLoading loading;
        using (Engine.Deferred())
        {
            var go = Make("SceneLoading", null, typeof(RectTransform), typeof(CanvasGroup));
            loading = go.AddComponent<SceneLoading>();
            loading.group = go.GetComponent<CanvasGroup>();
            loading.nextScene = "HomePage";
            loading.loadedFade = loadedFade;
            // The loader starts inactive; the launch controller is expected to show it.
            go.SetActive(false);
            Make("Launch").AddComponent<LanchPageViewController>().sceneLoading = loading;
        }
        var events = new List<string>();
        loading.OnLoadStart += () => events.Add("start");
        loading.OnLoading += () => events.Add("loading");
        loading.OnLoadEnd += () => events.Add("end");

        // At 1.9 s the loader is still hidden, and by 2.4 s it is more than half visible.
        Run(1.9f);
        Assert.False(loading.gameObject.activeSelf);
        Run(0.5f);
        Assert.True(loading.group.alpha > 0.5f);
        // By 3.0 s HomePage is active and the launch object is gone. The loader itself has lived
        // through the load.
        Run(0.6f);
        Assert.Equal("HomePage", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Home"));
        Assert.Null(GameObject.Find("Launch"));
        Assert.True(loading);
        // Within one more second the loader is destroyed, having raised start, loading and end in
        // that order. Both loadedFade values must give the same results.
        Run(1f);
        Assert.False(loading);
        Assert.Equal(new[] { "start", "loading", "end" }, events);
    }

    [Fact]
    public void NextPageToolClickLoadsTheNamedSceneBehindTheOverlayAndRemovesIt()
    {
        Engine.RegisterScene("MapPage", 4, () => Make("Map"));
        NextPageTool tool;
        using (Engine.Deferred())
        {
            var view = Make("PageView", null, typeof(RectTransform)).AddComponent<PageView>();
            view.content = (RectTransform)Make("Content", view.transform, typeof(RectTransform)).transform;
            var page = Make("Page0", view.content, typeof(RectTransform));
            tool = Make("Next", page.transform, typeof(RectTransform)).AddComponent<NextPageTool>();
            tool.tool_default_Image = Make("default", tool.transform).AddComponent<Image>();
            tool.nextPageName = "MapPage";
        }
        Run(0.1f);
        // The click puts up an overlay named [SceneLoading2].
        Click(tool.gameObject);
        var loading = GameObject.Find("[SceneLoading2]").GetComponent<SceneLoading2>();
        bool removed = false;
        loading.OnRemoved += () => removed = true;
        // Half a second after the click the overlay is still transparent, and by 1.3 s it is
        // opaque.
        Run(0.5f);
        Assert.Equal(0f, loading.group.alpha);
        Run(0.8f);
        Assert.Equal(1f, loading.group.alpha);
        // At 2.8 s the map has not been built, and by 3.4 s MapPage is active.
        Run(1.5f);
        Assert.Null(GameObject.Find("Map"));
        Run(0.6f);
        Assert.Equal("MapPage", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("Map"));
        // By 4.0 s the overlay has raised OnRemoved and been destroyed.
        Run(0.6f);
        Assert.True(removed);
        Assert.False(loading);
    }
}
