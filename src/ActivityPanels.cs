using System;
using UnityEngine;

/// <summary>
/// The new-server (or merged-server, IsCb) activities: opened on a type and page, with the red dots of its tabs.
/// </summary>
public class Pad_NewServerActive : TabPad
{
    public static bool IsCb;

    public GameObject[] sevenDayRed;
    public GameObject[] chargeRed;
    public GameObject sevenDayTabRed;
    public GameObject chargeTabRed;

    public int curType;
    public int curPage;

    public void SetCurrentType(int type, int page)
    {
        curType = type;
        curPage = page;
        SelectTab(type);
    }

    /// <summary>The rewards claimable on a day of the seven-day activity.</summary>
    public void SetSevenDayTips(int day, int cnt)
    {
        sevenDayRed[day].SetActive(cnt > 0);
    }

    /// <summary>The rewards claimable on a charge-back tab.</summary>
    public void SetChargeTips(int idx, int cnt)
    {
        chargeRed[idx].SetActive(cnt > 0);
    }

    public void SetRedTips()
    {
        sevenDayTabRed.SetActive(Array.Exists(sevenDayRed, r => r.activeSelf));
        chargeTabRed.SetActive(Array.Exists(chargeRed, r => r.activeSelf));
    }
}

/// <summary>
/// Shows the items just gotten ("tpid:cnt" entries separated by commas) when needshow was raised.
/// </summary>
public class GetItmSuccessPanel : PadBase
{
    public GuiBagItem[] items;

    public bool needshow;

    public void _setItems(string itemStr)
    {
        if (!needshow)
        {
            return;
        }
        needshow = false;
        string[] entries = itemStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < items.Length; i++)
        {
            items[i].gameObject.SetActive(i < entries.Length);
            if (i < entries.Length)
            {
                string[] pair = entries[i].Split(':');
                items[i].SetValue(int.Parse(pair[0]));
                items[i].SetItemNum(int.Parse(pair[1]));
            }
        }
        ShowPad(entries.Length > 0);
    }
}

public class SevenDays : PadBase
{
}

public class PadPlayCraps : PadBase
{
}

public class PadGiftBad : PadBase
{
}

public class LotteryPanel : PadBase
{
}

public class CbActPanel : PadBase
{
}

public class FestivalPanel : PadBase
{
}

/// <summary>The treasure hunt; its red dot shows while a free hunt is left.</summary>
public class GetTreasure : PadBase
{
    public GameObject redPoint;

    public override bool CheckRedPoint()
    {
        return redPoint.activeSelf;
    }
}
