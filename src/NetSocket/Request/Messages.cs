using System.Collections.Generic;

namespace NetSocket.Request
{
    // ---------------------------------------------------------------- requests (client to server)

    /// <summary>A generic player action; tp selects it (10 rank up, 30 tower, 34 cross move).</summary>
    public class c2s_ply_msg : Iclient_requst
    {
        public uint tp;
        public uint subtp;
        public uint ltpid;
        public uint chapter;
        public cross cross;
    }

    public class c2s_goto_map : Iclient_requst
    {
        public uint tp;
        public uint x;
        public uint y;
        public uint itmtpid;
        public uint map_id;
        public uint misid;
        public uint npcid;
        public string goal;
    }

    /// <summary>The arena ladder request; tp selects list, own info, reward, clear cd or log.</summary>
    public class c2s_olarena_ladder : Iclient_requst
    {
        public int tp;
        public uint begin_idx;
        public uint end_idx;
        public uint count;
    }

    public class c2s_create_lvl : Iclient_requst
    {
        public uint npcid;
        public uint ltpid;
        public uint diff_lvl;
        public int cost_tp;
    }

    public class c2s_buy_item : Iclient_requst
    {
        public uint npcid;
        public uint tpid;
        public uint cnt;
        public uint mktp;
        public int gift_cid;
    }

    public class c2s_use_uitem : Iclient_requst
    {
        public uint id;
        public int idx;
        public int batch;
    }

    public class c2s_change_eqp : Iclient_requst
    {
        public uint id;
        public bool add;
    }

    public class c2s_clanter : Iclient_requst
    {
        public int tp;
        public uint clteid;
    }

    public class c2s_get_items : Iclient_requst
    {
        public int sold;
    }

    public class c2s_mod_pkg_spc : Iclient_requst
    {
        public uint maxi_add;
        public uint pkg_tp;
    }

    public class c2s_get_dbmkt_itm : Iclient_requst
    {
    }

    // ---------------------------------------------------------------- activities

    /// <summary>
    /// The reply for ranking, reward and lottery activities. finAwdState and encAwdState are
    /// filled on the client after the message arrives.
    /// </summary>
    public class s2c_get_ract_res
    {
        public int tp;
        public uint ractid;
        public uint tid;
        public int leftcnt;
        public bool selfgot;
        public int fget;
        public bool gotawd;
        public long firstracttm;
        public long combracttm;
        public uint self_idx;
        public uint rnkv;
        public List<awdacts> awdacts = new List<awdacts>();
        public List<awdacts> target_acts = new List<awdacts>();
        public ybract ybract;
        public List<first_mode> finAwdState = new List<first_mode>();
        public List<first_mode> encAwdState = new List<first_mode>();
    }

    public class awdacts
    {
        public uint id;
        public List<tar> tar = new List<tar>();
    }

    /// <summary>A target of a reward activity.</summary>
    public class tar
    {
        public uint tid;
        public uint monid;
        public uint cnt;
        public int leftcnt;
        public bool selfgot;
    }

    /// <summary>
    /// The lottery activity state. ractid, finAwdState and encAwdState are set on the client.
    /// </summary>
    public class ybract
    {
        public uint ractid;
        public uint self_idx;
        public int self_ybs;
        public bool gotawd;
        public List<first_mode> finAwdState = new List<first_mode>();
        public List<first_mode> encAwdState = new List<first_mode>();
    }

    /// <summary>The reached and claimable state of one activity target or reward tier.</summary>
    public class first_mode
    {
        public uint tid;
        public uint rnk;
        public bool isFin;
        public bool isCanGet;
    }

    /// <summary>A kill count for one monster.</summary>
    public class km
    {
        public uint monid;
        public uint cnt;
    }

    // ---------------------------------------------------------------- arena, camp war, clan territory

    /// <summary>The arena ladder reply. A field at -9999999 (or a null optional) was not sent.</summary>
    public class s2c_olarena_ladder
    {
        /// <summary>The request answered: an E_ListOption value.</summary>
        public int tp;
        public List<msg_olarena_challenge> challenge = new List<msg_olarena_challenge>();
        public msg_olarena_self self;
        public List<msg_olarena_logs> logs = new List<msg_olarena_logs>();
        public int cd;
        public bool? cd_lock;
        public int cawdcnt;
        public bool? awdfetched;
        public int buycnt;
    }

    /// <summary>A player that can be challenged on the ladder.</summary>
    public class msg_olarena_challenge
    {
        public bool ismon;
        public uint id;
        public string name;
        public uint level;
        public uint rank;
        public uint combpt;
        public uint carr;
        public uint sex;
    }

    public class msg_olarena_self
    {
        public uint rank;
    }

    public class msg_olarena_logs
    {
        public string name;
        public bool win;
        public uint rank;
    }

    public class s2c_award_res
    {
        public int selfidx;
        public List<msg_level_sidept> side_pt = new List<msg_level_sidept>();
        public int side_wincnt;
        public List<msg_pt_plys_ary> pt_plys_ary = new List<msg_pt_plys_ary>();
        public int pvp_pt_awdtm;
        public int pvp_pt_rnk_tm;
    }

    /// <summary>The points of one side of the camp war.</summary>
    public class msg_level_sidept
    {
        public uint sideid;
        public uint pt;
    }

    public class msg_pt_plys_ary
    {
        public uint cid;
        public uint camp;
    }

    public class s2c_clanter_res
    {
        public int cltwar_wincnt;
        public List<msg_clanter_show_ply> show_ply_list = new List<msg_clanter_show_ply>();
    }

    public class msg_clanter_show_ply
    {
        public uint cid;
        public int clanc;
    }

    public class msg_clanter_office_awd
    {
        public uint clanc;
        public uint state;
    }

    // ---------------------------------------------------------------- levels

    /// <summary>A reply to c2s_ply_msg (tower and sweep: subtp 1 reset, 2 buy, 3 sweep).</summary>
    public class s2c_ply_msg
    {
        public uint tp;
        public uint subtp;
        public uint chapter;
        public uint idx;
        public uint reset_cnt;
        public uint can_buy_reset_cnt;
        public List<msg_itm> itms = new List<msg_itm>();
        public List<km> awdact_killmon = new List<km>();
    }

    /// <summary>Asks for the progress of the chapter levels (s2c_get_lvlmis_res).</summary>
    public class c2s_get_lvlmis : Iclient_requst
    {
    }

    /// <summary>The progress of the chapter levels.</summary>
    public class s2c_get_lvlmis_res
    {
        public uint chapter;
        public uint idx;
        public uint maxidx;
        public bool is_enter;
        public uint reset_cnt;
        public uint can_buy_reset_cnt;
    }

    /// <summary>The best time for one difficulty of a level.</summary>
    public class msg_diff_besttm
    {
        public uint diff_lvl;
        public uint besttm;
    }

    // ---------------------------------------------------------------- players, team, chat

    public class s2c_query_ply_info_res
    {
        public string name;
        public uint level;
        public uint carr;
        public int carrlvl;
        public uint sex;
        public uint camp;
        public List<EquipInfo> equip = new List<EquipInfo>();
        public msg_edu_eqp edu_equip;
        public msg_edu_eqp edu_weapon;
    }

    public class msg_edu_eqp
    {
        public uint id;
        public uint line;
        public bool is_active;
    }

    public class s2c_create_team_res
    {
        /// <summary>The request answered: 1 the team's condition, 2 entering together, 3 the transport to a member.</summary>
        public int tp;
        public bool res;
        public uint cid;
        public uint map_id;
        public int x;
        public int y;
    }

    public class s2c_get_pubed_team_res
    {
        public List<team_info> teaminfo = new List<team_info>();
    }

    /// <summary>A change of a team member's attributes: its new level and health.</summary>
    public class s2c_member_att_change
    {
        public uint cid;
        public uint level;
        public int hp;
        public int max_hp;
    }

    public class s2c_chat_msg
    {
        public int tp;
        public uint cid;
        public string nm;
        public string msg;
        public msg_chat_spec spec;
    }

    /// <summary>Extra data of a system chat message (tp 25: par is a boss id).</summary>
    public class msg_chat_spec
    {
        public int tp;
        public uint par;
    }

    /// <summary>A crossing point move: sent with cross_id and to_pos, received with tm.</summary>
    public class cross
    {
        public uint cross_id;
        public to_pos to_pos;
        public uint tm;
    }

    /// <summary>A map position in hundredths of a tile.</summary>
    public class to_pos
    {
        public uint x;
        public uint y;
    }

    // ---------------------------------------------------------------- bag and equipment

    public class s2c_get_items_res
    {
        public msg_pkg_info info;
    }

    public class msg_pkg_info
    {
        public uint maxi;
        public List<EquipInfo> eqp = new List<EquipInfo>();
        public List<BaseItemInfo> ci = new List<BaseItemInfo>();
        public List<BaseItemInfo> nci = new List<BaseItemInfo>();
        public List<ItemInfo> itm = new List<ItemInfo>();
    }

    public class s2c_item_change
    {
        public uint fhpt;
        public List<BaseItemInfo> add = new List<BaseItemInfo>();
        public List<msg_item_cnt> modcnts = new List<msg_item_cnt>();
        public List<uint> rmvids = new List<uint>();
        public List<uint> pkgitmidx;
    }

    /// <summary>The new stack count of an item.</summary>
    public class msg_item_cnt
    {
        public uint id;
        public uint cnt;
    }

    public class s2c_use_uitem_res
    {
        public int res;
        public uint id;
        public uint cnt;
        public int cdtm;
        public List<msg_pkg_val> pkgs = new List<msg_pkg_val>();
    }

    /// <summary>A value gained from opening a package ("gold" is the only name handled).</summary>
    public class msg_pkg_val
    {
        public string name;
        public int val;
    }

    public class s2c_change_eqp_res
    {
        public int res;
        public EquipInfo add;
        public List<EquipInfo> rmv = new List<EquipInfo>();
    }

    public class s2c_sell_item_res
    {
        public int res;
        public uint id;
        public int earn;
    }

    public class s2c_player_detail_info
    {
        public msg_player_detail pinfo;
    }

    public class msg_player_detail
    {
        public List<EquipInfo> equip = new List<EquipInfo>();
    }

    /// <summary>The forge reply; tp selects the operation (1 forge, 8 transfer, 9 and 10 attach, 11 socket, 12 class change, 14 soul).</summary>
    public class s2c_eqp_forge_res
    {
        public int res;
        public int tp;
        public uint id;
        public msg_forge_succ succ;
        public msg_forge_failed failed;
        public msg_forge_eqp old_eqp;
        public msg_forge_eqp new_eqp;
        public bool succ_8;
        public msg_addition_att addition_att;
    }

    public class msg_forge_succ
    {
        public int id;
        public int flvl;
        public bool bnd;
        public int fh;
        public int idx;
        public bool is_active;
        public int t_lvl;
        public msg_addition_att addition_att;
    }

    public class msg_forge_failed
    {
        public int flvl;
        public bool bnd;
    }

    public class msg_forge_eqp
    {
        public uint id;
        public uint flvl;
    }

    /// <summary>The attribute attached to a weapon.</summary>
    public class msg_addition_att
    {
        public uint att_id;
        public uint att_lvl;
    }

    public class s2c_embed_stone_res
    {
        public int res;
        public List<uint> stnids = new List<uint>();
        public msg_embed_succ succ;
    }

    public class msg_embed_succ
    {
        public uint eqpid;
        public List<StoneInfo> stn = new List<StoneInfo>();
    }

    public class s2c_remove_stone_res
    {
        public int res;
        public uint eqpid;
        public uint stnid;
    }

    public class s2c_itm_merge_res
    {
        public int res;
        public bool succ;
        public bool succ_flag;
        public msg_merge_rate ratept;
    }

    public class msg_merge_rate
    {
        public uint id;
    }

    public class s2c_get_dbmkt_itm_res
    {
    }

    /// <summary>The items a purchase brought.</summary>
    public class s2c_buy_item_res
    {
        public int res;
        public List<EquipInfo> itms = new List<EquipInfo>();
    }

    /// <summary>A stack in the bag. expire is in seconds; 0 never expires.</summary>
    public class BaseItemInfo
    {
        public uint id;
        public uint tpid;
        public uint cnt;
        public bool bnd;
        public uint expire;
    }

    /// <summary>An item with stone sockets.</summary>
    public class ItemInfo : BaseItemInfo
    {
        public List<StoneInfo> stn = new List<StoneInfo>();
    }

    public class EquipInfo : ItemInfo
    {
        public uint flvl;
        public uint fh;
        public uint t_lvl;
        public msg_addition_att addition_att = new msg_addition_att();
    }

    /// <summary>A stone socket of an item; tpid 0 means empty.</summary>
    public class StoneInfo
    {
        public uint id;
        public uint tpid;
        public uint idx;
        public bool bnd;
        public bool is_active;
    }
}

// -------------------------------------------------------------------- records used without `using NetSocket.Request`

/// <summary>A member of the player's team.</summary>
public class team_teammate
{
    public uint cid;
    public string name;
    public int idx;
    public uint level;
    public int carrlvl;
    public bool online;
    public bool isFaraway;
    /// <summary>The member's health as the team info or a change of its attributes gave it (max_hp 0: not given).</summary>
    public int hp;
    public int max_hp;
    public NetSocket.Request.s2c_query_ply_info_res data;
}

/// <summary>A member of the player's guild.</summary>
public class clan_plysC
{
    public uint cid;
    public string name;
    public uint clanc;
    public uint lastlogoff;
}

/// <summary>The player's own guild values (clana and clang are contribution points).</summary>
public class self_clan_infoC
{
    public uint clana;
    public uint clang;
}

public class msg_itm
{
    public uint id;
    public uint cnt;
}

/// <summary>The player's state in a level.</summary>
public class msg_lvls_info
{
    public uint score;
    public uint besttm;
    public List<NetSocket.Request.msg_diff_besttm> diff_besttm = new List<NetSocket.Request.msg_diff_besttm>();
    public uint fin_diff;
    public int fcnt;
    public int kmcnt;
    public uint lastetm;
    public int cntleft;
}

/// <summary>The shared entry counts of a level group; costbuycnt -9999999 means no limit.</summary>
public class msg_lvlshare
{
    public int cntleft;
    public uint buycnt;
    public int costbuycnt;
}
