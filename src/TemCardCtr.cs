/*
 * Controls one level card in the copy map. The record form of InitCard turns a server record into
 * a title, stars, rewards and an open, passed or locked state, then passes them to the plain
 * overload that draws the card. After that it picks which reward titles show, based on the copy
 * map's current tab (_singleRadioIdx), and loads a background texture chosen by InitType and num.
 * A record marked select becomes the copy map's selected card, and ClickMessage pushes this card's
 * state into the copy map's lower panel.
 */
using UnityEngine;

public class TemCardCtr : MonoBehaviour
{

    public UISprite[] Stars;
    public UITexture BgTex;
    public UILabel UpText;
    public UILabel _award1;
    public GameObject _award1_title;
    public GameObject _award2_title;
    public UILabel _award3_title;
    public UILabel _award2;
    public UILabel LevelText;
    public GameObject Finished;
    public GameObject Tips;
    public UISprite itemSprite;
    /// <summary>
    /// CurrentIndex is this card's 0-based position, which is sent to the copy map as index plus 1.
    /// </summary>
    int CurrentStar;
    bool isFinished;
    int CurrentIndex;
    bool isOpen;
    /// <summary>
    /// starNum is the star score from the last record and is passed on to the lower panel by
    /// ClickMessage.
    /// </summary>
    public int starNum;
    public bool isshow = true;

    public void InitCard(Cross.Variant data, int index, int InitType, int num)
    {
        CurrentIndex = index;
        string title = string.Empty;
        int Star = 0;
        string award1 = string.Empty;
        string award2 = string.Empty;
        string lvl = string.Empty;

        // Each of score, exp and gold is optional, and missing keys leave 0 or an empty string.
        if (data.ContainsKey("score"))
        {
            Star = (int)data["score"];
        }

        if (data.ContainsKey("exp"))
        {
            award1 = data["exp"]._str;
        }

        if (data.ContainsKey("gold"))
        {
            award2 = data["gold"]._str;
        }
        
        starNum = Star;

        // If the record names an item whose config cannot be found, the method returns here and
        // none of the card's other fields are updated.
        if (data.ContainsKey("itm_id")&& data["itm_id"]._int > 0)
        {
            Cross.Variant itemConf = LoadConfigManager.svrItemConfig.get_item_conf((uint)data["itm_id"]);
            if (itemConf == null)
            {
                return;
            }
            _award3_title.text = SystemManager.database.GetLanguagePark("itemname", (string)data["itm_id"]) 
                                + " : "+(string)data["itm_cnt"];
        }

        // InitType above 1 uses a difficulty title built from idx plus 1; for example, idx 0 reads
        // "diff_1". Other types use the level title, numbered from index plus 1, with needlvl as
        // the level text.
        if (InitType > 1)
        {
            if (data.ContainsKey("idx"))
            {
                title = SystemManager.database.GetLanguagePark("team_lvl", "diff_" + ((int)data["idx"] + 1));
            }
        }
        else
        {
            title = SystemManager.database.GetLanguagePark("common", "level_title") + ":" +
                   SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_level_" + (index + 1));
            if (data.ContainsKey("needlvl"))
            {
                lvl = data["needlvl"]._str;
            }
        }

        // isFinish encodes the state for the overload: 1 is open, 0 is passed and 2 is locked. Any
        // other state string leaves it at 0 and keeps the previous isOpen.
        int isFinish = 0;

        if ((string)data["state"] == "open")
        {
            isFinish = 1;
            isOpen = true;
            BgTex.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        else if ((string)data["state"] == "pass")
        {
            isFinish = 0;
            isOpen = true;
            isshow = false;
            BgTex.color = new Color(0, 0, 0, 1.0f);
        }
        else if ((string)data["state"] == "lock")
        {
            isFinish = 2;
            isOpen = false;
            BgTex.color = new Color(0, 0, 0, 1.0f); 
            // For InitType above 1, locked cards at index 1 and 2 show an unlock tip in place of
            // the level text.
            if (InitType > 1)
            {
                if (index == 1)
                {
                    lvl = SystemManager.database.GetLanguagePark("ui_text", "multilevel_Tips1");
                }
                else if (index == 2)
                {
                    lvl = SystemManager.database.GetLanguagePark("ui_text", "multilevel_Tips2");
                }
            }
        }

        // An empty texture name means the overload loads no texture. The background is loaded at
        // the end of this method instead.
        InitCard(Star, string.Empty, title, award1, award2, lvl, isFinish, (string)data["state"] == "lock");
        // A selected card records its index as the static SelectIndex, scrolls into view and fills
        // the lower panel just as a click does.
        if (data.ContainsKey("select") && data["select"]._bool)
        {
            Pad_CopyMap.SelectIndex = index;
            GUIManager.pad_CopyMap.MoveScrollView(index);
            ClickMessage();
        }
        // All reward widgets are reset to their defaults first, then adjusted for the current tab.
        itemSprite.gameObject.SetActive(true);
        _award1_title.SetActive(true);
        _award2_title.SetActive(true);
        _award3_title.gameObject.SetActive(false);
        if (GUIManager.pad_CopyMap._singleRadioIdx == 0)
        {
            itemSprite.gameObject.SetActive(false);
        }
        else if (GUIManager.pad_CopyMap._singleRadioIdx == 1)
        {
            _award1_title.SetActive(true);
            _award2_title.SetActive(true);
        }
        else if (GUIManager.pad_CopyMap._singleRadioIdx == 4)
        {
            _award1_title.SetActive(false);
            _award2_title.SetActive(false);
            _award3_title.gameObject.SetActive(true);
        }
        else if (GUIManager.pad_CopyMap._singleRadioIdx >= 2 && GUIManager.pad_CopyMap._singleRadioIdx <= 5)
        {
            _award2_title.SetActive(false);
            _award3_title.gameObject.SetActive(true);
        }
        else
        {
            _award3_title.gameObject.SetActive(true);
            itemSprite.gameObject.SetActive(false);
        }
        // num 0 selects one pair of texture names and any other value selects the second pair.
        // InitType values other than 0 and 1 load no background.
        if (num == 0)
        {
            switch (InitType)
            {
                case 0: LuaHelper.LoadTexture("copymap_jyfb", _setBGTexture); break;
                case 1: LuaHelper.LoadTexture("copymap_zbfb", _setBGTexture); break;
            } 
        }
        else
        {
            switch (InitType)
            {
                case 0: LuaHelper.LoadTexture("fb_jymjIn", _setBGTexture); break;
                case 1: LuaHelper.LoadTexture("fb_bsmjIn", _setBGTexture); break;
            }
        }
    }
    /// <summary>
    /// Releases all four background textures that InitCard may have loaded, whichever one was
    /// actually used.
    /// </summary>
    void OnDisable()
    {
        
        LuaHelper.UnloadObject("copymap_jyfb");
        LuaHelper.UnloadObject("copymap_zbfb");
        LuaHelper.UnloadObject("fb_bsmjIn");
        LuaHelper.UnloadObject("fb_jymjIn");
    }

    void _setBGTexture(Texture2D txt)
    {
        // A null texture leaves the current background in place.
        if (txt != null)
        {
            BgTex.mainTexture = txt;
        }
    }
    void SetBGTexture(Texture2D txt)
    {
    }

    public void InitCard(int starCount, string TexName, string textUp, string award1, string award2, string levelText, int isFinish, bool locked)
    {
        CurrentStar = starCount;
        // Only isFinish 0 counts as finished and shows the Finished marker.
        isFinished = (isFinish == 0);
        for (var i = 0; i < Stars.Length; i++)
        {
            // The first starCount sprites are filled and the rest are empty. For example,
            // starCount 2 with three sprites gives two filled stars and one empty star.
            if (i < starCount)
            {
                Stars[i].spriteName = "星星2";
            }
            else
            {
                Stars[i].spriteName = "星星2空";
            }
        }
        if (!TexName.IsNullOrEmpty())
        {
            LuaHelper.LoadTexture(TexName, (Texture2D obj) => {
                BgTex.mainTexture = obj;
            });
        }
        UpText.text = textUp;
        _award1.text = award1;
        _award2.text = award2;
        LevelText.text = levelText;
        Finished.SetActive(isFinished);
        // Tips follows locked, and isFinish 2 forces it on regardless. isshow is true only for
        // isFinish 1, the open card, which is also the only one drawn at full colour.
        Tips.SetActive(locked);
        if (isFinish == 2)
        {
            Tips.SetActive(true);
            isshow = false;
            BgTex.color = new Color(0, 0, 0, 1f);
        }
        else if (isFinish == 0)
        {
            isshow = false;
            BgTex.color = new Color(0, 0, 0, 1f);
        }
        else if (isFinish == 1)
        {
            isshow = true;
            BgTex.color = new Color(1f, 1f, 1f, 1f);
        }
    }


    public void ClickMessage()
    {
        // Fills the copy map's lower panel with this card's open flag, title and stars, then
        // refreshes the level info using the 1-based level number.
        GUIManager.pad_CopyMap.InitDownContent(isOpen, UpText.text, starNum);
        GUIManager.pad_CopyMap.RefreshSingleLvlInfo((uint)(CurrentIndex + 1));
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1"); 
    }


    public void ClickItemMessage()
    {
        // Scrolls to and selects this card before opening its award window.
        GUIManager.pad_CopyMap.MoveScrollView(CurrentIndex);
        ClickMessage();
        GUIManager.pad_CopyMap.ShowAwardItemWindow(CurrentIndex);
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1"); 
        
    }
}
