using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads art by name and keeps it until it is unloaded; missing art is a blank placeholder named as asked.
/// </summary>
public static class LuaHelper
{
    static readonly Dictionary<string, UnityEngine.Object> _loaded = new Dictionary<string, UnityEngine.Object>();

    public static void LoadTexture(string name, Action<Texture2D> callback)
    {
        UnityEngine.Object tex;
        if (!_loaded.TryGetValue(name, out tex))
        {
            tex = Resources.Load<Texture2D>(name);
            _loaded[name] = tex;
        }
        callback(tex as Texture2D);
    }

    public static void LoadUIAtlas(string name, Action<UIAtlas> callback)
    {
        UnityEngine.Object atlas;
        if (!_loaded.TryGetValue(name, out atlas) || atlas == null)
        {
            atlas = new GameObject(name).AddComponent<UIAtlas>();
            _loaded[name] = atlas;
        }
        callback(atlas as UIAtlas);
    }

    /// <summary>Drops a loaded resource; with destroy, the resource is destroyed too.</summary>
    public static void UnloadObject(string name, bool destroy = false)
    {
        UnityEngine.Object resource;
        if (_loaded.TryGetValue(name, out resource))
        {
            _loaded.Remove(name);
            if (destroy && resource != null)
            {
                UnityEngine.Object.Destroy(resource);
            }
        }
    }
}

/// <summary>
/// Runs the loading of UI atlases as coroutines.
/// </summary>
public class LuaPanelManager : MonoBehaviour
{
    public static LuaPanelManager Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>Loads an atlas by name over a frame and hands it to the callback.</summary>
    public IEnumerator LoadAtlas<T>(string name, Action<T> callback) where T : UIAtlas
    {
        yield return null;
        LuaHelper.LoadUIAtlas(name, atlas => callback(atlas as T));
    }
}
