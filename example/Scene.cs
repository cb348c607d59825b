using System;
using UnityEngine;

/// <summary>
/// What the engine's editor and asset database would give the game: objects with their components
/// and serialized references, prefabs under Resources paths, and blank art where art is missing.
/// </summary>
public static class Scene
{
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0, float z = 0) => Obj(name, parent.transform, x, y, z);

    /// <summary>A child that starts switched off, as many effects and labels do in a scene.</summary>
    public static GameObject Off(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        return go;
    }

    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) EngineHost.SetField(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    public static void Set(object component, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2) EngineHost.SetField(component, (string)fields[i], fields[i + 1]);
    }

    public static BoxCollider Box(GameObject go, float size, bool trigger = false)
    {
        BoxCollider box = Add<BoxCollider>(go);
        box.size = Vector3.one * size;
        box.isTrigger = trigger;
        return box;
    }

    public static Rigidbody Body(GameObject go)
    {
        Rigidbody body = Add<Rigidbody>(go);
        body.isKinematic = true;
        body.useGravity = false;
        return body;
    }

    public static AudioClip Sound(string name, float seconds = 0.5f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    public static AudioSource Audio(GameObject go, float seconds = 0.5f)
    {
        AudioSource source = Add<AudioSource>(go);
        source.clip = Sound(go.name, seconds);
        return source;
    }

    public static Animation Anim(GameObject go, params string[] clips) => Anim(go, 0.5f, clips);

    public static Animation Anim(GameObject go, float seconds, params string[] clips)
    {
        Animation animation = Add<Animation>(go);
        foreach (string clip in clips) animation.AddClip(new AnimationClip(clip, seconds), clip);
        return animation;
    }

    public static ParticleSystem Particles(GameObject go) => Add<ParticleSystem>(go);

    public static Material Mat(string name) => new Material((Shader)null) { name = name };

    public static GameObject Prefab(string name) => EngineHost.NewPrefab(name);

    /// <summary>A blank prefab served at a Resources path, for art that is not here.</summary>
    public static GameObject Blank(string path)
    {
        GameObject go = Prefab(path.Substring(path.LastIndexOf('/') + 1));
        EngineHost.AddAsset(path, go);
        return go;
    }

    public static void Say(string line) => Console.WriteLine(line);
}
