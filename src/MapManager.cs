using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cross;
using NetSocket.Request;
using UnityEngine;

/// <summary>A tile position on a map.</summary>
public class Point
{
    public int x;
    public int y;

    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public Point(uint x, uint y) : this((int)x, (int)y)
    {
    }

    public Point(float x, float y) : this((int)x, (int)y)
    {
    }
}

/// <summary>One tile of a path.</summary>
public class MapNode
{
    public int x;
    public int y;

    public MapNode(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

/// <summary>Where an NPC stands.</summary>
public class Map_npcInfo
{
    public uint id;
    public uint mapid;
    public int x;
    public int y;
}

/// <summary>
/// The maps read from data/maps.xml: walkable tiles, portals and NPC places, and path search on the current map.
/// </summary>
public class MapManager
{
    static MapManager _instance;

    public static MapManager Instance
    {
        get { return _instance ?? (_instance = new MapManager()); }
    }

    readonly XElement _world = LoadConfigManager.LoadXml("maps.xml");
    readonly Dictionary<GameObject, int> _portals = new Dictionary<GameObject, int>();

    /// <summary>The map the player is on.</summary>
    public uint currentId
    {
        get { return PlayerManager.characterInfo.map_id; }
    }

    XElement CurrentMap
    {
        get { return _world.Elements("map").FirstOrDefault(m => (uint)m.Attribute("id") == currentId); }
    }

    bool Walkable(List<string> rows, int x, int y)
    {
        return y >= 0 && y < rows.Count && x >= 0 && x < rows[y].Length && rows[y][x] != '#';
    }

    /// <summary>The shortest path of tiles from start to end (both included), or null when end cannot be reached.</summary>
    public List<MapNode> findPath(Point start, Point end)
    {
        XElement map = CurrentMap;
        if (map == null)
        {
            return null;
        }
        List<string> rows = map.Elements("row").Select(r => r.Value).ToList();
        if (!Walkable(rows, start.x, start.y) || !Walkable(rows, end.x, end.y))
        {
            return null;
        }
        Dictionary<long, MapNode> from = new Dictionary<long, MapNode>();
        Queue<MapNode> open = new Queue<MapNode>();
        MapNode first = new MapNode(start.x, start.y);
        from[Key(first.x, first.y)] = null;
        open.Enqueue(first);
        int[] dx = { 1, -1, 0, 0 };
        int[] dy = { 0, 0, 1, -1 };
        while (open.Count > 0)
        {
            MapNode node = open.Dequeue();
            if (node.x == end.x && node.y == end.y)
            {
                List<MapNode> path = new List<MapNode>();
                for (MapNode n = node; n != null; n = from[Key(n.x, n.y)])
                {
                    path.Insert(0, n);
                }
                return path;
            }
            for (int i = 0; i < 4; i++)
            {
                int nx = node.x + dx[i];
                int ny = node.y + dy[i];
                if (Walkable(rows, nx, ny) && !from.ContainsKey(Key(nx, ny)))
                {
                    from[Key(nx, ny)] = node;
                    open.Enqueue(new MapNode(nx, ny));
                }
            }
        }
        return null;
    }

    static long Key(int x, int y)
    {
        return ((long)x << 32) | (uint)y;
    }

    /// <summary>The portal at a tile of the current map as {id, to_map, to_x, to_y[, conCross]}, or null.</summary>
    public Variant GetMapCrossPoint(int x, int y)
    {
        XElement map = CurrentMap;
        XElement cross = map == null ? null : map.Elements("cross").FirstOrDefault(c => (int)c.Attribute("x") == x && (int)c.Attribute("y") == y);
        return cross == null ? null : LoadConfigManager.ToVariant(cross);
    }

    /// <summary>The portal tiles of the current map.</summary>
    public List<Point> GetPathPoint()
    {
        XElement map = CurrentMap;
        if (map == null)
        {
            return null;
        }
        return map.Elements("cross").Select(c => new Point((int)c.Attribute("x"), (int)c.Attribute("y"))).ToList();
    }

    /// <summary>The map and tile of an NPC, or null.</summary>
    public Map_npcInfo get_NPC(int npcid)
    {
        foreach (XElement map in _world.Elements("map"))
        {
            XElement npc = map.Elements("npc").FirstOrDefault(n => (int)n.Attribute("id") == npcid);
            if (npc != null)
            {
                return new Map_npcInfo { id = (uint)npcid, mapid = (uint)map.Attribute("id"), x = (int)npc.Attribute("x"), y = (int)npc.Attribute("y") };
            }
        }
        return null;
    }

    /// <summary>
    /// The server puts the player on a map tile: the AI waits while the map loads, a new map brings its NPCs and its
    /// labelled portals, the player appears there; then the AI goes on and the teleport's arrival work runs.
    /// </summary>
    public void OnMapChange(s2c_map_change msg)
    {
        PlayController player = PlayController.Instance;
        AImgr ai = player.components.aiMgr;
        ai.reqChangeMap();
        if (currentId != msg.map_id)
        {
            PlayerManager.characterInfo.map_id = msg.map_id;
            NpcManager.Instance.Clear();
            foreach (KeyValuePair<GameObject, int> portal in _portals)
            {
                GUIManager.headsDisplay.RemoveHeadInfo_delivery(portal.Value);
                Object.Destroy(portal.Key);
            }
            _portals.Clear();
            foreach (XElement cross in CurrentMap.Elements("cross"))
            {
                GameObject portal = new GameObject("portal " + (string)cross.Attribute("id"));
                portal.transform.position = new Vector3((int)cross.Attribute("x"), 0, (int)cross.Attribute("y"));
                _portals[portal] = GUIManager.headsDisplay.AddHeadInfo_delivery(portal, SystemManager.database.GetLanguagePark("mapName", (string)cross.Attribute("to_map")), null);
            }
        }
        player.components.locomotor.Stop();
        if (player.CoreModel == null)
        {
            player.Name = PlayerManager.characterInfo.name;
            player.Spawn(msg.x, msg.y);
            player.AddHeadLabel(PlayerManager.characterInfo.camp);
        }
        else
        {
            player.CacheTrans.position = new Vector3(msg.x, 0, msg.y);
        }
        ai.onMapChangeFin();
        ai._fast_to_map_arrive();
    }

    /// <summary>An attribute of a data row (a monster's flags, the player's skills), or null.</summary>
    public string WorldData(string element, string key, string keyValue, string attribute)
    {
        XElement row = _world.Elements(element).FirstOrDefault(e => keyValue == null || (string)e.Attribute(key) == keyValue);
        return row == null ? null : (string)row.Attribute(attribute);
    }
}

namespace NetSocket.Request
{
    /// <summary>The player is on a map tile (after entering, a teleport or a portal).</summary>
    public class s2c_map_change
    {
        public uint map_id;
        public uint x;
        public uint y;
    }
}
