// Unity's part: creates the object that carries GameManager, runs a few seconds of frames and prints what the
// screen shows (the text of the active labels that have any). It also does the server's part once: the server
// stand-in gives the player's values, place and quests, as the server answers a login.
using System;
using NetSocket.Request;
using UnityEngine;

class Program
{
    static void Main()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        Server.GameServer server = NetworkManager.ClientHandle.Server;
        server.Push(new s2c_self_info { cid = 1, name = "李逍遥", level = 30, camp = 1, sex = 0, carr = 2, hp = 800, max_hp = 800,
            mp = 300, max_mp = 300, combpt = 1520, exp = 400, max_exp_ = 1000, vip = 1, gold = 5000, yb = 100 });
        server.Push(new s2c_map_change { map_id = 1, x = 2, y = 0 });
        server.Push(new s2c_mis_list { mis = { new msg_mis { id = 1001 } } });
        Engine.Tick(3f);
        Console.WriteLine("Screen after " + Time.time.ToString("0.0") + " s:");
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (label.text != "")
            {
                Console.WriteLine("  " + label.name + ": " + label.text);
            }
        }
    }
}
