using System;
using Cross;
using NetSocket.Request;
using UnityEngine;

/// <summary>
/// A row's name label. Assigning a plain string (as for Object.name) gives a name that is not
/// bound to a label.
/// </summary>
public class RowName
{
    UILabel _label;
    string _text;

    public RowName(UILabel label)
    {
        _label = label;
    }

    public string text
    {
        get { return _label != null ? _label.text : _text; }
        set
        {
            if (_label != null)
            {
                _label.text = value;
            }
            else
            {
                _text = value;
            }
        }
    }

    public static implicit operator RowName(string text)
    {
        RowName name = new RowName(null);
        name._text = text;
        return name;
    }
}

/// <summary>
/// A ranked player of the clan or camp war page: name and head. `name.text` writes the label;
/// assigning a string to `name` renames the row's object.
/// </summary>
public class template_act_rank : MonoBehaviour
{
    public UILabel nameLab;
    public UISprite head;

    public uint cid;

    public new RowName name
    {
        get { return new RowName(nameLab); }
        set { gameObject.name = value.text; }
    }

    /// <summary>Empties a clan war row (no player holds the office).</summary>
    public void CleanClanWar()
    {
        cid = 0;
        Clean();
    }

    /// <summary>Empties the name and head.</summary>
    public void Clean()
    {
        nameLab.text = string.Empty;
        head.spriteName = string.Empty;
    }

    /// <summary>Keeps the player holding this row; the name and head come with UpdateDataHead.</summary>
    public void UpdateData(msg_clanter_show_ply ply)
    {
        cid = ply.cid;
    }

    /// <summary>The reply to the player query: shows the name and head.</summary>
    public void UpdateDataHead(uint cid, s2c_query_ply_info_res data)
    {
        nameLab.text = data.name;
        head.spriteName = "head_" + data.carr + "_" + data.sex + "_" + data.camp;
        RemotePlayerManager.Instance.backActlist.Remove(cid);
    }
}

/// <summary>
/// An activity button of the hall's online list: icon, time and state; picking it makes it the
/// hall's current activity and shows its rewards.
/// </summary>
public class ActivityPrefab : MonoBehaviour
{
    public UISprite iconImg;
    public UILabel timeLab;
    public UISprite icon;
    public UISprite showSprite;

    Variant _data;

    public void SetInfo(string iconimg, string timeStr, string iconName, string show, Variant data)
    {
        _data = data;
        iconImg.spriteName = iconimg;
        timeLab.text = timeStr;
        icon.spriteName = iconName;
        showSprite.spriteName = show;
    }

    /// <summary>Makes this the current activity (its button's index is the name of its parent).</summary>
    public void OnClickAct()
    {
        ActivityHall hall = GUIManager.ActivityHallPanel;
        hall.currAct = _data;
        hall.ActIndex = int.Parse(transform.parent.name);
        hall.ShowItems();
    }

    void OnClick()
    {
        OnClickAct();
    }
}

/// <summary>An arena challenger as the ladder shows it; a monster's id is its monster id.</summary>
public class ChallengeData
{
    public bool ismon;
    public uint id;
    public string name;
    public uint level;
    public uint rank;
    public uint combpt;
    public uint carr;
    public uint sex;

    public ChallengeData(msg_olarena_challenge challenger)
    {
        ismon = challenger.ismon;
        id = challenger.id;
        name = challenger.name;
        level = challenger.level;
        rank = challenger.rank;
        combpt = challenger.combpt;
        carr = challenger.carr;
        sex = challenger.sex;
    }
}

/// <summary>
/// An arena challenger's card: model, name, level, rank and power, greyed when another is picked,
/// with an attack button. A click calls ActionOnClick with the card.
/// </summary>
public class ModePanel : MonoBehaviour
{
    public GuiModelBag model;
    public UILabel nameLab;
    public UILabel levelLab;
    public UILabel rankLab;
    public UILabel combptLab;
    public UISprite bg;
    public GameObject atkBtn;

    public ChallengeData data;
    public Action<ModePanel> ActionOnClick;

    public void SetValue(ChallengeData challenger)
    {
        data = challenger;
        nameLab.text = challenger.name;
        levelLab.text = challenger.level.ToString();
        rankLab.text = (challenger.rank + 1).ToString();
        combptLab.text = challenger.combpt.ToString();
        if (challenger.ismon)
        {
            model.SpawnNuiModel(model.transform, (int)challenger.id, 150f, 0f);
        }
        else
        {
            model.SpawnGuiCharModel(model.transform, (int)challenger.carr, (int)challenger.sex, 0, 0, 150f, false, false, null, 0f, false, false);
        }
    }

    public void SetShowAtk(bool show)
    {
        atkBtn.SetActive(show);
    }

    public void SetModeGray(bool gray)
    {
        bg.SetGray(gray);
    }

    void OnClick()
    {
        if (ActionOnClick != null)
        {
            ActionOnClick(this);
        }
    }
}

/// <summary>An arena log line: the opponent, the result and the rank after.</summary>
public class LogTemplate : MonoBehaviour
{
    public UILabel content;

    public void SetValue(msg_olarena_logs log)
    {
        string format = SystemManager.database.GetLanguagePark("newpanel", log.win ? "logWin" : "logLose");
        content.text = DebugTrace.Printf(format, log.name, log.rank.ToString());
    }
}

/// <summary>A rank band of the arena daily reward: the band and its items.</summary>
public class TemplateReward : MonoBehaviour
{
    public UILabel rankLab;
    public GuiBagItem[] items;

    /// <summary>Shows a row {rnk_b, rnk_e, itm: [{id, cnt}]}; slots past its items are hidden.</summary>
    public void SetValue(Variant row)
    {
        rankLab.text = string.Format(SystemManager.database.GetLanguagePark("newpanel", "ranklab"), row["rnk_b"]._str, row["rnk_e"]._str);
        int count = row["itm"] != null ? row["itm"].Count : 0;
        for (int i = 0; i < items.Length; i++)
        {
            items[i].SetActive(i < count);
            if (i < count)
            {
                items[i].SetValue(row["itm"][i]["id"]._int);
                items[i].SetItemNum(row["itm"][i]["cnt"]._int);
            }
        }
    }
}
