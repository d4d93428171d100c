using System.Collections.Generic;
using Cross;
using UnityEngine;

/// <summary>One rank of the nobility table: its requirements and its stats now and at the next rank.</summary>
public class Nobdata
{
    public int index;
    public int needlvl;
    public int lvl;
    public string prestige;
    public int nobpt;
    public int star;
    public List<ArrDescr> atts;
    public List<ArrDescr> nextatts;
}

/// <summary>A stat line: its name, its value text and its sort key.</summary>
public class ArrDescr
{
    public string name;
    public string value;
    public int index;
}

/// <summary>The skill page of the nobility panel: the skill icons of the current tier.</summary>
public class TaitanSkillPage : MonoBehaviour
{
    public UISprite[] skillIcons;

    /// <summary>Shows the rows' icons; slots past the rows are hidden.</summary>
    public void SetSkills(Variant skills)
    {
        int count = skills != null ? skills.Count : 0;
        for (int i = 0; i < skillIcons.Length; i++)
        {
            skillIcons[i].gameObject.SetActive(i < count);
            if (i < count)
            {
                skillIcons[i].spriteName = skills[i]["icon"]._str;
            }
        }
    }
}

/// <summary>A tier of the nobility preview: its icon and number; a click shows its model.</summary>
public class PreviewItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel tierLab;
    public GameObject selectMark;

    Variant _row;

    public void SetData(Variant row, int tier)
    {
        _row = row;
        icon.spriteName = row["icon"]._str;
        tierLab.text = (tier + 1).ToString();
    }

    /// <summary>Shows this tier's model on the panel and marks this tier as the one shown.</summary>
    public void OnClickShowModel()
    {
        foreach (PreviewItem item in transform.parent.GetComponentsInChildren<PreviewItem>())
        {
            item.selectMark.SetActive(item == this);
        }
        GUIManager.WuxunPanel.AddModeToPanel(_row["avatarid"]._int);
    }

    void OnClick()
    {
        OnClickShowModel();
    }
}
