// Shared test helper: a reset engine with a main camera, silent clips for every sound path, the
// loading overlay prefab, and pointer events sent as the EventSystem would.
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share this base. Its state is static, which is why the assembly disables parallel test
/// runs.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test instance starts from a reset engine, with the shared page data, the sprite and
    /// texture caches and the current tool all cleared.
    /// </summary>
    protected GameTest()
    {
        Engine.Reset();
        BasePageManager.sharedData.Clear();
        BasePageManager.cacheSprite.Clear();
        BasePageManager.cacheTexture2D.Clear();
        BaseTool.currentTool = null;
        // Each missing AudioClip resource becomes a one-second clip named after its path; any
        // other type comes back null.
        Engine.ResourceFallback = (path, type) => type == typeof(AudioClip) ? AudioClip.Create(path, 44100, 1, 44100, false) : null;
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        // Every test has a loading object named SceneLoading2 in its scene, registered as that
        // resource.
        Engine.RegisterResource("SceneLoading2", Loading("SceneLoading2"));
    }

    public void Dispose()
    {
        // A test fails on an error recorded by the engine even if all of its asserts passed.
        if (Engine.Error != null) throw Engine.Error;
    }

    protected static GameObject Loading(string name)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup)) { tag = "SceneLoading" };
        go.AddComponent<SceneLoading2>().group = go.GetComponent<CanvasGroup>();
        return go;
    }

    protected static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Passing false keeps the object's local position and scale as they were.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    protected static void Run(float seconds) { Engine.Run(seconds); }

    protected static PointerEventData Pointer(Vector2 press, Vector2 at, Vector2 delta, bool dragging = false)
    {
        return new PointerEventData(EventSystem.current) { pressPosition = press, position = at, delta = delta, dragging = dragging };
    }

    protected static void Send<T>(GameObject go, Action<T> call)
    {
        // Behaviour handlers get the call only if active and enabled; other handlers always get
        // it. The cast through object is needed because T is generic.
        foreach (var h in go.GetComponents<T>()) if (!(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled) call(h);
    }

    protected static void Click(GameObject go)
    {
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(Pointer(Vector2.zero, Vector2.zero, Vector2.zero)));
    }

    /// <summary>Drags from one screen point to another in steps, a frame apart.</summary>
    protected static void Drag(GameObject go, Vector2 from, Vector2 to, int steps = 5, bool release = true)
    {
        // Each step moves by d. From (512, 284) to (512, 404) in 5 steps, d is (0, 24): begin-drag
        // reports (512, 308) and the fifth step reaches (512, 404). With release false the drag
        // stays open.
        Vector2 d = (to - from) / steps;
        Send<IBeginDragHandler>(go, h => h.OnBeginDrag(Pointer(from, from + d, d, true)));
        for (int i = 1; i <= steps; i++)
        {
            var e = Pointer(from, from + d * i, d, true);
            Send<IDragHandler>(go, h => h.OnDrag(e));
            Engine.Step();
        }
        if (release) Send<IEndDragHandler>(go, h => h.OnEndDrag(Pointer(from, to, d, true)));
    }
}
