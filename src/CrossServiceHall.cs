using System.Collections.Generic;
using Cross;
using NetSocket.Request;
using UnityEngine;

/// <summary>
/// The cross-server hall: the arena's matching view and the boss cards.
/// </summary>
public class CrossServiceHall : PadBase
{
    /// <summary>The hall's own content, hidden while the matching view shows.</summary>
    public GameObject Parent;
    public MatchScriptCtrl matchCtrl;
    public CrossBossCtrl[] crossBoss;

    /// <summary>The arena config being matched for.</summary>
    public Variant _curArenaConf;
    /// <summary>The matching state: 0 while checked in.</summary>
    public int _metchState = -1;

    public void Close()
    {
        ShowPad(false);
    }

    /// <summary>The match button: checks in for the arena and shows the matching view.</summary>
    public void OnClickMatch()
    {
        _curArenaConf = LoadConfigManager.svrLevelConfig.get_arena();
        _metchState = 0;
        GameDataManager.levelData.check_in_arena(_curArenaConf["id"]._uint, true, true);
        matchCtrl.ShowMatch();
    }
}

/// <summary>
/// The guild panel and its pages.
/// </summary>
public class ClanPanel : PadBase
{
    public myClanpage _myClan;
    public ClanTaskPage _clanTask;
    public template_clan_shop[] shopTiles;

    /// <summary>Shown, the panel fills the guild page from the guild data.</summary>
    public override void ShowPad(bool isShow)
    {
        base.ShowPad(isShow);
        if (isShow)
        {
            SetMyClan();
        }
    }

    /// <summary>Fills the guild page from the guild as the server sent it; the honour list takes the ranked members.</summary>
    public void SetMyClan()
    {
        ClanData clanData = GameDataManager.clanData;
        List<clan_plysC> plys = clanData.GetClanPlys();
        clan_base_info info = clanData.GetClanBaseInfo();
        _myClan.SetMyClanActivity(true);
        _myClan._SetSelfClanInfo(info);
        if (info != null)
        {
            _myClan.SetMemberNum(info.max_mbr, (uint)plys.Count);
        }
        _myClan.SetSelfClanFunBtn(clanData.GetSelfClanc());
        _myClan.setHonour(plys.FindAll(p => p.clanc >= ClanData.LEADER && p.clanc <= ClanData.HUFA));
        _myClan.setCharacterName();
        _myClan.SetImpeach();
    }

    /// <summary>Fills the guild shop: a tile for each good of the shop config, the other tiles hidden.</summary>
    public void OpenShop()
    {
        List<Variant> goods = LoadConfigManager.svrGeneralConfig.GetClanShop();
        for (int i = 0; i < shopTiles.Length; i++)
        {
            shopTiles[i].gameObject.SetActive(i < goods.Count);
            if (i < goods.Count)
            {
                shopTiles[i].InitData(goods[i]);
            }
        }
    }

    /// <summary>Writes the leader's id into the guild page's pcid.</summary>
    public void getleaderpcid()
    {
        foreach (clan_plysC ply in GameDataManager.clanData.GetClanPlys())
        {
            if (ply.clanc == ClanData.LEADER)
            {
                _myClan.pcid = ply.cid;
            }
        }
    }
}

/// <summary>
/// The guild task page: shows the task picked in its list, and the number of guild tasks done today.
/// </summary>
public class ClanTaskPage : MonoBehaviour
{
    public UILabel taskDesc;

    public Variant curTask;
    public int hasFinishNum;

    /// <summary>Asks for today's guild tasks; the reply gives the number done.</summary>
    public void GetClanTask()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_clan_task());
    }

    public void OnClanTask(s2c_get_clan_task_res msg)
    {
        hasFinishNum = msg.fincnt;
    }

    public void OnClick(Variant task)
    {
        curTask = task;
        taskDesc.text = (string)task["misinfo"]["str"];
    }
}

/// <summary>
/// The title bar over the panels.
/// </summary>
public class TitleShow : MonoBehaviour
{
    public void ShowTitle(bool show)
    {
        gameObject.SetActive(show);
    }
}

namespace NetSocket.Request
{
    public class c2s_get_clan_task : Iclient_requst
    {
    }

    /// <summary>Today's guild tasks: the number done.</summary>
    public class s2c_get_clan_task_res
    {
        public int fincnt;
    }
}
