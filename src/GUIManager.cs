using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The interface root: gives the one instance of each panel, created on first use from its prefab and kept.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public static GUIManager Instance;

    static readonly Dictionary<Type, Component> _panels = new Dictionary<Type, Component>();

    public TitleShow titleShow;

    void Awake()
    {
        Instance = this;
    }

    public static CrossServiceHall crossServiceHall { get { return _get<CrossServiceHall>(); } }

    public static ClanPanel ClanPanel { get { return _get<ClanPanel>(); } }

    static T _get<T>() where T : Component
    {
        Component panel;
        if (!_panels.TryGetValue(typeof(T), out panel) || panel == null)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name));
            go.name = typeof(T).Name;
            panel = go.GetComponent<T>();
            _panels[typeof(T)] = panel;
        }
        return (T)panel;
    }
}
