using System;
using System.Collections.Generic;
using NetSocket.Request;
using Server;

/// <summary>
/// The client's link to the game server: sends requests and hands each server message to its handler.
/// </summary>
public class NetworkManager
{
    public static NetworkManager ClientHandle;

    public readonly GameServer Server;

    readonly Dictionary<Type, Action<object>> _handlers = new Dictionary<Type, Action<object>>();

    NetworkManager(GameServer server)
    {
        Server = server;
        server.ToClient = Dispatch;
    }

    /// <summary>Joins the client to a server and registers the handler of every server message.</summary>
    public static void Connect(GameServer server)
    {
        ClientHandle = new NetworkManager(server);
        ClientHandle.On<s2c_get_clan_info_res>(msg => GameDataManager.clanData.OnGetClanInfo(msg));
        ClientHandle.On<s2c_team_join_reqs>(msg => GameDataManager.teamData.OnJoinReqs(msg));
        ClientHandle.On<s2c_lvl_cnt_res>(msg => GameDataManager.playerEnterData.OnLvlCnt(msg));
        ClientHandle.On<s2c_check_in_lvl_res>(msg => GUIManager.crossServiceHall.matchCtrl.setEnemyInfo(msg));
    }

    void On<T>(Action<T> handler)
    {
        _handlers[typeof(T)] = msg => handler((T)msg);
    }

    public void Send(Iclient_requst msg)
    {
        Server.Receive(msg);
    }

    void Dispatch(object msg)
    {
        Action<object> handler;
        if (_handlers.TryGetValue(msg.GetType(), out handler))
        {
            handler(msg);
        }
        else
        {
            DebugTrace.Log("no handler for " + msg.GetType().Name);
        }
    }
}
