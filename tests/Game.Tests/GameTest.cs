using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The game keeps static singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start for each test: an empty save folder, a fresh engine world and fresh singletons,
/// and the few host steps that the tests share (build objects, step frames, point and click).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "taco-truck-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        EngineHost.Reset();
        foreach (Type type in typeof(GameInstance).Assembly.GetTypes())
            type.GetField("_Instance", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }

    protected static T Make<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>An object built inactive, so its scripts wake only once its fields are set, as a scene loads.</summary>
    protected static T MakeInactive<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    protected static void Set(object component, string field, object value) => EngineHost.SetField(component, field, value);
    protected static T Get<T>(object component, string field) => EngineHost.GetField<T>(component, field);

    protected static void Frames(int count = 1) { for (int i = 0; i < count; i++) EngineHost.Step(1f / 30f); }
    protected static void Seconds(float seconds) => EngineHost.Run(seconds);

    protected static void Click(GameObject target)
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
    }

    protected static void PointerEnter(GameObject target) =>
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
    protected static void PointerExit(GameObject target) =>
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);

    protected static AnimationClip Clip(string name, float length = 0.5f) => new AnimationClip(name, length);

    protected static Animation Anim(GameObject go, params string[] clips)
    {
        Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        foreach (string clip in clips) animation.AddClip(Clip(clip), clip);
        return animation;
    }
}
