/*
 * Shows one player as an invite-list row and sends a team invite when its add button is clicked.
 * SetData copies cid, carr and sex, fills the name, carr, level and head widgets, and uses
 * sameteam to choose between the add button and a grey one. Start binds only the add button, to
 * inviteJoinTeam. The invite uses the cid stored by the last SetData call.
 */
using UnityEngine;

public class inviteItem : MonoBehaviour
{
    public UILabel lableCarr;
    public UISprite headIcon;
    public UILabel teamName;
    public UILabel teamNum;
    public UILabel teamMuBiao;
    public UILabel lableLevel;
    public GameObject addBtn;
    public GameObject GreyBtn;

     team_join_reqs _data;
    uint cid;
    uint ltpid;
    uint carr;
    uint sex;

    void Start()
    {
        UIEventListener.Get(addBtn.gameObject).onClick = this.inviteJoinTeam;

    }

    public void SetData(team_join_reqs data)
    {
        if (data == null)
            return ;

        _data = data;
        cid = data.cid;
      
        carr = data.carr;
        sex = data.sex;
        _setplayerName(data.name);
        _setplayerCarr(data.carr);
        _setplayerlevel(data.level);
        _setBtn(data.sameteam);
        _sethead();
    }

    /// <summary>
    /// When camp is 0 the name is head_ plus sex, e.g. head_2. Otherwise it is head_ then carr, sex
    /// and camp joined by underscores, so carr 1, sex 2 and camp 1 give head_1_2_1.
    /// </summary>
    void _sethead()
    {
        if (null != teamName)
        {
            if (_data.camp == 0)
            {
                headIcon.spriteName = "head_" + sex;
            }
            else
            {
                headIcon.spriteName = "head_" + carr + "_" + sex + "_" + _data.camp;
               
            }            
        }
    }

    void _setplayerName(string txt)
    {
        if (null != teamName)
        {
            teamName.text = txt;
        }
    }

    void _setplayerCarr(uint carr)
    {
        if (null != lableCarr)
        {
            string str = string.Empty;
            switch (carr)
            {
                case 1:
                    str = "dao";
                    break;
                case 2:
                    str = "jian";
                    break;
                case 3:
                    str = "qiang";
                    break;
                case 4:
                   str = "gong";
                    break;
            }
            if (!string.IsNullOrEmpty(str))
            {
                lableCarr.text = str;
            }
        }
    }

    void _setplayerlevel(uint lvl)
    {
        if (null != lableLevel)
        {
            lableLevel.text = lvl + "级";
        }
    }

    /// <summary>
    /// A value of 1 hides addBtn and shows GreyBtn, and 2 does the reverse. Any other value, or a
    /// missing button, leaves both as they were.
    /// </summary>
    void _setBtn(uint same)
    {
        if (null != GreyBtn && null != addBtn)
        {
            if (same == 1)
            {
                addBtn.SetActive(false);
                GreyBtn.SetActive(true);
            }
            else if (same == 2)
            {
                addBtn.SetActive(true);
                GreyBtn.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A cid of 0, as before any SetData, sends nothing and shows no tip. Otherwise the tip, the
    /// invite with an empty second argument and the click sound go out in that order.
    /// </summary>
    public void inviteJoinTeam(GameObject go)
    {
        if (cid > 0)
        {
            UIToolTipManager.Instance.ShowPopTipMessage("已发送邀请", PopTipMsgType.SYSMSG_TYPE_MIDMSG);
            GameDataManager.teamData.invite_join_team(cid, string.Empty);
            GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
       }
    }
}
