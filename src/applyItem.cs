/*
 * Shows one pending team join request as a list row and lets the user accept or decline it.
 * SetData copies the request's cid, carr and sex into fields and fills the name, carr, level and
 * head widgets from them. Start wires the yes and no buttons to _yes and _no, which send
 * confirm_join_team_req with the stored cid and true or false. SetData should run before either
 * button is clicked, since both handlers read cid as last stored.
 */
using UnityEngine;

public class applyItem : MonoBehaviour
{
    public UILabel lableCarr;
    public UISprite headIcon;
    public UILabel teamName;
    public UILabel teamNum;
    public UILabel teamMuBiao;
    public UILabel lableLevel;
    public GameObject noBtn;
    public GameObject yesBtn;

    team_join_reqs _data;
    uint cid;
    uint ltpid;
    uint carr;
    uint sex;


    void Start()
    {
        UIEventListener.Get(yesBtn.gameObject).onClick =  _yes;
        UIEventListener.Get(noBtn.gameObject).onClick = _no;
    }

    /// <summary>
    /// A null request leaves every field and widget as it was.
    /// </summary>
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
        _sethead();
    }

    /// <summary>
    /// Runs after SetData has stored _data, carr and sex. The sprite name comes from sex alone when
    /// camp is 0; otherwise it comes from carr, sex and camp, so carr 3, sex 1 and camp 2 give
    /// head_3_1_2.
    /// </summary>
    void _sethead()
    {
        if (null != teamName)
        {
            if (_data.camp == 0)
            {
                headIcon.spriteName = "head_"+sex;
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
            teamName.text =txt;
        }
    }

    /// <summary>
    /// A carr outside 1 to 4 leaves str empty, so the label keeps its previous text.
    /// </summary>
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
                    str = "yi";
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
    /// Only acceptance also calls SetApplyData on the apply panel tip; _no sends the refusal alone.
    /// </summary>
    public void _yes(GameObject go)
    {
        GameDataManager.teamData.confirm_join_team_req(cid, true);
        UIToolTipManager.Instance.ToolApplyPanelTip.SetApplyData();
    }

    public void _no(GameObject go)
    {
        GameDataManager.teamData.confirm_join_team_req(cid, false);
    }
}
