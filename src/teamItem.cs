/*
 * Shows one team in a team list and asks to join it when the add button is clicked. SetData copies
 * tid, ltpid, ldiff, leader carr and sex from a team_info record and writes the name, member
 * count, target, carr, level and head sprite. joinTeam first runs SvrLevelDataCondition on ltpid,
 * which reads level configs and player data and may show a tip or a confirm dialog. A join request
 * goes out directly only when that check returns true, or later through _yesGo when the player
 * confirms the dialog.
 */
using UnityEngine;
using Cross;

public class teamItem : MonoBehaviour
{
    public UILabel lableCarr;
    public UISprite headIcon;
    public UILabel teamName;
    public UILabel teamNum;
    public UILabel teamMuBiao;
    public UILabel lableLevel;
    public GameObject addBtn;

    private team_info _data;
    private uint Tid;
    private uint ltpid;
    private uint carr;
    private uint sex;
    private uint diff;

    /// <summary>
    /// These level-id lists are read once per instance, on the first check with a nonzero target,
    /// and reused afterwards.
    /// </summary>
    Variant ginfo1;
    string[] lvlids1;

    Variant ginfo2;
    string[] lvlids2;


    void Start()
    {
        UIEventListener.Get(addBtn.gameObject).onClick = this.joinTeam;
    }

    public void SetData(team_info data)
    {
        if (data == null)
            return;

        _data = data;
        Tid = data.tid;
        ltpid = data.ltpid;
        diff = data.ldiff;
        carr = data.lcarr;
        sex = data.lsex;
        _setteamName(data.lname);
        _setteamNumber(data.curcnt);
        _setteamMuBiao((int)ltpid);
        _setCarr(carr);
        _setLevel(data.llevel);
        _sethead();
    }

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

    void _setteamName(string txt)
    {
        if (null != teamName)
        {
            teamName.text = "[C7BA9C]" + txt + "[-][ff0000]的队伍[-]";
        }
    }

    void _setLevel(uint level)
    {
        if (null != lableLevel)
        {
            lableLevel.text = level + "级";
        }
    }

    /// <summary>
    /// A carr outside 1 to 4 writes an empty string and so clears the label.
    /// </summary>
    void _setCarr(uint _carr)
    {
        if (null != lableCarr)
        {
            string str = string.Empty;
            switch (_carr)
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
            lableCarr.text = str;
        }
    }


    /// <summary>
    /// A target of 0 shows fixed placeholder text. Any other id is looked up in the zuduifuben
    /// language section as zuduifuben_ plus the id, e.g. zuduifuben_12.
    /// </summary>
    void _setteamMuBiao(int tpid)
    {
        if (null != teamMuBiao)
        {
            if (tpid == 0)
            {
                teamMuBiao.text = "目标：[e9c793]无[-]";
            }
            else
            {
                teamMuBiao.text = "目标：[e9c793]" + SystemManager.database.GetLanguagePark("zuduifuben", "zuduifuben_"+tpid) + "[-]";
            }
        }
    }

    void _setteamNumber(uint count)
    {
        if (null != teamNum)
        {
            string str = string.Empty;
            if (count < 5)
            {
                str = "[f90808]";
            }
            teamNum.text = "队伍人数：" + str + count + "[-]/5";
        }
    }

    /// <summary>
    /// Returns true at once for target 0. Otherwise the id must appear in the first list (entry 0
    /// of group 1) or the second (entry 1 of group 2); if it is in neither, the result is false and
    /// no request is sent. For a listed id it reads the first difficulty's min and lv, the
    /// remaining free count and the player's level. It uses carrlvl instead of level when the first
    /// attchk holds that key.
    /// </summary>
    bool SvrLevelDataCondition(uint tpid )
    {
        if (tpid == 0) return true;

        if (ginfo1 == null)
        {
            ginfo1 = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(1);
            lvlids1 = ginfo1[0]["ltpid"]._str.split(",");
        }
        if (ginfo2 == null)
        {
            ginfo2 = LoadConfigManager.clientGeneralConfig.GetSinglelvlInfos(2);
            lvlids2 = ginfo2[1]["ltpid"]._str.split(",");
        }

        Variant ginfo = null;
        string[] lvlids = null;

        if (System.Array.IndexOf<string>(lvlids1, tpid.ToString()) > -1)
        {
            ginfo = ginfo1;
            lvlids = lvlids1;
        }
        else if (System.Array.IndexOf<string>(lvlids2, tpid.ToString()) > -1)
        {
            ginfo = ginfo2;
            lvlids = lvlids2;
        }


        if (lvlids!=null && lvlids.Length > 0 && System.Array.IndexOf<string>(lvlids, tpid.ToString()) > -1)
        {


            Variant level_data = LoadConfigManager.svrLevelConfig.get_level_data(tpid);
            int minlvl = level_data["diff_lvl"]._arr[0]["attchk"]._arr[0]["min"];
            Variant infos = LoadConfigManager.clientGeneralConfig.GetAutoToLevel(tpid);

            uint difflv = level_data["diff_lvl"]._arr[0]["lv"];
            Variant levelCnt = GameDataManager.playerEnterData.GetLevelCntInfo(tpid, (int)difflv);
            int freeCnt = levelCnt["free_cnt"];

            uint plvl = PlayerManager.characterInfo.level;

            Variant attchk = checks.ChkToObj(level_data["diff_lvl"]._arr[0]["attchk"]._arr[0]); //这里有可能不止一个条件，但目前只一个条件
            if (attchk.ContainsKey("carrlvl"))
            {
                plvl = (uint)(PlayerManager.characterInfo.carrlvl);
            }

            // With minlvl 30 and plvl 25, the tip ends in 30. A minlvl under 20, say 5, is
            // replaced by the transfer text transfar_5.
            if (plvl < minlvl)
            {
                string str = minlvl.ToString();
                if (minlvl < 20)
                {
                    str = SystemManager.database.GetLanguagePark("transfer", "transfar_" + minlvl);
                }
                UIToolTipManager.Instance.ShowPopTipMessage("目标副本等级要求最小"+str, PopTipMsgType.SYSMSG_TYPE_MIDMSG);
                return false;
            }

            if (freeCnt <= 0)
            {
                UIToolTipManager.Instance.ShowPopTipMessage("您的目标副本次数已用完过，请明天再来参加哦~！", PopTipMsgType.SYSMSG_TYPE_MIDMSG);
                return false;
            }

            // Above maxlvl the check still returns false, and the join is sent only if the player
            // confirms through _yesGo.
            if (plvl> (uint)infos["maxlvl"])
            {
                UIToolTipManager.Instance.ShowDialogTip("目标副本等级低于您的实际等级，确认要加入吗？", _yesGo, null);
                return false;
            }

            

            return true;
        }
        return false;
    }

    void _yesGo()
    {
        GameDataManager.teamData.join_team_req(Tid, 0, 0, diff);
    }

    /// <summary>
    /// The click sound plays whenever Tid is nonzero, even when the check blocks the request.
    /// </summary>
    public void joinTeam(GameObject go )
    {
        if (Tid > 0)
        {
            if (SvrLevelDataCondition(ltpid ) )
            {
                ///加入队伍申请
                GameDataManager.teamData.join_team_req(Tid, 0, 0, diff);
            }

            GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
        }
    }
}
