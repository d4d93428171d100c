using System.Collections.Generic;
using Cross;
using NetSocket.Request;
using UnityEngine;

/// <summary>Tells whether the auto pick takes a drop.</summary>
public delegate bool OnPickupFilter(dropItem item);

/// <summary>
/// Items: the drops on the ground, the item cooldowns, and the item requests.
/// </summary>
public class ItemData
{
    readonly List<dropItem> _drops = new List<dropItem>();
    /// <summary>The drops asked for, until they go.</summary>
    readonly List<uint> _picking = new List<uint>();
    readonly Dictionary<int, long> _cdEnds = new Dictionary<int, long>();

    readonly Dictionary<uint, KeyValuePair<GameObject, int>> _dropObjs = new Dictionary<uint, KeyValuePair<GameObject, int>>();

    /// <summary>Drops on the ground, each shown with its name label.</summary>
    public void OnDropItems(s2c_drop_items msg)
    {
        _drops.AddRange(msg.items);
        foreach (dropItem d in msg.items)
        {
            GameObject go = new GameObject("drop " + d.dpid);
            go.transform.position = new Vector3(d.x, 0, d.y);
            string name = d.gold != null ? d.gold.cnt + SystemManager.database.GetLanguagePark("drop", "gold") : SystemManager.database.GetLanguagePark("itemname", d.itm.id.ToString());
            _dropObjs[d.dpid] = new KeyValuePair<GameObject, int>(go, GUIManager.headsDisplay.AddHeadInfo_item(go, name, null));
        }
    }

    /// <summary>Drops picked up or gone.</summary>
    public void OnRmvDropItems(s2c_rmv_drop_items msg)
    {
        _drops.RemoveAll(d => msg.dpids.Contains(d.dpid));
        _picking.RemoveAll(msg.dpids.Contains);
        foreach (uint dpid in msg.dpids)
        {
            KeyValuePair<GameObject, int> drop;
            if (_dropObjs.TryGetValue(dpid, out drop))
            {
                _dropObjs.Remove(dpid);
                GUIManager.headsDisplay.RemoveHeadInfo_item(drop.Value);
                Object.Destroy(drop.Key);
            }
        }
    }

    public List<dropItem> get_drop_items()
    {
        return _drops;
    }

    /// <summary>The drops within radius of the player not yet asked for, nearest first, that the filter takes (max 0: all of them).</summary>
    public List<dropItem> FindNearDropItems(uint radius, int max, OnPickupFilter filter)
    {
        Vector3 pos = PlayController.Instance.GetReadyBc().CacheTrans.position;
        List<dropItem> near = _drops.FindAll(d => !_picking.Contains(d.dpid) && _dist(d, pos) <= radius && (filter == null || filter(d)));
        near.Sort((a, b) => _dist(a, pos).CompareTo(_dist(b, pos)));
        if (max > 0 && near.Count > max)
        {
            near.RemoveRange(max, near.Count - max);
        }
        return near;
    }

    static float _dist(dropItem d, Vector3 pos)
    {
        return Vector3.Distance(new Vector3(d.x, 0, d.y), new Vector3(pos.x, 0, pos.z));
    }

    public void pick_drop_item(uint dpid)
    {
        c2s_pick_drop_item req = new c2s_pick_drop_item();
        req.dpid = dpid;
        _picking.Add(dpid);
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Starts the cooldown of the cooldown type cdtp for cdtm seconds.</summary>
    public void touch_cd(Variant cdtp, int cdtm)
    {
        _cdEnds[cdtp._int] = NetSocket.Connection.cur_server_tm + cdtm * 1000L;
    }

    /// <summary>The item is still valid: it never expires or its expiry (seconds) is still ahead.</summary>
    public bool CheckTimeOut(EquipInfo eqp)
    {
        return eqp.expire == 0 || eqp.expire * 1000L > NetSocket.Connection.cur_server_tm;
    }

    public void UseItem(int tpid, uint id)
    {
        PlayerManager.bagPacks.UseItem(id);
    }

    public void UseItemById(int id, int tpid)
    {
        PlayerManager.bagPacks.UseItem((uint)id);
    }

    /// <summary>Removes an expired item.</summary>
    public void delete_item(uint id)
    {
        c2s_delete_item req = new c2s_delete_item();
        req.id = id;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>The first bag item of the kind that the feature names (e.g. "cclanl"), or null.</summary>
    public BagItem get_item_by_Features(string feature, uint par, string sub, uint par2)
    {
        uint tpid = LoadConfigManager.clientGeneralConfig.get_itemId_byFeatures(feature);
        foreach (BagItem item in PlayerManager.bagPacks.BagItemPackIndexs.Values)
        {
            if (item.info.tpid == tpid)
            {
                return item;
            }
        }
        return null;
    }
}

/// <summary>A drop on the ground at (x, y): gold or an item.</summary>
public class dropItem
{
    public uint dpid;
    public float x;
    public float y;
    public msg_itm gold;
    public msg_itm itm;
}

namespace NetSocket.Request
{
    public class s2c_drop_items
    {
        public List<dropItem> items = new List<dropItem>();
    }

    public class s2c_rmv_drop_items
    {
        public List<uint> dpids = new List<uint>();
    }

    public class c2s_pick_drop_item : Iclient_requst
    {
        public uint dpid;
    }

    public class c2s_delete_item : Iclient_requst
    {
        public uint id;
    }
}
