using System;
using NetSocket.Request;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the engine would, and gives input as the user and the server would.</summary>
static class TestGame
{
    /// <summary>The player's own values as the server last sent them.</summary>
    public static s2c_self_info Me;

    /// <summary>Starts the game; the server logs the player in with its values, shaped by login.</summary>
    public static GameServer Start(Action<s2c_self_info> login = null)
    {
        Engine.Reset();
        new GameObject("GameManager").AddComponent<GameManager>();
        Me = new s2c_self_info { name = "me" };
        Self(login);
        Engine.Tick(Engine.FrameTime);
        return NetworkManager.ClientHandle.Server;
    }

    /// <summary>The server sends the player's values again, changed.</summary>
    public static void Self(Action<s2c_self_info> change)
    {
        if (change != null)
        {
            change(Me);
        }
        NetworkManager.ClientHandle.Server.Push(Me);
    }

    /// <summary>A row or tile as its prefab gives it.</summary>
    public static T Load<T>() where T : Component
    {
        return UnityEngine.Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name)).GetComponent<T>();
    }

    public static void Click(GameObject go)
    {
        UICamera.Notify(go, "OnClick", null);
    }

    /// <summary>Clicks the object at a path under a panel or row, where its prefab holds it.</summary>
    public static void Click(Component owner, string path)
    {
        Click(owner.transform.Find(path).gameObject);
    }
}
