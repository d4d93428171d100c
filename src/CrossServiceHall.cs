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
    /// <summary>The reward board of the selected boss.</summary>
    public BossAwdCtr bossAwd;

    /// <summary>The bosses of the server's list, as the cards and the board read them.</summary>
    readonly List<Variant> _bosses = new List<Variant>();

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

    /// <summary>The answer to the check-in: the player's own arena record on the match view's card.</summary>
    public void OnCheckInArena(s2c_check_in_arena_res msg)
    {
        m_ply me = msg.ply;
        string winrate = me.fcnt == 0 ? "0%" : (100f * me.win / me.fcnt).ToString("f1") + "%";
        matchCtrl.SetSelfInfo(APP.createGroup("name", me.name, "plycnt", me.fcnt, "winrate", winrate,
            "dw", LoadConfigManager.clientGeneralConfig.GetCrossWarAchieve(me.pt)["lvl"], "pt", me.pt, "cwin", me.cwin));
    }

    /// <summary>The server's boss list: a card for each boss, the cards past the list hidden.</summary>
    public void OnCrossBoss(s2c_cross_boss_res msg)
    {
        _bosses.Clear();
        for (int i = 0; i < crossBoss.Length; i++)
        {
            crossBoss[i].thisObj.SetActive(false);
            if (i < msg.bosses.Count)
            {
                _bosses.Add(_boss(msg.bosses[i]));
                crossBoss[i].SetBossInfo(_bosses[i]);
            }
        }
    }

    /// <summary>Shows a boss's drops (awds[0]), last-hit reward (awds[1]) and rank rewards on the board.</summary>
    public void ShowBossAwd(uint mid)
    {
        Variant boss = _bosses.Find(b => b["mid"]._uint == mid);
        bossAwd.InitBossDrop(boss["awds"][0]);
        bossAwd.InitLastHit(boss["awds"][1]);
        bossAwd.InitRankItems(boss["rank"]);
    }

    static Variant _boss(msg_cross_boss b)
    {
        Variant awds = new Variant();
        awds.pushBack(_items(b.drop));
        awds.pushBack(_items(b.lasthit));
        Variant rank = new Variant();
        foreach (msg_boss_rank r in b.rank)
        {
            rank.pushBack(APP.createGroup("minidx", r.minidx, "maxidx", r.maxidx, "awd", _items(r.awd)));
        }
        Variant info = APP.createGroup("lvl", b.lvl, "mid", b.mid, "img", b.img, "awds", awds, "rank", rank);
        if (b.hurt != null)
        {
            info["hurt"] = b.hurt;
        }
        if (b.kill != null)
        {
            info["kill"] = b.kill;
        }
        return info;
    }

    static Variant _items(List<msg_itm> items)
    {
        Variant list = new Variant();
        foreach (msg_itm itm in items)
        {
            list.pushBack(APP.createGroup("tpid", itm.id, "cnt", itm.cnt));
        }
        return list;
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
    public template_clan_skill[] skillTiles;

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

    /// <summary>Fills the guild skills: a tile for each skill of the config at the level the player learned
    /// ({skid, max, cur, nxt}: the rows of that level and the next), the other tiles hidden.</summary>
    public void OpenSkill()
    {
        List<Variant> skills = LoadConfigManager.svrGeneralConfig.GetClanSkills();
        for (int i = 0; i < skillTiles.Length; i++)
        {
            skillTiles[i].gameObject.SetActive(i < skills.Count);
            if (i < skills.Count)
            {
                skillsInfo learned = GameDataManager.skillData.GetSkillData(skills[i]["id"]._uint);
                int lv = learned == null ? 0 : (int)learned.lvl;
                Variant lvls = skills[i]["lvl"];
                Variant data = APP.createGroup("skid", skills[i]["id"], "max", lvls.Count);
                if (lv > 0)
                {
                    data["cur"] = lvls[lv - 1];
                }
                if (lv < lvls.Count)
                {
                    data["nxt"] = lvls[lv];
                }
                skillTiles[i].InitData(data);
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
/// The guild task page: a tile for each of today's guild tasks, the task picked in its list, and the number
/// of guild tasks done today.
/// </summary>
public class ClanTaskPage : MonoBehaviour
{
    public UILabel taskDesc;
    public template_clan_task[] taskTiles;

    public Variant curTask;
    public int hasFinishNum;

    /// <summary>Asks for today's guild tasks; the reply gives them and the number done.</summary>
    public void GetClanTask()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_clan_task());
    }

    /// <summary>Fills a tile for each task ({misinfo{str}, playRmisInfo{appgoal{qual}}, accept, complete, commit}), the other tiles hidden.</summary>
    public void OnClanTask(s2c_get_clan_task_res msg)
    {
        hasFinishNum = msg.fincnt;
        for (int i = 0; i < taskTiles.Length; i++)
        {
            taskTiles[i].gameObject.SetActive(i < msg.tasks.Count);
            if (i < msg.tasks.Count)
            {
                msg_clan_task t = msg.tasks[i];
                Variant appgoal = t.qual == 0 ? null : APP.createGroup("qual", t.qual);
                taskTiles[i].InitData(APP.createGroup("misinfo", APP.createGroup("str", t.str), "playRmisInfo", APP.createGroup("appgoal", appgoal),
                    "accept", t.accept, "complete", t.complete, "commit", t.commit));
            }
        }
    }

    /// <summary>Shows the task picked; a tile picked before it has its task shows none.</summary>
    public void OnClick(Variant task)
    {
        curTask = task;
        taskDesc.text = task == null ? string.Empty : (string)task["misinfo"]["str"];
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

    /// <summary>Today's guild tasks: the number done, and the tasks.</summary>
    public class s2c_get_clan_task_res
    {
        public int fincnt;
        public List<msg_clan_task> tasks = new List<msg_clan_task>();
    }

    /// <summary>A guild task of the day: its text, its star quality (0 not rolled), and whether it is accepted,
    /// complete and handed in.</summary>
    public class msg_clan_task
    {
        public string str;
        public uint qual;
        public bool accept;
        public bool complete;
        public bool commit;
    }

    /// <summary>The cross-server bosses, in the order of the hall's cards.</summary>
    public class s2c_cross_boss_res
    {
        public List<msg_cross_boss> bosses = new List<msg_cross_boss>();
    }

    /// <summary>A cross-server boss: level, monster, model (img, 0 none), the players first in damage (hurt) and
    /// who killed it (kill) when there are, its drops, last-hit reward and rank rewards.</summary>
    public class msg_cross_boss
    {
        public uint lvl;
        public uint mid;
        public uint img;
        public string hurt;
        public string kill;
        public List<msg_itm> drop = new List<msg_itm>();
        public List<msg_itm> lasthit = new List<msg_itm>();
        public List<msg_boss_rank> rank = new List<msg_boss_rank>();
    }

    /// <summary>The reward of the damage ranks minidx to maxidx.</summary>
    public class msg_boss_rank
    {
        public uint minidx;
        public uint maxidx;
        public List<msg_itm> awd = new List<msg_itm>();
    }
}
