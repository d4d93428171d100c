using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the one instance of each panel, created on first use from its prefab and kept.
/// </summary>
public class GUIManager
{
    static readonly Dictionary<Type, Component> _panels = new Dictionary<Type, Component>();

    static T _get<T>() where T : Component
    {
        Component panel;
        if (!_panels.TryGetValue(typeof(T), out panel) || panel == null)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name));
            go.name = typeof(T).Name;
            panel = go.GetComponent<T>();
            _panels[typeof(T)] = panel;
        }
        return (T)panel;
    }
}
