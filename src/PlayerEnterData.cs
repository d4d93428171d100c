using System.Collections.Generic;
using Cross;
using NetSocket.Request;

/// <summary>
/// The entries the player has left in each dungeon, as the server sends them.
/// </summary>
public class PlayerEnterData
{
    readonly Dictionary<string, msg_lvl_cnt> _cnts = new Dictionary<string, msg_lvl_cnt>();

    public void OnLvlCnt(s2c_lvl_cnt_res msg)
    {
        foreach (msg_lvl_cnt cnt in msg.lvls)
        {
            _cnts[cnt.ltpid + "_" + cnt.diff] = cnt;
        }
    }

    /// <summary>free_cnt and buy_cnt of a dungeon's difficulty; 0 when the server sent none.</summary>
    public Variant GetLevelCntInfo(uint ltpid, int diff)
    {
        msg_lvl_cnt cnt;
        _cnts.TryGetValue(ltpid + "_" + diff, out cnt);
        return APP.createGroup("free_cnt", cnt == null ? 0 : cnt.free_cnt, "buy_cnt", cnt == null ? 0 : cnt.buy_cnt);
    }

    /// <summary>free_cnt and buy_cnt of a dungeon, summed over its difficulties.</summary>
    public Variant get_lvl_cnt_str(uint ltpid)
    {
        int free = 0;
        int buy = 0;
        foreach (msg_lvl_cnt cnt in _cnts.Values)
        {
            if (cnt.ltpid == ltpid)
            {
                free += cnt.free_cnt;
                buy += cnt.buy_cnt;
            }
        }
        return APP.createGroup("free_cnt", free, "buy_cnt", buy);
    }
}
