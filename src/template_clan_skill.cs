/*
 * Fills one clan skill tile from a Cross.Variant holding "skid", "max" and optional "cur" and
 * "nxt" level entries, and sends a level-up request when clicked. InitData picks one of three
 * layouts. With no "cur", the skill is unlearned and shown at level 0. With no "nxt", the skill is
 * maxed, so the button is greyed and the current bonus is shown. Otherwise the tile shows the
 * current level over the maximum, with the next bonus. The unlearned and partial layouts are then
 * locked when the clan level is below the next level's clan_lvl.
 */
using System;
using UnityEngine;

public class template_clan_skill : MonoBehaviour
{
	public UILabel attrName;

	public UILabel attrValue;

	public UILabel cost;

	public UILabel state;

	public UIButton btn_up;

	public UISprite btn_back;

	public UILabel btn_backLabel;

	public GameObject itemParent;

	private GuiBagItem awardItem;

	private Cross.Variant _skillData;

	public GameObject expendLab;

	public UILabel maxUp;

	/// <summary>
	/// Loaded lazily from the att_sort config by getAtt or getAttStr, then kept for the component's
	/// lifetime.
	/// </summary>
	private string[] cacheatts_sort;

	/// <summary>
	/// In the maxed layout, color1 colours the plus sign and color2 colours the bonus value.
	/// </summary>
	private string color1 = "[00ff00]";

	private string color2 = "[0164a9]";

	private void Awake()
	{
		awardItem = GuiBagItemTools.instance.CreateGuiBagItems(itemParent.transform, 1, 85f)[0];
	}

	public void InitData(Cross.Variant skilldata)
	{
		// Each call resets the max-level label, the cost label, the button and its grey state, so
		// a reused tile starts from the enabled state.
		maxUp.gameObject.SetActive(false);
		expendLab.SetActive(true);
		_skillData = skilldata;
		awardItem.SetValue((int)_skillData["skid"], BagItemType.Skill);
		attrName.text = SystemManager.database.GetLanguagePark("skillName", (string)_skillData["skid"]);
		// The cost comes from the next level, so a maxed skill with no nxt shows 0.
		if (_skillData.ContainsKey("nxt"))
		{
			cost.text = (string)_skillData["nxt"]["clang"];
		}
		else
		{
			cost.text = "0";
		}
		btn_up.enabled = true;
		btn_back.SetGray(false);
		btn_backLabel.effectColor = new Color(0.79607844f, 0.28235295f, 0f, 1f);
		// This branch requires nxt with an att list, because it builds the tip from the first
		// next-level attribute.
		if (!_skillData.ContainsKey("cur"))
		{
			attrValue.text = "0 / " + (string)_skillData["max"] + "级";
			state.text = getAtt(_skillData["nxt"]["att"][0]);
		}
		else if (!_skillData.ContainsKey("nxt"))
		{
			// Maxed layout: both sides of the level text show max, the button is disabled and
			// greyed, and the cost line is swapped for the max-level label.
			attrValue.text = (string)_skillData["max"] + " / " + (string)_skillData["max"] + "级";
			btn_up.enabled = false;
			btn_back.SetGray(true);
			btn_backLabel.effectColor = new Color(0.6392157f, 0.6392157f, 0.6392157f, 1f);
			maxUp.gameObject.SetActive(true);
			maxUp.text = "已满级";
			expendLab.SetActive(false);
			// Each matching key overwrites state.text. When cur.att[0] holds several of these
			// keys, the last match in this order is shown; with hp_in_add and def_in_add both
			// present, the def_in_add text wins.
			if (_skillData["cur"]["att"][0].ContainsKey("hp_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "5") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["hp_in_add"]._str + "[-]";
			}
			if (_skillData["cur"]["att"][0].ContainsKey("atk_rate_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "6") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["atk_rate_in_add"]._str + "[-]";
			}
			if (_skillData["cur"]["att"][0].ContainsKey("miss_rate_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "7") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["miss_rate_in_add"]._str + "[-]";
			}
			if (_skillData["cur"]["att"][0].ContainsKey("matk_rate_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "8") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["matk_rate_in_add"]._str + "[-]";
			}
			if (_skillData["cur"]["att"][0].ContainsKey("mmiss_rate_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "9") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["mmiss_rate_in_add"]._str + "[-]";
			}
			if (_skillData["cur"]["att"][0].ContainsKey("mdef_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "10") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["mdef_in_add"]._str + "[-]";
			}
			if (_skillData["cur"]["att"][0].ContainsKey("matk_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "11") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["matk_in_add"]._str + "[-]";
			}
			if (_skillData["cur"]["att"][0].ContainsKey("def_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "12") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["def_in_add"]._str + "[-]";
			}
			if (_skillData["cur"]["att"][0].ContainsKey("atk_in_add"))
			{
				string statName = "[C7BA9C]" + SystemManager.database.GetLanguagePark("skillName", "13") + "[-]";
				state.text = statName + color1 + "+" + color2 + _skillData["cur"]["att"][0]["atk_in_add"]._str + "[-]";
			}
			// Returns early, so a maxed skill never reaches the clan-level lock below.
			return;
		}
		else
		{
			attrValue.text = (string)_skillData["cur"]["lv"] + " / " + (string)_skillData["max"] + "级";
			state.text = getAtt(_skillData["nxt"]["att"][0]);
		}
		// Runs for the unlearned and partial layouts. With clan level 2 and nxt.clan_lvl 4, the
		// tip is replaced by the unlock text and the button is disabled and greyed.
		if (GameDataManager.clanData.GetClanBaseInfo().lvl < (uint)_skillData["nxt"]["clan_lvl"])
		{
			state.text = "[ff3838]" + (string)_skillData["nxt"]["clan_lvl"] + "级军团解锁[-]";
			btn_back.SetGray(true);
			btn_backLabel.effectColor = new Color(0.6392157f, 0.6392157f, 0.6392157f, 1f);
			btn_up.enabled = false;
		}
	}

	/// <summary>
	/// Only the text for the last key of atts is returned. sortIndex, the sort position, is computed but
	/// never used to order anything.
	/// </summary>
	protected string getAtt(Cross.Variant atts)
	{
		if (cacheatts_sort == null)
		{
			// The config is read and split once per component, then reused.
			cacheatts_sort = LoadConfigManager.clientGeneralConfig.GetCommonConf("att_sort")._str.split(",");
		}
		int sortIndex;
		string valueText;
		string tipText = string.Empty;
		foreach (string strKey in atts.StrKeys)
		{
			sortIndex = Array.IndexOf(cacheatts_sort, strKey);
			if (sortIndex == -1)
			{
				// Keys missing from att_sort get a position after every listed key.
				sortIndex = cacheatts_sort.Length + 1;
			}
			// Each value is converted by ChangeThousandToHundred, wrapped in green markup and
			// inserted into the key's skill_tips text. An empty map returns an empty string.
			valueText = LoadConfigManager.clientGeneralConfig.ChangeThousandToHundred(strKey, (int)atts[strKey]).ToString();
			valueText = "[00ff00]" + valueText + "[-]";
			tipText = SystemManager.database.GetLanguagePark("skill_tips", strKey);
			tipText = DebugTrace.Printf(tipText, valueText);
		}
		return tipText;
	}

	private string getAttStr(Cross.Variant atts)
	{
		if (cacheatts_sort == null)
		{
			cacheatts_sort = LoadConfigManager.clientGeneralConfig.GetCommonConf("att_sort")._str.split(",");
		}
		int sortIndex;
		string valueText = string.Empty;
		// Each array element is used both as a key and to index atts, and only the last value text
		// is returned; an empty array gives an empty string.
		foreach (Cross.Variant item in atts._arr)
		{
			string strKey = (string)item;
			sortIndex = Array.IndexOf(cacheatts_sort, strKey);
			if (sortIndex == -1)
			{
				sortIndex = cacheatts_sort.Length + 1;
			}
			valueText = LoadConfigManager.clientGeneralConfig.ChangeThousandToHundred(strKey, (int)atts[strKey]).ToString();
			valueText = "[00ff00]" + valueText + "[-]";
		}
		return valueText;
	}

	public void OnClickbtn()
	{
		// isCanSendMsg is set before SendSkillUpMsg is called with this tile's skid and 1.
		GameDataManager.skillData.isCanSendMsg = true;
		GameDataManager.skillData.SendSkillUpMsg((uint)_skillData["skid"], 1);
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}
}
