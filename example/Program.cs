// The start: does the host's part of the player. It registers the launch scene and the home page,
// as the engine would load them from the build, steps a few seconds of frames and prints what
// happened.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main()
    {
        Engine.Reset();
        GameObject panel = null;
        Engine.RegisterScene("LaunchPage", 0, () =>
        {
            new GameObject("GlobalManager").AddComponent<GlobalManager>();
            new GameObject("SDKManager").AddComponent<SDKManager>();
            var cover = new GameObject("SceneLoading", typeof(RectTransform), typeof(CanvasGroup));
            var loading = cover.AddComponent<SceneLoading>();
            loading.group = cover.GetComponent<CanvasGroup>();
            loading.nextScene = "HomePage";
            cover.SetActive(false);
            new GameObject("LanchPage").AddComponent<LanchPageViewController>().sceneLoading = loading;
        });
        Engine.RegisterScene("HomePage", 1, () =>
        {
            new GameObject("HomePage").AddComponent<HomePageManager>().bgMusic = AudioClip.Create("home_bg", 44100 * 30, 2, 44100, false);
            panel = new GameObject("TiaoKuanPanel", typeof(RectTransform));
            new GameObject("TiaoKuan").AddComponent<TiaoKuan>().panl = panel;
        });

        Engine.LoadScene("LaunchPage");
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        Engine.Run(5f);
        Console.WriteLine("Scene after 5 s: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("Music: " + string.Join(", ", Engine.Played));
        Console.WriteLine("Consent panel shown: " + (panel && panel.activeSelf));
        if (Engine.Error != null) throw Engine.Error;
    }
}
