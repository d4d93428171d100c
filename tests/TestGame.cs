using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the engine would, and gives input as the user and the server would.</summary>
static class TestGame
{
    public static GameServer Start()
    {
        Engine.Reset();
        new GameObject("GameManager").AddComponent<GameManager>();
        Engine.Tick(Engine.FrameTime);
        return NetworkManager.ClientHandle.Server;
    }

    /// <summary>A row or tile as its prefab gives it.</summary>
    public static T Load<T>() where T : Component
    {
        return Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name)).GetComponent<T>();
    }

    public static void Click(GameObject go)
    {
        UICamera.Notify(go, "OnClick", null);
    }
}
