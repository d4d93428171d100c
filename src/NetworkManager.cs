/*
 * Links the client to an in-process GameServer. Send passes a request straight to the server's
 * Receive, and the server answers by calling Dispatch through its ToClient delegate. Connect
 * builds the ClientHandle and registers one handler per server message type. Dispatch picks the
 * handler by the message's exact runtime type and logs any type without one. Handlers forward each
 * message to PlayerManager, a GameDataManager store or a GUIManager panel, and read those static
 * fields when the message arrives, not when the handler is registered.
 */
using System;
using System.Collections.Generic;
using NetSocket.Request;
using Server;

/// <summary>
/// The client's link to the game server: sends requests and hands each server message to its handler.
/// </summary>
public class NetworkManager
{
    /// <summary>
    /// Replaced on every Connect; the previous instance stays attached to its own server.
    /// </summary>
    public static NetworkManager ClientHandle;

    public readonly GameServer Server;

    /// <summary>
    /// Keyed by exact message type; registering a type again replaces its handler.
    /// </summary>
    readonly Dictionary<Type, Action<object>> _handlers = new Dictionary<Type, Action<object>>();

    NetworkManager(GameServer server)
    {
        Server = server;
        // From this point every message the server sends lands in Dispatch.
        server.ToClient = Dispatch;
    }

    /// <summary>Joins the client to a server and registers the handler of every server message.</summary>
    public static void Connect(GameServer server)
    {
        ClientHandle = new NetworkManager(server);
        NetworkManager n = ClientHandle;
        // The player's bag.
        n.On<s2c_get_items_res>(msg => PlayerManager.bagPacks.SetItems(msg));
        n.On<s2c_item_change>(msg => PlayerManager.bagPacks.UpdateItems(msg));
        n.On<s2c_use_uitem_res>(msg => PlayerManager.bagPacks.WhenUseItemRes(msg));
        n.On<s2c_change_eqp_res>(msg => PlayerManager.bagPacks.WhenTryOnEquipmentRes(msg));
        n.On<s2c_sell_item_res>(msg => PlayerManager.bagPacks.WhenSellItemRes(msg));
        n.On<s2c_player_detail_info>(msg => { PlayerManager.bagPacks.SetEquipment(msg); PlayerManager.characterInfo.UpdateEqp(); });
        n.On<s2c_eqp_forge_res>(msg => PlayerManager.bagPacks.WhenEqpForgeRes(msg));
        n.On<s2c_embed_stone_res>(msg => PlayerManager.bagPacks.WhenEmbedStoneRes(msg));
        n.On<s2c_remove_stone_res>(msg => PlayerManager.bagPacks.WhenRemoveStoneRes(msg));
        // A zero res takes the successful merge path; any other value goes to the compose error
        // handler.
        n.On<s2c_itm_merge_res>(msg =>
        {
            if (msg.res == 0)
            {
                PlayerManager.bagPacks.OnItemMergeRes(msg);
            }
            else
            {
                PlayerManager.bagPacks.composeError(msg);
            }
        });
        n.On<s2c_get_dbmkt_itm_res>(msg => PlayerManager.bagPacks.on_get_dbmkt_itm(msg));
        // Only the reply's item list is passed on.
        n.On<s2c_buy_item_res>(msg => PlayerManager.bagPacks.S2CBuyItem(msg.itms));
        // Activities and the arena.
        n.On<s2c_get_ract_res>(msg => GameDataManager.activityData.GetActivityRes(msg));
        n.On<s2c_olarena_ladder>(msg => _onOlarenaLadder(msg));
        // A handler that names a GUIManager panel loads and instantiates that panel on first use,
        // even if it was never opened.
        n.On<s2c_award_res>(msg => GUIManager.ActivityHallPanel.UpdatePvpRank(msg));
        n.On<s2c_check_in_lvl_res>(msg => GUIManager.crossServiceHall.matchCtrl.setEnemyInfo(msg));
        n.On<s2c_check_in_arena_res>(msg => GUIManager.crossServiceHall.OnCheckInArena(msg));
        n.On<s2c_cross_boss_res>(msg => GUIManager.crossServiceHall.OnCrossBoss(msg));
        n.On<s2c_act_awd_items>(msg => GameDataManager.lguiNewKfActivityData.OnActAwdItems(msg));
        n.On<s2c_charge_back_res>(msg => GameDataManager.lguiNewKfActivityData.OnChargeBack(msg));
        n.On<s2c_answer_game_res>(msg => GameDataManager.playerFunData.OnAnswerGame(msg));
        n.On<s2c_worldlvl_res>(msg => GameDataManager.playerFunData.OnWorldLvl(msg));
        // Only the reply's cid reaches the panel.
        n.On<s2c_get_worship_res>(msg => GUIManager.ActivityHallPanel.UpDataWLFirst(msg.cid));
        n.On<s2c_richman_res>(msg => GameDataManager.playerFunData.OnRichman(msg));
        n.On<s2c_itmcards_res>(msg => GameDataManager.cardData.OnItmCards(msg));
        // Player messages: the tower and the kill counts of activities.
        n.On<s2c_ply_msg>(msg =>
        {
            // Types 30 and 38 go to the tower data. Any other message updates kill counts only
            // when it carries some and is otherwise ignored.
            if (msg.tp == 30 || msg.tp == 38)
            {
                GUIManager.pad_CopyMap.UpdateTowerData(msg);
            }
            else if (msg.awdact_killmon.Count > 0)
            {
                GameDataManager.activityData.RecKillMonData(msg);
            }
        });
        // Dungeons.
        n.On<s2c_lvl_cnt_res>(msg => GameDataManager.playerEnterData.OnLvlCnt(msg));
        n.On<s2c_enter_lvl_res>(msg => GameDataManager.levelData.OnEnterLvl(msg));
        n.On<s2c_leave_lvl_res>(msg => GameDataManager.levelData.OnLeaveLvl(msg));
        n.On<s2c_lvl_info_res>(msg => GameDataManager.levelData.OnLvlInfo(msg));
        n.On<s2c_get_lvlmis_res>(msg => GameDataManager.levelData.OnLvlmis(msg));
        n.On<s2c_lvlshare_res>(msg => GameDataManager.levelData.OnLvlShare(msg));
        n.On<s2c_lvl_record_res>(msg => GameDataManager.levelData.OnLvlRecord(msg));
        n.On<s2c_create_lvl_res>(msg => GameDataManager.levelData.OnCreateLvlRes(msg));
        n.On<s2c_clanter_res>(msg => GameDataManager.levelData.OnClanterRes(msg));
        n.On<s2c_clter_office_awd_res>(msg => GameDataManager.levelData.OnClterOfficeAwd(msg));
        n.On<s2c_clanter_owner_res>(msg => GameDataManager.levelData.OnClanterOwners(msg));
        // The team.
        n.On<s2c_team_info>(msg => GameDataManager.teamData.OnTeamInfo(msg));
        n.On<s2c_leave_team>(msg => GameDataManager.teamData.OnLeaveTeam(msg));
        n.On<s2c_add_teammate>(msg => GameDataManager.teamData.OnAddTeammate(msg));
        n.On<s2c_team_leader_change>(msg => GameDataManager.teamData.OnLeaderChange(msg));
        n.On<s2c_set_dir_join_res>(msg => GameDataManager.teamData.OnDirJoin(msg));
        n.On<s2c_team_invite>(msg => GameDataManager.teamData.OnInvite(msg));
        n.On<s2c_team_join_reqs>(msg => GameDataManager.teamData.OnJoinReqs(msg));
        n.On<s2c_get_pubed_team_res>(msg => GUIManager.Teampanel.get_publish_team(msg));
        n.On<s2c_member_att_change>(msg => GUIManager.MainGUIPanel.refresh_teamRemotePlayerData(msg));
        n.On<s2c_create_team_res>(msg =>
        {
            // The team's condition (tp 1) asks every member to confirm; entering together (tp 2) answers that.
            if (msg.tp == 1)
            {
                GUIManager.Teampanel.SetShowCentPly(msg);
            }
            else if (msg.tp == 2)
            {
                GUIManager.Teampanel.AskTeamBack(msg);
            }
            else
            {
                // Any other type goes to the main HUD.
                GUIManager.MainGUIPanel.SetChuanAndGen(msg);
            }
        });
        // The guild.
        n.On<s2c_get_clan_info_res>(msg => GameDataManager.clanData.OnGetClanInfo(msg));
        n.On<s2c_clan_plys_res>(msg => GameDataManager.clanData.OnClanPlys(msg));
        n.On<s2c_self_clan_info_res>(msg => GameDataManager.clanData.OnSelfClanInfo(msg));
        n.On<s2c_clan_reqs_res>(msg => GameDataManager.clanData.OnClanReqs(msg));
        n.On<s2c_get_clan_task_res>(msg => GUIManager.ClanPanel._clanTask.OnClanTask(msg));
        // Quests, skills, chat and the world.
        n.On<s2c_mis_list>(msg => PlayerManager.Instance.mission.OnMisList(msg));
        n.On<s2c_rmis_info>(msg => PlayerManager.Instance.mission.OnRmisInfo(msg));
        n.On<s2c_mis_state_res>(msg => GameDataManager.missionData.OnMisState(msg));
        n.On<s2c_accept_mis_res>(msg => GameDataManager.missionData.OnAcceptMisRes(msg));
        n.On<s2c_comit_mis_res>(msg => GameDataManager.missionData.OnComitMisRes(msg));
        n.On<s2c_map_change>(msg => MapManager.Instance.OnMapChange(msg));
        n.On<s2c_skills_res>(msg =>
        {
            // The skill data is stored first so the redraw below reads it; reading ClanPanel here
            // creates the panel if it does not exist yet.
            GameDataManager.skillData.OnSkills(msg);
            // The answer to an upgrade: the guild panel's skill tiles show the new levels.
            if (GUIManager.ClanPanel.IsShow())
            {
                GUIManager.ClanPanel.OpenSkill();
            }
        });
        n.On<s2c_chat_msg>(msg => GUIManager.MainGUIPanel.ShowTalkMsg(msg));
        n.On<s2c_drop_items>(msg => GameDataManager.itemData.OnDropItems(msg));
        n.On<s2c_rmv_drop_items>(msg => GameDataManager.itemData.OnRmvDropItems(msg));
        n.On<s2c_query_ply_info_res>(msg => RemotePlayerManager.Instance.OnQueryPlyInfoRes(msg));
        n.On<s2c_boss_hp>(msg => Nordarix.Health.OnBossHp(msg));
        n.On<s2c_mon_enter>(msg => MonsterManager.Instance.Spawn(msg.iid, msg.mid, msg.x, msg.z, msg.collect, msg.friend));
        n.On<s2c_mon_leave>(msg => MonsterManager.Instance.Remove(msg.iid, msg.killed));
        n.On<s2c_ply_enter>(msg => RemotePlayerManager.Instance.AddPlayer(msg.info, msg.x, msg.z));
        n.On<s2c_ply_leave>(msg => RemotePlayerManager.Instance.RemovePlayer(msg.iid));
        // The player's own values.
        n.On<s2c_self_info>(msg => PlayerManager.Instance.OnSelfInfo(msg));
        n.On<s2c_mp_change>(msg => PlayerManager.Instance.OnMpChange(msg));
        n.On<s2c_exp_change>(msg => PlayerManager.Instance.OnExpChange(msg));
        n.On<s2c_pk_state_res>(msg => GameDataManager.generalData.OnPkState(msg));
        n.On<s2c_self_states>(msg => PlayerManager.Instance.OnSelfStates(msg));
        n.On<s2c_pet_change>(msg => PlayerManager.Instance.OnPetChange(msg));
    }

    /// <summary>The arena ladder replies, by the request they answer.</summary>
    static void _onOlarenaLadder(s2c_olarena_ladder msg)
    {
        ActivityData data = GameDataManager.activityData;
        // Values not listed leave the ladder data unchanged.
        switch ((E_ListOption)msg.tp)
        {
            case E_ListOption.E_HighInfo:
                data.refreshChallengePlayerInfo(msg);
                break;
            case E_ListOption.E_OwnInfo:
            // Own-info and clear-info replies both go to refreshSelfInfo.
            case E_ListOption.E_ClearInfo:
                data.refreshSelfInfo(msg);
                break;
            case E_ListOption.E_ReWard:
                data.refreshMaxChallengeTimesMsg(msg);
                break;
            case E_ListOption.E_GetLogInfo:
                data.ManageChallengeLogs(msg);
                break;
            case E_ListOption.E_GetAward:
                data.IsGetAwards(msg);
                break;
        }
    }

    void On<T>(Action<T> handler)
    {
        // The wrapper casts the boxed message back to T. The cast always succeeds because Dispatch
        // only calls it for messages whose type is exactly T.
        _handlers[typeof(T)] = msg => handler((T)msg);
    }

    public void Send(Iclient_requst msg)
    {
        // The request goes directly to the server object; nothing is serialized here.
        Server.Receive(msg);
    }

    void Dispatch(object msg)
    {
        Action<object> handler;
        // A message whose type is a subclass of a registered type finds no handler, because the
        // lookup uses GetType exactly.
        if (_handlers.TryGetValue(msg.GetType(), out handler))
        {
            handler(msg);
        }
        else
        {
            // Unhandled messages are logged and dropped rather than thrown.
            DebugTrace.Log("no handler for " + msg.GetType().Name);
        }
    }
}
