using System.Collections.Generic;
using Cross;
using UnityEngine;

/// <summary>A texture widget that loads its texture by name.</summary>
public class TextureManager : MonoBehaviour
{
    public UITexture texture;

    public void LoadTextureNow(string name)
    {
        LuaHelper.LoadTexture(name, delegate(Texture2D tex)
        {
            texture.mainTexture = tex;
        });
    }
}

/// <summary>
/// The tower page of the dungeon panel: reset and buy counts, chapter, the floor tiles, the
/// selected floor's drops, current floor and first pass, and the player's model. Clicking a floor
/// tile shows that floor's details through the panel.
/// </summary>
public class NineContent : MonoBehaviour
{
    public GuiModelBag ModelTrans;
    public UILabel resetCnt;
    public UILabel restBuyCnt;
    public UILabel chapterLab;
    public TextureManager chapterTex;
    public GameObject[] floors;
    public UILabel[] floorNames;
    public UILabel[] bossNames;
    public GameObject[] floorLocks;
    public GameObject[] floorSelects;
    public GuiBagItem[] dropItems;
    public RichText[] dropExchanges;
    public UILabel curFloor;
    public UILabel firstPass;

    List<Variant> _tiles = new List<Variant>();

    void Awake()
    {
        for (int i = 0; i < floors.Length; i++)
        {
            UIEventListener.Get(floors[i]).onClick = OnClickFloor;
        }
    }

    /// <summary>The texture name of a chapter's art.</summary>
    public static string ChapterTextureName(int chapter)
    {
        return "tower_chapter_" + chapter;
    }

    /// <summary>Shows the player's own model.</summary>
    public void SetPlayer3DShow()
    {
        RoleInfo role = PlayerManager.characterInfo;
        ModelTrans.SpawnGuiCharModel(ModelTrans.transform, role.carr, (int)role.sex, 0, 0, 150f, false, false, null, 0f, false, false);
        SetCha3DVsb(true);
    }

    public void SetCha3DVsb(bool visible)
    {
        ModelTrans.gameObject.SetActive(visible);
    }

    public void SetResetCnt(string text)
    {
        resetCnt.text = text;
    }

    public void SetRestBuyCnt(string text)
    {
        restBuyCnt.text = text;
    }

    public void SetChapter(int chapter)
    {
        chapterLab.text = chapter.ToString();
        chapterTex.LoadTextureNow(ChapterTextureName(chapter));
    }

    /// <summary>Shows the floor tiles (name, boss, locked unless enterable) and opens the selected one.</summary>
    public void SetTowerTileInfo(List<Variant> tiles)
    {
        _tiles = tiles;
        Variant selected = null;
        for (int i = 0; i < floors.Length; i++)
        {
            floors[i].SetActive(i < tiles.Count);
            if (i >= tiles.Count)
            {
                continue;
            }
            floorNames[i].text = tiles[i]["lvlname"]._str;
            bossNames[i].text = tiles[i]["bossName"]._str;
            floorLocks[i].SetActive(!tiles[i]["enter"]._bool);
            floorSelects[i].SetActive(tiles[i]["select"]._bool);
            if (tiles[i]["select"]._bool)
            {
                selected = tiles[i];
            }
        }
        if (selected != null)
        {
            GUIManager.pad_CopyMap.RefreshTowerDropItemPage(selected);
        }
    }

    /// <summary>Shows the drops {tpid, cnt, exchange}; slots past them are hidden.</summary>
    public void SetDropAwd(List<Variant> items)
    {
        for (int i = 0; i < dropItems.Length; i++)
        {
            dropItems[i].SetActive(i < items.Count);
            dropExchanges[i].gameObject.SetActive(i < items.Count);
            if (i < items.Count)
            {
                dropItems[i].SetValue(items[i]["tpid"]._int);
                dropItems[i].SetItemNum(items[i]["cnt"] != null ? items[i]["cnt"]._int : 1, 1);
                dropExchanges[i].SetText(items[i]["exchange"]._str);
            }
        }
    }

    /// <summary>Shows "cur/max" floors.</summary>
    public void SetCurFloor(string cur, string max)
    {
        curFloor.text = cur + "/" + max;
    }

    /// <summary>Shows the first player to pass the floor {name, tm}; tm is missing when none has.</summary>
    public void SetFirstPass(Variant pass)
    {
        firstPass.text = pass["tm"] == null ? pass["name"]._str : pass["name"]._str + "  " + pass["tm"]._str;
    }

    void OnClickFloor(GameObject go)
    {
        int idx = System.Array.IndexOf(floors, go);
        for (int i = 0; i < floorSelects.Length; i++)
        {
            floorSelects[i].SetActive(i == idx);
        }
        GUIManager.pad_CopyMap.RefreshTowerDropItemPage(_tiles[idx]);
    }
}
