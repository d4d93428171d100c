using System.Collections.Generic;
using NetSocket.Request;

/// <summary>
/// The player's team as the server sends it, and the team requests.
/// </summary>
public class TeamData
{
    /// <summary>The team's id; 0 without a team.</summary>
    public uint team_id;
    /// <summary>The cid of the team's leader.</summary>
    public uint team_leader;
    public List<team_teammate> teammates = new List<team_teammate>();
    /// <summary>The requests to join the player's team.</summary>
    public List<team_join_reqs> join_reqs = new List<team_join_reqs>();
    /// <summary>Join requests are accepted without asking (kept on the client).</summary>
    public bool CheckBoxApplyStatus;
    /// <summary>Other players may join the team directly, as the server last confirmed.</summary>
    public bool CheckBoxInvStatus;

    s2c_team_invite _invite;

    public bool selfHasTeam
    {
        get { return team_id != 0; }
    }

    public bool isLeader
    {
        get { return selfHasTeam && team_leader == PlayerManager.characterInfo.cid; }
    }

    public int TeamPlayNum()
    {
        return teammates.Count;
    }

    /// <summary>The whole team after it was created, joined or changed.</summary>
    public void OnTeamInfo(s2c_team_info msg)
    {
        team_id = msg.tid;
        team_leader = msg.leader;
        teammates = msg.plys;
        CheckBoxInvStatus = msg.dir_join;
        GUIManager.Teampanel.SetIsAddTeam(true);
        GUIManager.Teampanel.set_teammates(teammates);
        GUIManager.Teampanel.SetNowServCopyltpid((int)msg.ltpid);
        GUIManager.MainGUIPanel.set_Team_reqs(teammates);
        GUIManager.MainGUIPanel.JoinTeam(true);
        GUIManager.MainGUIPanel.ChangeAutoffSpriteWhenTidChange(true);
        RemotePlayerManager.Instance.UpdateAlliance();
    }

    /// <summary>A member left or was kicked; when it is the player, the team is gone.</summary>
    public void OnLeaveTeam(s2c_leave_team msg)
    {
        bool self = msg.cid == PlayerManager.characterInfo.cid;
        if (self)
        {
            team_id = 0;
            team_leader = 0;
            teammates = new List<team_teammate>();
            GUIManager.Teampanel.changeAllTeamMate();
        }
        else
        {
            teammates.RemoveAll(t => t.cid == msg.cid);
        }
        GUIManager.Teampanel.remove_teammate(msg.cid);
        GUIManager.MainGUIPanel.set_Team_reqs(teammates);
        RemotePlayerManager.Instance.UpdateAlliance();
        if (self)
        {
            GUIManager.MainGUIPanel.JoinTeam(false);
            GUIManager.MainGUIPanel.ChangeAutoffSpriteWhenTidChange(false);
        }
    }

    /// <summary>A player joined the team; the panel shows the list it was given, which now holds the member.</summary>
    public void OnAddTeammate(s2c_add_teammate msg)
    {
        teammates.Add(msg.ply);
        GUIManager.Teampanel.add_teammate(msg.ply);
        GUIManager.MainGUIPanel.set_Team_reqs(teammates);
        RemotePlayerManager.Instance.UpdateAlliance();
    }

    public void OnLeaderChange(s2c_team_leader_change msg)
    {
        team_leader = msg.cid;
        GUIManager.Teampanel.set_team_leader(msg.cid);
        GUIManager.MainGUIPanel.set_Team_reqs(teammates);
    }

    public void OnDirJoin(s2c_set_dir_join_res msg)
    {
        CheckBoxInvStatus = msg.dir_join;
    }

    /// <summary>An invitation to a team: kept until answered, shown as the team tip on the HUD.</summary>
    public void OnInvite(s2c_team_invite msg)
    {
        _invite = msg;
        GUIManager.MainGUIPanel.ShowBottomTip(3, true);
    }

    /// <summary>The requests to join; with auto-accept on, each is accepted at once, as the leader's accept does.</summary>
    public void OnJoinReqs(s2c_team_join_reqs msg)
    {
        join_reqs = msg.reqs;
        if (CheckBoxApplyStatus)
        {
            foreach (team_join_reqs req in join_reqs.ToArray())
            {
                confirm_join_team_req(req.cid, true);
            }
        }
        GUIManager.Teampanel.set_join_reqs(join_reqs);
        GUIManager.Teampanel.setApplyRed(join_reqs.Count > 0);
        if (join_reqs.Count > 0)
        {
            GUIManager.MainGUIPanel.ShowBottomTip(6, true);
        }
    }

    /// <summary>Asks whether to accept the pending invitation and answers it.</summary>
    public void ShowInviteTip()
    {
        if (_invite == null)
        {
            return;
        }
        s2c_team_invite invite = _invite;
        _invite = null;
        string text = invite.name + SystemManager.database.GetLanguagePark("lan_panel", "team_invite");
        UIToolTipManager.Instance.ShowDialogTip(text, () => _confirmInvite(invite.tid, true), () => _confirmInvite(invite.tid, false));
    }

    void _confirmInvite(uint tid, bool accept)
    {
        c2s_confirm_invite req = new c2s_confirm_invite();
        req.tid = tid;
        req.accept = accept;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Asks for the current join requests and shows their list.</summary>
    public void Add_join_req()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_team_join_reqs());
        UIToolTipManager.Instance.ShowApplyPanelTip();
    }

    public void join_team_req(uint tid, uint ltpid, int npcid, uint ldiff)
    {
        c2s_join_team_req req = new c2s_join_team_req();
        req.tid = tid;
        req.ltpid = ltpid;
        req.npcid = npcid;
        req.ldiff = ldiff;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Answers a join request; the request is answered and leaves the list.</summary>
    public void confirm_join_team_req(uint cid, bool accept)
    {
        c2s_confirm_join_team_req req = new c2s_confirm_join_team_req();
        req.cid = cid;
        req.accept = accept;
        NetworkManager.ClientHandle.Send(req);
        join_reqs.RemoveAll(r => r.cid == cid);
    }

    public void invite_join_team(uint cid, string msg)
    {
        c2s_invite_join_team req = new c2s_invite_join_team();
        req.cid = cid;
        req.msg = msg;
        NetworkManager.ClientHandle.Send(req);
    }

    public void create_teamToLtpid(uint ltpid, uint costTp, uint ldiff)
    {
        c2s_create_team req = new c2s_create_team();
        req.ltpid = ltpid;
        req.cost_tp = costTp;
        req.ldiff = ldiff;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Sets the team's dungeon goal; ltpid 0 clears it.</summary>
    public void change_teamType(uint ltpid, uint costTp, uint ldiff)
    {
        c2s_change_team_type req = new c2s_change_team_type();
        req.ltpid = ltpid;
        req.cost_tp = costTp;
        req.ldiff = ldiff;
        NetworkManager.ClientHandle.Send(req);
    }

    public void publish_team(int tp, uint ltpid, uint ldiff)
    {
        c2s_publish_team req = new c2s_publish_team();
        req.tp = tp;
        req.ltpid = ltpid;
        req.ldiff = ldiff;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Asks whether the team may enter the dungeon (tp 1).</summary>
    public void AskTeamCondition(uint ltpid, uint costTp, uint ldiff)
    {
        _sendCondition(1, ltpid, costTp, ldiff);
    }

    /// <summary>Asks to enter the dungeon with the team (tp 2).</summary>
    public void AskEnterCondition(uint ltpid, uint costTp, uint ldiff)
    {
        _sendCondition(2, ltpid, costTp, ldiff);
    }

    void _sendCondition(int tp, uint ltpid, uint costTp, uint ldiff)
    {
        c2s_team_condition req = new c2s_team_condition();
        req.tp = tp;
        req.ltpid = ltpid;
        req.cost_tp = costTp;
        req.ldiff = ldiff;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Asks for cnt published teams from begin; ltpid 0 means every dungeon.</summary>
    public void get_pubed_team(int begin, int cnt, int ltpid)
    {
        c2s_get_pubed_team req = new c2s_get_pubed_team();
        req.begin = begin;
        req.cnt = cnt;
        req.ltpid = ltpid;
        NetworkManager.ClientHandle.Send(req);
    }

    public void msg_set_dir_join(bool dirJoin)
    {
        c2s_set_dir_join req = new c2s_set_dir_join();
        req.dir_join = dirJoin;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Teleports to the team member cid.</summary>
    public void msg_set_chuansong(uint cid)
    {
        c2s_team_chuansong req = new c2s_team_chuansong();
        req.cid = cid;
        NetworkManager.ClientHandle.Send(req);
    }

    public void leave_team()
    {
        NetworkManager.ClientHandle.Send(new c2s_leave_team());
    }

    public void kick_team_member(uint cid)
    {
        c2s_kick_team_member req = new c2s_kick_team_member();
        req.cid = cid;
        NetworkManager.ClientHandle.Send(req);
    }

    public void change_team_leader(uint cid)
    {
        c2s_change_team_leader req = new c2s_change_team_leader();
        req.cid = cid;
        NetworkManager.ClientHandle.Send(req);
    }
}

namespace NetSocket.Request
{
    public class c2s_create_team : Iclient_requst
    {
        public uint ltpid;
        public uint cost_tp;
        public uint ldiff;
    }

    public class c2s_change_team_type : Iclient_requst
    {
        public uint ltpid;
        public uint cost_tp;
        public uint ldiff;
    }

    public class c2s_publish_team : Iclient_requst
    {
        public int tp;
        public uint ltpid;
        public uint ldiff;
    }

    public class c2s_team_condition : Iclient_requst
    {
        public int tp;
        public uint ltpid;
        public uint cost_tp;
        public uint ldiff;
    }

    public class c2s_get_pubed_team : Iclient_requst
    {
        public int begin;
        public int cnt;
        public int ltpid;
    }

    public class c2s_set_dir_join : Iclient_requst
    {
        public bool dir_join;
    }

    public class c2s_team_chuansong : Iclient_requst
    {
        public uint cid;
    }

    public class c2s_leave_team : Iclient_requst
    {
    }

    public class c2s_kick_team_member : Iclient_requst
    {
        public uint cid;
    }

    public class c2s_change_team_leader : Iclient_requst
    {
        public uint cid;
    }

    public class c2s_confirm_invite : Iclient_requst
    {
        public uint tid;
        public bool accept;
    }

    public class c2s_get_team_join_reqs : Iclient_requst
    {
    }

    /// <summary>The player's team; ltpid is its dungeon goal (0 none).</summary>
    public class s2c_team_info
    {
        public uint tid;
        public uint leader;
        public uint ltpid;
        public bool dir_join;
        public List<team_teammate> plys = new List<team_teammate>();
    }

    public class s2c_add_teammate
    {
        public team_teammate ply;
    }

    /// <summary>The member cid left the team.</summary>
    public class s2c_leave_team
    {
        public uint cid;
    }

    public class s2c_team_leader_change
    {
        public uint cid;
    }

    public class s2c_set_dir_join_res
    {
        public bool dir_join;
    }

    /// <summary>The player cid (name) invites the player into team tid.</summary>
    public class s2c_team_invite
    {
        public uint tid;
        public uint cid;
        public string name;
    }
}
