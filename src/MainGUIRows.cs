using System;
using NetSocket.Request;
using UnityEngine;

/// <summary>A quest line of the main HUD's tracker.</summary>
public class missionTemplate : MonoBehaviour
{
    public UILabel desc;
}

/// <summary>A state (buff) icon of the main HUD: its icon, stack count and whether it is a blessing.</summary>
public class template_main_buff : MonoBehaviour
{
    public UISprite icon;
    public UILabel cnt;
    public GameObject blessMark;

    /// <summary>Shows a state; kind 1 is the player's own, 2 a blessing.</summary>
    public void UpdateBuff(int kind, RoleState state)
    {
        icon.spriteName = state.id.ToString();
        cnt.text = state.cnt > 1 ? state.cnt.ToString() : string.Empty;
        blessMark.SetActive(kind == 2);
    }
}

/// <summary>A chat line of the main HUD: the channel mark and "sender：text".</summary>
public class template_main_chat : MonoBehaviour
{
    public UISprite channel;
    public UILabel content;

    public void UpdateMsg(s2c_chat_msg msg)
    {
        channel.spriteName = "chat_" + msg.tp;
        content.text = (msg.cid == 0 ? string.Empty : msg.nm + "：") + msg.msg;
    }
}

/// <summary>
/// A team member slot of the main HUD: name, level, head, health, leader and follow marks, and the
/// selection that opens its action buttons. A click calls ActionOnClick with the slot.
/// </summary>
public class template_main_team : MonoBehaviour
{
    public UILabel nameLab;
    public UILabel levelLab;
    public UISprite head;
    public UISlider hpBar;
    public GameObject selectbg;
    public GameObject leaderMark;
    public GameObject genSuiMark;

    public team_teammate data;
    public bool isShowArrBtn;
    public Action<template_main_team> ActionOnClick;

    /// <summary>Shows a member; null empties and hides the slot.</summary>
    public void SetPlayerData(team_teammate member)
    {
        data = member;
        leaderMark.SetActive(false);
        genSuiMark.SetActive(false);
        SetSelectbg(false);
        gameObject.SetActive(member != null);
        if (member == null)
        {
            return;
        }
        nameLab.text = member.name;
        levelLab.text = member.level.ToString();
        if (member.data != null)
        {
            head.spriteName = "head_" + member.data.carr + "_" + member.data.sex + "_" + member.data.camp;
        }
        // The bar shows this member's health: the player's own as he has it; another's as the member keeps it, else as
        // its player in view has it.
        RemotePlayerInfo info;
        if (member.cid == PlayerManager.characterInfo.cid)
        {
            member.hp = PlayerManager.characterInfo.hp;
            member.max_hp = PlayerManager.characterInfo.max_hp;
        }
        else if (member.max_hp == 0 && RemotePlayerManager.Instance.RemotePlayerInfos.TryGetValue(RemotePlayerManager.Instance.get_iid_by_cid(member.cid), out info))
        {
            member.hp = info.hp;
            member.max_hp = info.max_hp;
        }
        hpBar.value = member.max_hp > 0 ? (float)member.hp / member.max_hp : 0f;
    }

    public void SetTeamLeader()
    {
        leaderMark.SetActive(true);
    }

    /// <summary>Marks the slot selected (its action buttons open) or not.</summary>
    public void SetSelectbg(bool selected)
    {
        isShowArrBtn = selected;
        selectbg.SetActive(selected);
    }

    public void SetGenSui(bool following)
    {
        genSuiMark.SetActive(following);
    }

    /// <summary>Shows the member's new level and health; the member and its player in the scene keep them.</summary>
    public void _setRemotePlayerData(s2c_member_att_change change)
    {
        if (data == null || data.cid != change.cid)
        {
            return;
        }
        data.level = change.level;
        data.hp = change.hp;
        data.max_hp = change.max_hp;
        levelLab.text = change.level.ToString();
        hpBar.value = change.max_hp > 0 ? (float)change.hp / change.max_hp : 0f;
        uint iid = RemotePlayerManager.Instance.get_iid_by_cid(data.cid);
        RemotePlayerInfo info;
        if (RemotePlayerManager.Instance.RemotePlayerInfos.TryGetValue(iid, out info))
        {
            info.level = change.level;
            info.hp = change.hp;
            info.max_hp = change.max_hp;
        }
    }

    void OnClick()
    {
        if (data != null && ActionOnClick != null)
        {
            ActionOnClick(this);
        }
    }
}

/// <summary>The main HUD's combat power display.</summary>
public class ShowPowerAndAdd : MonoBehaviour
{
}

/// <summary>The main HUD's boss damage ranking.</summary>
public class BossHurtRank : MonoBehaviour
{
}
