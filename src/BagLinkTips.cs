/*
 * Drives the three chain badges (strengthen, inlay, soul) of a bag panel. CreateChainTile parses
 * server rows into BagLinkTipInfo entries and picks each badge sprite by comparing the row's
 * required level with the role's level. A click turns a badge into an index 0–2 that selects both
 * the tip row and its title, and HandleChainSystemMouseCallBack builds the tooltip through
 * GetChainTipsText. That text is either a plain locked message or current and next tier data
 * packed between the markers cur, curAtt, next, nextAtt and end, which Search_string cuts back
 * into a BagLinkInfo for UIToolTipManager. Tiers are looked up in SvrItemsConfig by the role's
 * total strengthen, stone or soul level, and attribute lines follow the order in the client config
 * entry chain_att_order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// CreateChainTile must run before any click; until then _TipDatas is null and every click handler
/// returns without showing anything.
/// </summary>
public class BagLinkTips : MonoBehaviour {

    public GameObject StrengthenTip;//强化连锁
    public GameObject InlayTip;//镶嵌连锁
    public GameObject SoulTip;//附魂连锁
    /// <summary>
    /// Indexed by the same 0–2 index as _TipDatas, so its order must stay strengthen, inlay, soul.
    /// </summary>
    string[] TitleStrs = { "强化连锁", "镶嵌连锁", "附魂连锁" };
    /// <summary>
    /// Sprite name currently shown per chain, keyed streng, inlay or soul; CreateChainTile replaces
    /// it on each call, so keys from an earlier call never collide with new ones.
    /// </summary>
    Dictionary<string, string> IconName = new Dictionary<string, string>();

    public UISprite StrengthenBg;
    public UISprite InlayBg;
    public UISprite SoulBg;

    /// <summary>
    /// Rows in the order they arrived; clicks read them by position 0–2, so the array given to
    /// CreateChainTile is expected to list strengthen, inlay and soul in that order.
    /// </summary>
    List<BagLinkTipInfo> _TipDatas;

    /// <summary>
    /// Role whose chain levels are shown when _isself is false.
    /// </summary>
    RoleInfo otherinfo;

    bool _isself = true;

    /// <summary>
    /// Last clicked chain; HandleChainSystemMouseCallBack passes it to the tooltip and uses it to
    /// pick the title from TitleStrs.
    /// </summary>
    int index = -1;

    /// <summary>
    /// Set as a side effect of GetChainTipsText and read right after it by
    /// HandleChainSystemMouseCallBack; true means the role is below the chain's needlvl.
    /// </summary>
    bool _notopen = false;

    int curlevel;

    public void Awake()
    {
        // OnClickChain tells the three sources apart by GameObject name, so these objects must
        // keep the names StrengthenTip, InlayTip and SoulTip.
        UIEventListener.Get(StrengthenTip).onClick += OnClickChain;
        UIEventListener.Get(InlayTip).onClick += OnClickChain;
        UIEventListener.Get(SoulTip).onClick += OnClickChain;
    }


    /// <summary>
    /// Reads the sprite recorded by _setData; a key that was never added throws
    /// KeyNotFoundException from the dictionary indexer.
    /// </summary>
    public string GetIcon(string s)
    {
        if (IconName != null)
            return IconName[s];
        else
            return string.Empty;
    }

    /// <summary>
    /// A null or empty array returns early and keeps the previous rows, role and icons.
    /// </summary>
    public void CreateChainTile(Cross.Variant tileDataArray, RoleInfo selfPlayer, bool isself)
    {
        if (tileDataArray == null || tileDataArray.Count == 0) return;
        otherinfo = new RoleInfo();
        _TipDatas = new List<BagLinkTipInfo>();
        // Within one call each id 0–2 may appear only once, because _setData uses Add and a
        // repeated key would throw.
        IconName = new Dictionary<string, string>();
        for (int i = 0; i < tileDataArray.Count; i++)
        {
            BagLinkTipInfo _info = new BagLinkTipInfo();
            Cross.Variant _tileData = tileDataArray[i];
            _info.id = _tileData["id"]._int;
            _info.name = _tileData["name"]._str;
            _info.needlvl = _tileData["needlvl"]._int;
            _info.tipswidth = _tileData["tipswidth"]._int;
            _info.icon = _tileData["icon"]._str;
            _TipDatas.Add(_info);
        }
        otherinfo = selfPlayer;
        _isself = isself;
        _setData(_TipDatas, selfPlayer);
    }

    /// <summary>
    /// Only ids 0, 1 and 2 change a sprite; other ids stay in _TipDatas untouched. A chain is
    /// locked when needlvl exceeds the role level, e.g. needlvl 40 with level 35 shows the grey
    /// sprite, while level 40 shows the row's icon.
    /// </summary>
    void _setData(List<BagLinkTipInfo> data, RoleInfo selfPlayer)
    {
        if (data == null || data.Count == 0) return;
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].id == 0)
            {
                if (data[i].needlvl > selfPlayer.level)
                {
                    StrengthenBg.spriteName = "streng_grey";
                }
                else
                {
                    StrengthenBg.spriteName = data[i].icon;
                }
                IconName.Add("streng", StrengthenBg.spriteName);
            }
            else if (data[i].id == 1)
            {
                if (data[i].needlvl > selfPlayer.level)
                {
                    InlayBg.spriteName = "inlay_grey";
                }
                else
                {
                    InlayBg.spriteName = data[i].icon;
                }
                IconName.Add("inlay", InlayBg.spriteName);
            }
            else if (data[i].id == 2)
            {
                if (data[i].needlvl > selfPlayer.level)
                {
                    SoulBg.spriteName = "soul_grey";
                }
                else
                {
                    SoulBg.spriteName = data[i].icon;
                }
                IconName.Add("soul", SoulBg.spriteName);
            }
        }
    }

    /// <summary>
    /// These entry points pass no role, so the tooltip uses PlayerManager.characterInfo whatever
    /// _isself says.
    /// </summary>
    public void OnClickChainStrengthen()
    {
        index = 0;
        if (_TipDatas == null || _TipDatas.Count == 0) return;
        HandleChainSystemMouseCallBack(_TipDatas[index]);
    }

    public void OnClickChainInlay()
    {
        index = 1;
        if (_TipDatas == null || _TipDatas.Count == 0) return;
        HandleChainSystemMouseCallBack(_TipDatas[index]);
    }

    public void OnClickChainSoul()
    {
        index = 2;
        if (_TipDatas == null || _TipDatas.Count == 0) return;
        HandleChainSystemMouseCallBack(_TipDatas[index]);
    }

    public void OnClickChain(GameObject go)
    {
        index = -1;
        switch (go.name)
        {
            case "StrengthenTip": index = 0; break;
            case "InlayTip": index = 1; break;
            case "SoulTip": index = 2; break;
        }
        if (_TipDatas == null || _TipDatas.Count == 0) return;
        // For the own view no role is passed and the callback falls back to
        // PlayerManager.characterInfo; otherwise the role given to CreateChainTile is used.
        if (_isself)
            HandleChainSystemMouseCallBack(_TipDatas[index]);
        else
            HandleChainSystemMouseCallBack(_TipDatas[index], otherinfo);
    }

    /// <summary>
    /// GetChainTipsText must run before _notopen is read, since it sets that flag, which decides
    /// between the plain locked message and the parsed BagLinkInfo.
    /// </summary>
    void HandleChainSystemMouseCallBack(BagLinkTipInfo tile, RoleInfo _roleinfo = null)
    {
        if (tile == null)
            return;
        if (_roleinfo == null)
        {
            _roleinfo = PlayerManager.characterInfo;
        }

        // isSelf is true here, so an unlocked chain always yields the marker-encoded form parsed
        // below.
        string strText = GetChainTipsText(_roleinfo, tile, false, true);

        if (strText == string.Empty)
            return;

        // Locked: the text is the localized needlvl message and no BagLinkInfo is built.
        if (_notopen)
            UIToolTipManager.Instance.ShowBagLinkInfos(index, TitleStrs[index], null, true, tile.needlvl, strText);
        else
        {
            BagLinkInfo _info = new BagLinkInfo();
            // Each field is the text between two consecutive markers of the string built by
            // GetChainTipsText.
            _info.curlevel = Search_string(strText, "cur", "curAtt");
            _info.curAtt = Search_string(strText, "curAtt", "next");
            _info.nextlevel = Search_string(strText, "next", "nextAtt");
            _info.nextAtt = Search_string(strText, "nextAtt", "end");
            UIToolTipManager.Instance.ShowBagLinkInfos(index, TitleStrs[index], _info, true, tile.needlvl, string.Empty);
        }
    }

    /// <summary>
    /// Returns the text between the first s1 and the next s2 after it, or the whole s if either is
    /// missing. For s = "cur12curAtthpnext20nextAttxend" with s1 "cur" and s2 "curAtt": s1 at 0,
    /// start 3, s2 at 5, result "12"; the other calls give "hp", "20" and "x".
    /// </summary>
    string Search_string(string s, string s1, string s2)
    {
        string result;
        int start = s.IndexOf(s1, 0) + s1.Length;
        int end = s.IndexOf(s2, start);
        // When s1 is missing, start is s1.Length - 1, but this check returns s before that value
        // is used for the substring.
        if (s.IndexOf(s1, 0) == -1 || end == -1)
            return s;
        result = s.Substring(start, end - start);
        return result;
    }


    /// <summary>
    /// Returns empty when the row, its name, the role or svrItemConfig is missing. Otherwise the
    /// result is a locked message, the marker string cur…end when isSelf is true, or readable
    /// current-tier text when it is false.
    /// </summary>
    private string GetChainTipsText(RoleInfo selfplayer, BagLinkTipInfo tiledata, bool hasTitle, bool isSelf)
    {
        if (tiledata == null || tiledata.name == null) return string.Empty;
        if (selfplayer == null) return string.Empty;
        SvrItemsConfig config = LoadConfigManager.svrItemConfig;
        if (config == null)
            return string.Empty;

        string tipStr = string.Empty;

        _notopen = false;
        // Locked branch: the message chosen by row name gets needlvl substituted; any other name
        // formats an empty template.
        if (selfplayer.level < tiledata.needlvl)
        {
            if (tiledata.name == "streng")
            {
                tipStr = SystemManager.database.GetLanguagePark("qianghua", "1");
            }
            else if (tiledata.name == "inlay")
            {
                tipStr = SystemManager.database.GetLanguagePark("xiangqian", "1");
            }
            else if (tiledata.name == "soul")
            {
                tipStr = SystemManager.database.GetLanguagePark("fushu", "1");
            }
            tipStr = DebugTrace.Printf(tipStr, tiledata.needlvl.ToString());
            _notopen = true;
            return tipStr;
        }
        _notopen = false;

        string strDescTemp;
        string _titleDesc;			//title
        string strTipCurLvl = string.Empty;		//描述“当前XX等级属性”
        string strTipCurLvlValue = string.Empty;	//自己当前属性等级
        string strTipCurLvlAttrib = string.Empty;	//自己当前属性
        string strTipNextAttrib;	//自己下级属性
        string strTipNextLvl = string.Empty;		//自己下级属性等级
        string strTipStr;
        // Localized chain type word looked up by row name and substituted into titles, labels and
        // goal text.
        string _descType = SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_type_" + tiledata.name);//文本中替换的属性文字，如：强化，镶嵌...


        if (hasTitle)
        {
            _titleDesc = SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_hastitle");
            _titleDesc = DebugTrace.Printf(_titleDesc, _descType, _descType);
        }
        else
        {
            _titleDesc = string.Empty;
        }

        // Next tier above the role's current one; null means no higher tier exists.
        Cross.Variant serverConfig = getChainServerConfig(selfplayer, tiledata.name);

        if (serverConfig != null)
        {
            strDescTemp = getChainGoalDesc(tiledata.name, _descType, selfplayer, serverConfig);
            strTipNextAttrib = getChainAttributeString(serverConfig);

            // strTipNextLvl is the next tier's min total level, strTipCurLvlValue the role's own
            // total for the same chain type.
            if (tiledata.name == "streng")
            {
                strTipNextLvl = serverConfig["min"]._str;
                strTipCurLvlValue = selfplayer.eqp_flvl_total_lvl.ToString();
            }
            else if (tiledata.name == "inlay")
            {
                strTipNextLvl = serverConfig["min"]._str;
                strTipCurLvlValue = selfplayer.eqp_stone_total_lvl.ToString();
            }
            else if (tiledata.name == "soul")
            {
                strTipNextLvl = serverConfig["min"]._str;
                strTipCurLvlValue = selfplayer.eqp_fh_total_lvl.ToString();
            }
        }
        else
        {
            //变量存储状况
            if (tiledata.name == "streng")
            {
                // Current tier is found by the role's total level for this chain type; a name
                // other than the three leaves serverConfig null and the attribute text empty.
                serverConfig = config.get_eqp_flvl_total_lvl_conf((int)selfplayer.eqp_flvl_total_lvl);
                strTipCurLvlValue = selfplayer.eqp_flvl_total_lvl.ToString();
            }
            else if (tiledata.name == "inlay")
            {
                serverConfig = config.get_eqp_stone_total_lvl_conf((int)selfplayer.eqp_stone_total_lvl);
                strTipCurLvlValue = selfplayer.eqp_stone_total_lvl.ToString();
            }
            else if (tiledata.name == "soul")
            {
                serverConfig = config.get_eqp_fh_total_lvl_conf((int)selfplayer.eqp_fh_total_lvl);
                strTipCurLvlValue = selfplayer.eqp_fh_total_lvl.ToString();
            }

            strTipNextLvl = string.Empty;
            _titleDesc = SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_congratulation");
            _titleDesc = DebugTrace.Printf(_titleDesc, _descType);
            strTipNextAttrib = getChainAttributeString(serverConfig);
            // Top tier reached: the current tier's attributes fill the curAtt slot, next stays
            // empty and the congratulation title sits in nextAtt, so the tooltip shows the current
            // bonus with no further goal.
            strTipStr = "cur" + strTipCurLvlValue + "curAtt" + strTipNextAttrib + "next" + strTipNextLvl + "nextAtt" + _titleDesc + "end";
            return strTipStr;
        }

        // Tier the role already holds; null or without id means no tier reached yet, which leaves
        // the current label and attributes empty.
        Cross.Variant currentSvrCfg = getChainCurrentServerConfig(config, selfplayer, tiledata.name); //当前属性等级
        if (currentSvrCfg != null && currentSvrCfg["id"] != null)
        {
            strTipCurLvl = SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_cur_att");
            // The tier id is written as a localized numeral by NumberToChar.
            strTipCurLvl = DebugTrace.Printf(strTipCurLvl, _descType, NumberToChar(currentSvrCfg["id"]._int));
            strTipCurLvlAttrib = getChainAttributeString(currentSvrCfg);
        }

        if (isSelf)
        {
            // Own view: encoded for Search_string with the next tier's min level and attributes.
            strTipStr = "cur" + strTipCurLvlValue + "curAtt" + strTipCurLvlAttrib + "next" + strTipNextLvl + "nextAtt" + strTipNextAttrib + "end";
        }
        else
        {
            // Other view: readable label plus current attributes, or the no-chain message when the
            // role holds no tier.
            strTipStr = strTipCurLvl + strTipCurLvlAttrib;
            if (strTipStr == string.Empty)
            {
                strTipStr = SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_nochain_add");
                strTipStr = DebugTrace.Printf(strTipStr, _descType);
            }
        }

        return strTipStr;
    }


    /// <summary>
    /// Current tier for type, looked up by the role's matching total level; any other type returns
    /// null.
    /// </summary>
    Cross.Variant getChainCurrentServerConfig(SvrItemsConfig svrItemConf, RoleInfo selfplayer, string type)
    {
        Cross.Variant svrConf = null;

        if (type == "streng")
        {
            svrConf = svrItemConf.get_eqp_flvl_total_lvl_conf((int)selfplayer.eqp_flvl_total_lvl);
        }
        else if (type == "inlay")
        {
            svrConf = svrItemConf.get_eqp_stone_total_lvl_conf((int)selfplayer.eqp_stone_total_lvl);
        }
        else if (type == "soul")
        {
            svrConf = svrItemConf.get_eqp_fh_total_lvl_conf((int)selfplayer.eqp_fh_total_lvl);
        }

        return svrConf;
    }

    /// <summary>
    /// Next tier after the role's current one: with no current tier it asks for tier 1, otherwise
    /// for id + 1, e.g. current id 3 requests tier 4. A null role falls back to
    /// PlayerManager.characterInfo; svrItemConf is not null-checked here, GetChainTipsText checks
    /// it before calling.
    /// </summary>
    Cross.Variant getChainServerConfig(RoleInfo selfplayer, string type)
    {
        Cross.Variant nextConfig = null;
        Cross.Variant currentConfig;

        if (selfplayer == null)
            selfplayer = PlayerManager.characterInfo;

        SvrItemsConfig svrItemConf = LoadConfigManager.svrItemConfig;
        if (type == "streng")
        {
            currentConfig = svrItemConf.get_eqp_flvl_total_lvl_conf((int)selfplayer.eqp_flvl_total_lvl);
            if (currentConfig == null || currentConfig["id"] == null)
            {
                nextConfig = svrItemConf.get_next_eqp_flvl_total_lvl_conf(1);
            }
            else
            {
                nextConfig = svrItemConf.get_next_eqp_flvl_total_lvl_conf(currentConfig["id"]._int + 1);
            }
        }
        else if (type == "inlay")
        {
            currentConfig = svrItemConf.get_eqp_stone_total_lvl_conf((int)selfplayer.eqp_stone_total_lvl);
            if (currentConfig == null || currentConfig["id"] == null)
            {
                nextConfig = svrItemConf.get_next_eqp_stone_total_lvl_conf(1);
            }
            else
            {
                nextConfig = svrItemConf.get_next_eqp_stone_total_lvl_conf(currentConfig["id"]._int + 1);
            }
        }
        else if (type == "soul")
        {
            currentConfig = svrItemConf.get_eqp_fh_total_lvl_conf((int)selfplayer.eqp_fh_total_lvl);
            if (currentConfig == null || currentConfig["id"] == null)
            {
                nextConfig = svrItemConf.get_next_eqp_fh_total_lvl_conf(1);
            }
            else
            {
                nextConfig = svrItemConf.get_next_eqp_fh_total_lvl_conf(currentConfig["id"]._int + 1);
            }
        }

        return nextConfig;
    }

    /// <summary>
    /// Builds a tier label plus a reach-goal sentence; the goal template receives typeName,
    /// required level, current level and required level again, e.g. min 30 with total 18 gives
    /// typeName, 30, 18, 30. Other types leave both levels at 0.
    /// </summary>
    string getChainGoalDesc(string type, string typeName, RoleInfo selfPlayer, Cross.Variant serverConf)
    {
        if (type == null || typeName == null || selfPlayer == null || serverConf == null)
            return string.Empty;

        uint iLevel;
        string chOrder;
        string _result;

        string _range = SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_desc_cur");
        string _goto = SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_desc_reach");

        uint currentLevel = 0;
        uint reqLevel = 0;

        if (type == "streng")
        {
            currentLevel = selfPlayer.eqp_flvl_total_lvl;
            reqLevel = serverConf["min"]._uint;
        }
        else if (type == "inlay")
        {
            currentLevel = selfPlayer.eqp_stone_total_lvl;
            reqLevel = serverConf["min"]._uint;
        }
        else if (type == "soul")
        {
            currentLevel = selfPlayer.eqp_fh_total_lvl;
            reqLevel = serverConf["min"]._uint;
        }

        iLevel = serverConf["id"]._uint;
        chOrder = NumberToChar((int)iLevel);

        _result = DebugTrace.Printf(_range, chOrder) + DebugTrace.Printf(_goto, typeName, reqLevel.ToString(), currentLevel.ToString(), reqLevel.ToString());
        return _result;
    }

    /// <summary>
    /// Composes a numeral from eleven localized entries tips_level_0 to tips_level_10, entry 10
    /// acting as the tens word: 7 gives entry 7; 13 gives entries 10 and 3; 30 gives 3 and 10; 47
    /// gives 4, 10 and 7. Negative input returns empty; num / 10 must stay at most 10, so inputs
    /// above 109 index past the list.
    /// </summary>
    public string NumberToChar(int num)
    {
        if (num < 0)
        {
            return string.Empty;
        }

        string _result;
        List<string> _digits = new List<string>();
        // The eleven lookups run on every call; nothing is cached here.
        for (int i = 0; i < 11; i++)
        {
            _digits.Add(SystemManager.database.GetLanguagePark("mdlg_chainfo", "tips_level_" + i));
        }

        if (num <= 10)
        {
            _result = _digits[num];
        }
        else if (num < 20 && num > 0)
        {
            _result = _digits[10] + _digits[num % 10];
        }
        else if (num % 10 == 0)
        {
            _result = _digits[num / 10] + _digits[10];
        }
        else
        {
            _result = _digits[num / 10] + _digits[10] + _digits[num % 10];
        }
        return _result;
    }

    /// <summary>
    /// Attribute keys in display order from chain_att_order, split on commas and read only once per
    /// component.
    /// </summary>
    string[] cacheorderStr;

    /// <summary>
    /// Emits one line per key, in cacheorderStr order, that exists in the first entry of the tier's
    /// att list; each line is the localized attribute name formatted with "+value" and ends in a
    /// newline. Keys absent from chain_att_order are not shown.
    /// </summary>
    string getChainAttributeString(Cross.Variant servConf)
    {
        string _result = string.Empty;

        if (servConf == null)
        {
            return string.Empty;
        }

        if (cacheorderStr == null)
        {
            cacheorderStr = LoadConfigManager.clientGeneralConfig.GetCommonConf("chain_att_order")._str.split(",");
        }
        string attrib;
        for (int i = 0; i < cacheorderStr.Length; i++)
        {
            attrib = cacheorderStr[i];
            if (servConf["att"][0].ContainsKey(attrib))
            {
                string attrName = SystemManager.database.GetLanguagePark("base_attr_name", attrib);
                _result = _result + DebugTrace.Printf(attrName, "+" + (string)servConf["att"][0][attrib]) + "\n";
            }
        }

        return _result;
    }
}


/// <summary>
/// Row parsed from server data in CreateChainTile; -999 marks a field not filled.
/// </summary>
public class BagLinkTipInfo
{
    /// <summary>
    /// Selects the badge in _setData; name must be streng, inlay or soul for text and tier lookups.
    /// </summary>
    public int id = -999;//强化：0；镶嵌：1
    /// <summary>
    /// Role level needed to unlock the chain; compared with RoleInfo.level.
    /// </summary>
    public int needlvl = -999;
    public string name = string.Empty;
    public string icon = string.Empty;//icon名称
    public int tipswidth = 0;
}


/// <summary>
/// Tooltip fields cut from the marker string by HandleChainSystemMouseCallBack.
/// </summary>
public class BagLinkInfo
{
    public string curlevel;
    public string curAtt;
    public string nextlevel;
    public string nextAtt;
    public string curtitle;
}
