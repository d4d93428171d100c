using UnityEngine;

/// <summary>
/// A member slot of the team panel: name, level, head and the member's state (near, far, offline).
/// </summary>
public class teamprefab : MonoBehaviour
{
    public UILabel nameLab;
    public UILabel levelLab;
    public UISprite head;
    public GameObject memberInfo;
    public GameObject farMark;
    public UIButton button;

    public uint cid;
    public bool online;

    /// <summary>Shows a member; null makes the slot an empty one.</summary>
    public void SetData(team_teammate member)
    {
        memberInfo.SetActive(member != null);
        cid = member != null ? member.cid : 0;
        online = member != null && member.online;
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
    }

    /// <summary>Lets the slot be clicked (the leader's view) or not.</summary>
    public void SetIsClick(bool click)
    {
        button.isEnabled = click;
    }

    /// <summary>0 near, 1 online but far away, 2 offline (the head greyed).</summary>
    public void SetPlyState(int state)
    {
        farMark.SetActive(state == 1);
        head.SetGray(state == 2);
    }
}
