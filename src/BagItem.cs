using NetSocket.Request;

/// <summary>Where an item is: in the bag or worn.</summary>
public enum PositionType
{
    Bag,
    Body,
}

/// <summary>Where a watched time-limited item is.</summary>
public enum ItemPos
{
    bag,
    body,
}

/// <summary>Who a purchase is made with: the player's own market or a family NPC.</summary>
public enum BusinessType
{
    SELF,
    FAMILY,
}

/// <summary>
/// An item of the bag or of the worn equipment: the server's record and the item's config.
/// </summary>
public class BagItem
{
    public EquipInfo info;
    public Cross.Variant baseItemTemp;
    public PositionType posType;

    public static BagItem Create(BagItemType type)
    {
        return type == BagItemType.Equement ? new EquipmentItem() : new BagItem();
    }

    /// <summary>Keeps the record (a plain record is copied into an EquipInfo) and reads its config.</summary>
    public void Init(BaseItemInfo itm)
    {
        info = itm as EquipInfo;
        if (info == null)
        {
            info = new EquipInfo();
            info.id = itm.id;
            info.tpid = itm.tpid;
            info.cnt = itm.cnt;
            info.bnd = itm.bnd;
            info.expire = itm.expire;
            ItemInfo stoned = itm as ItemInfo;
            if (stoned != null)
            {
                info.stn = stoned.stn;
            }
        }
        baseItemTemp = LoadConfigManager.svrItemConfig.get_item_conf(info.tpid);
    }

    /// <summary>A value of the item's "conf" config, null when absent.</summary>
    public Cross.Variant GetBaseItemTempValue(string key)
    {
        if (baseItemTemp == null || baseItemTemp["conf"] == null)
        {
            return null;
        }
        return baseItemTemp["conf"][key];
    }
}

/// <summary>An item that can be worn (it has stone sockets).</summary>
public class EquipmentItem : BagItem
{
}

/// <summary>A time-limited item under watch and where it is.</summary>
public class TmPrompt
{
    public BaseItemInfo item;
    public ItemPos pos;
}

/// <summary>One "better item" hint: its button and text keys, and the item it is about.</summary>
public class SisterNoticeData
{
    public string label;
    public string desc;
    public string actiontp;
    public string type;
    public SisterNoticeItemData data = new SisterNoticeItemData();
}

/// <summary>The item of a hint, its config, the worn item it replaces and a count.</summary>
public class SisterNoticeItemData
{
    public EquipInfo data;
    public Cross.Variant itemConf;
    public EquipInfo takeoff;
    public int cnt;
}
