/*
 * Builds and drives a rank-progression panel for the player's character. nobilityShow turns server
 * rank config plus stats summed from equipped gear (getwhEqpAtt) into one Nobdata row and one stat
 * dictionary per rank, and SetCondition, SetATT and GetForce then index those lists by the
 * character's noblv, so refreshPanel must run nobilityShow first. A second tab fills a bag grid
 * with items whose pos is 16 to 22 and ten equipment slots, and a preview tab lists one model per
 * tier of sublvl ranks. The spawned 3D model under modelParent gets its render queue matched to
 * the panel's draw call every LateUpdate.
 */
using Cross;
using NetSocket.Request;
using System;
using System.Collections.Generic;
using UnityEngine;

public class pad_Wuxun : PadBase
{
	/// <summary>
	/// Ranks per model tier.
	/// </summary>
	private const int sublvl = 5;

	public UITexture MainBg;

	public UISprite[] StarList;

	/// <summary>
	/// Created on the first drag and attached to the first child of modelParent, which is where the
	/// spawned model sits.
	/// </summary>
	private UIDragRotation _dragRotate;

	private Transform coreModel;

	public GuiModelBag modelParent;

	public TaitanSkillPage SkillsPage;

	public GameObject btn_UpGrade;

	public GameObject btn_UpGradeGr;

	public GameObject Taitan;

	public GameObject TaitanEqp;

	public GuiBagItem[] gbisBagItem;

	public Transform BagItemList;

	public GameObject UpGradePage;

	public GameObject SkillPage;

	public GameObject PreviewPage;

	public Transform PreviewList;

	private TaitanSkillPage taitanSkillPage;

	/// <summary>
	/// Avatar id last passed to the spawner. It starts at 0, and AddModeToPanel spawns nothing
	/// while the requested id equals it.
	/// </summary>
	private int lastModelID;

	/// <summary>
	/// Keyed by tier (0, 1, 2, ...), holding the skill-list entry at every sublvl-th rank.
	/// SetTaitanPage relies on these keys running without gaps from 0.
	/// </summary>
	private Dictionary<int, Variant> TaitanModels;

	/// <summary>
	/// Keyed by rank index, holding every entry of the skill list for the character's carr.
	/// refreshmodel reads avatarid from it.
	/// </summary>
	private Dictionary<int, Variant> TaitanDatas;

	/// <summary>
	/// Stat keys in display order, split from the "att_sort" client config on first use and then
	/// shared by getAtt and getNextAtt.
	/// </summary>
	private string[] arrTmp;

	private bool firstopen = true;

	private bool isshowpad = true;

	/// <summary>
	/// Reset to true in OnDisable, so the first UpGradeBtn event after each opening is treated as
	/// the initial one.
	/// </summary>
	private bool isfirstChange = true;

	/// <summary>
	/// One row per rank, with index 0 as the base row. It is rebuilt by nobilityShow with stats, or
	/// by nobilityShowTest without them.
	/// </summary>
	private List<Nobdata> _nobilityData = new List<Nobdata>();

	/// <summary>
	/// Five slots per side, created once in SetEquipments. AddEquipments and DelEquipments do
	/// nothing while these arrays are null.
	/// </summary>
	private GuiBagItem[] WxEquipmentItemsLeft;

	private GuiBagItem[] WxEquipmentItemsRight;

	public GameObject EqpListRight;

	public GameObject EqpLisLeft;

	public UIAtlas roleAltas;

	public UILabel labRoleName;

	public GameObject AttList;

	public GameObject BgList;

	public UILabel NeedLvl;

	public UILabel NeedNob;

	public UILabel Zdl;

	public UILabel lvlname;

	public GameObject EqpBtn;

	public UIToggle AttTog;

	/// <summary>
	/// Recomputed on every OnClick_btn call from the character's level and points against the next
	/// row.
	/// </summary>
	private bool IsCanUpgrade;

	/// <summary>
	/// Per-rank stat dictionaries that run parallel to _nobilityData. GetForce reads [noblv] and
	/// then clears the list, so refreshPanel must call nobilityShow before GetForce each time.
	/// </summary>
	private List<Dictionary<string, int>> TempNowATTlist = new List<Dictionary<string, int>>();

	private PreviewItem[] PreviewItems;

	/// <summary>
	/// InitTaitanPage hides surplus preview items only on its first run.
	/// </summary>
	private bool _firstInitTaitanData = true;

	/// <summary>
	/// GetTaitanModels runs here, so TaitanDatas and TaitanModels exist before any refreshmodel or
	/// preview call reads them.
	/// </summary>
	private void Awake()
	{
		UIEventListener.Get(modelParent.gameObject).onDrag += OnDragObject;
		gbisBagItem = BagItemList.GetComponentsInChildren<GuiBagItem>();
		PreviewItems = PreviewList.GetComponentsInChildren<PreviewItem>();
		SetBagItems();
		taitanSkillPage = SkillPage.transform.GetComponent<TaitanSkillPage>();
		GetTaitanModels((uint)PlayerManager.characterInfo.carr);
	}

	public void OnClickBtnRemark()
	{
		string text = SystemManager.database.GetLanguagePark("taitan", "question");
		UIToolTipManager.Instance.ShowHelpTip(text);
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}

	/// <summary>
	/// Slots with an index below bagOpenCount are unlocked and clickable, and the rest are locked
	/// with no click handler. When the bag index map is null, every slot keeps its current state.
	/// </summary>
	public void SetBagItems()
	{
		if (PlayerManager.bagPacks.BagItemPackIndexs == null)
		{
			return;
		}
		for (int i = 0; i < gbisBagItem.Length; i++)
		{
			if (i < PlayerManager.bagPacks.bagOpenCount)
			{
				gbisBagItem[i].SetLock(false);
				gbisBagItem[i].posType = PositionType.Bag;
				gbisBagItem[i].ActionOnClick = OnClickItem;
			}
			else
			{
				gbisBagItem[i].SetLock(true);
				gbisBagItem[i].posType = PositionType.Bag;
				gbisBagItem[i].ActionOnClick = null;
			}
		}
	}

	public void OnClickItem(GuiBagItem gbi)
	{
		UIToolTipManager.Instance.ShowPad(true, gbi.bagItem);
	}

	/// <summary>
	/// Only the first slot holding an item with this id is touched. If the bag still holds the
	/// item, the slot's count and display are refreshed; otherwise the slot is emptied.
	/// </summary>
	public void UpdateBagItems(uint id, bool bol = false)
	{
		if (gbisBagItem == null)
		{
			return;
		}
		for (int i = 0; i < gbisBagItem.Length; i++)
		{
			if (gbisBagItem[i].bagItem != null && gbisBagItem[i].bagItem.info.id == id)
			{
				if (PlayerManager.bagPacks.BagItemPackIndexs.ContainsKey(id))
				{
					gbisBagItem[i].posType = PositionType.Bag;
					gbisBagItem[i].SetItemNum((int)gbisBagItem[i].bagItem.info.cnt);
					gbisBagItem[i].UpdateBagItemShow();
					gbisBagItem[i].ActionOnClick = OnClickItem;
				}
				else
				{
					gbisBagItem[i].SetValue(null);
					gbisBagItem[i].posType = PositionType.Bag;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Every slot is emptied and slots from bagOpenCount onward are locked again. SelectedItem then
	/// refills the grid from the bag, so the grid always reflects the bag's current contents.
	/// </summary>
	public void SwitchToggleShowItemByType()
	{
		for (int i = 0; i < gbisBagItem.Length; i++)
		{
			gbisBagItem[i].SetValue(null);
			if (i >= PlayerManager.bagPacks.bagOpenCount)
			{
				gbisBagItem[i].SetLock(true);
				gbisBagItem[i].posType = PositionType.Bag;
				gbisBagItem[i].ActionOnClick = null;
			}
		}
		SelectedItem();
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}

	/// <summary>
	/// Arrows are only set on filled slots that have an arrow sprite, whose template tp is 3, and
	/// whose attchk passes for the character. A comparison result of 1 shows the up sprite, -1 the
	/// down sprite, and 0 hides the arrow; any other slot keeps its previous arrow.
	/// </summary>
	public void CheckBagItemScore()
	{
		if (gbisBagItem == null)
		{
			return;
		}
		for (int i = 0; i < gbisBagItem.Length; i++)
		{
			BagItem bagItem = gbisBagItem[i].bagItem;
			if (bagItem != null && !(gbisBagItem[i].upSprite == null) && bagItem.baseItemTemp.ContainsKey("tp") && bagItem.baseItemTemp["tp"]._int == 3 && bagItem.baseItemTemp.ContainsKey("conf") && checks.is_attchk_bagPad(bagItem.baseItemTemp["conf"]["attchk"], PlayerManager.characterInfo))
			{
				int better = PlayerManager.bagPacks.is_better_equip_BagPad(bagItem.info, PlayerManager.characterInfo, bagItem.baseItemTemp["conf"]);
				if (better == 1)
				{
					gbisBagItem[i].SetUpSpriteName("向上箭头");
					gbisBagItem[i].upSprite.gameObject.SetActive(true);
				}
				else if (better == -1)
				{
					gbisBagItem[i].SetUpSpriteName("向下箭头");
					gbisBagItem[i].upSprite.gameObject.SetActive(true);
				}
				else if (better == 0)
				{
					gbisBagItem[i].upSprite.gameObject.SetActive(false);
				}
			}
		}
	}

	public void PutItemInCurrentPackage(BagItem bi)
	{
		// Only items whose template pos lies in 16 to 22 inclusive are shown. Each goes into the
		// first slot with no item in index order, so low unlocked slots fill first. When no slot
		// is empty, the item is not shown.
		if (bi.GetBaseItemTempValue("pos") != null && (bi.GetBaseItemTempValue("pos")._int32 >= 16 && bi.GetBaseItemTempValue("pos")._int32 <= 22) && gbisBagItem != null)
		{
			for (int i = 0; i < gbisBagItem.Length; i++)
			{
				if (gbisBagItem[i].bagItem == null)
				{
					gbisBagItem[i].SetValue(bi);
					gbisBagItem[i].ActionOnClick = OnClickItem;
					// The arrow rules here are the same ones CheckBagItemScore applies, but only
					// for the item just placed.
					if (gbisBagItem[i].upSprite != null && bi.baseItemTemp.ContainsKey("tp") && bi.baseItemTemp["tp"]._int == 3 && bi.baseItemTemp.ContainsKey("conf") && checks.is_attchk_bagPad(bi.baseItemTemp["conf"]["attchk"], PlayerManager.characterInfo))
					{
						int better = PlayerManager.bagPacks.is_better_equip_BagPad(bi.info, PlayerManager.characterInfo, bi.baseItemTemp["conf"]);
						if (better == 1)
						{
							gbisBagItem[i].SetUpSpriteName("向上箭头");
							gbisBagItem[i].upSprite.gameObject.SetActive(true);
						}
						else if (better == -1)
						{
							gbisBagItem[i].SetUpSpriteName("向下箭头");
							gbisBagItem[i].upSprite.gameObject.SetActive(true);
						}
						else if (better == 0)
						{
							gbisBagItem[i].upSprite.gameObject.SetActive(false);
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Empties only the first slot holding this id.
	/// </summary>
	public void RemoveBagItem(uint id)
	{
		if (gbisBagItem == null)
		{
			return;
		}
		for (int i = 0; i < gbisBagItem.Length; i++)
		{
			if (gbisBagItem[i].bagItem != null && gbisBagItem[i].bagItem.info.id == id)
			{
				gbisBagItem[i].SetValue(null);
				break;
			}
		}
	}

	/// <summary>
	/// Feeds every bag item, in dictionary enumeration order, through the pos filter of
	/// PutItemInCurrentPackage.
	/// </summary>
	private void SelectedItem()
	{
		using (Dictionary<uint, BagItem>.Enumerator enumerator = PlayerManager.bagPacks.BagItemPackIndexs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<uint, BagItem> current = enumerator.Current;
				PutItemInCurrentPackage(current.Value);
			}
		}
	}

	/// <summary>
	/// The first drag adds the rotation component. Each later drag forwards the delta to it to turn
	/// the model.
	/// </summary>
	private void OnDragObject(GameObject go, Vector2 deltaPos)
	{
		if (_dragRotate == null)
		{
			_dragRotate = modelParent.gameObject.transform.GetChild(0).gameObject.AddComponent<UIDragRotation>();
		}
		if (_dragRotate != null)
		{
			_dragRotate.OnDragObject(deltaPos);
		}
	}

	public void AddModeToPanel(int id)
	{
		// Skipping an unchanged id keeps repeated refreshes from spawning the same model again.
		if (id != lastModelID)
		{
			modelParent.SpawnNuiModel(modelParent.transform, id, 0f, 0f, null);
			lastModelID = id;
		}
	}

	public void deleteModelOnPanel()
	{
		NGUITools.DestroyChildren(modelParent.transform);
	}

	/// <summary>
	/// Runs every frame after Update, so the model keeps up with any change to the panel's
	/// draw-call queue.
	/// </summary>
	private void LateUpdate()
	{
		SetUpRenderQueue();
	}

	/// <summary>
	/// Copies finalRenderQueue from the active draw call of the panel named "Pad_wuxun" onto every
	/// mesh, skinned-mesh and particle renderer under modelParent, so the 3D model draws in the
	/// same queue as the NGUI panel. It returns without changes when modelParent is missing or
	/// inactive, or when no such draw call is active.
	/// </summary>
	public void SetUpRenderQueue()
	{
		if (!(modelParent != null) || !modelParent.gameObject.activeSelf)
		{
			return;
		}
		UIDrawCall panelDrawCall = null;
		// The loop does not break, so if several draw calls match, the last one wins.
		for (int i = 0; i < UIDrawCall.activeList.size; i++)
		{
			if (UIDrawCall.activeList[i].panel.name == "Pad_wuxun")
			{
				panelDrawCall = UIDrawCall.activeList[i];
			}
		}
		if (panelDrawCall == null)
		{
			return;
		}
		int finalRenderQueue = panelDrawCall.finalRenderQueue;
		SkinnedMeshRenderer[] skinnedMeshRenderers = modelParent.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers)
		{
			// Renderer.material gives each renderer its own material instance, so the shared
			// material asset keeps its original queue.
			skinnedMeshRenderer.material.renderQueue = finalRenderQueue;
		}
		MeshRenderer[] meshRenderers = modelParent.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			meshRenderer.material.renderQueue = finalRenderQueue;
		}
		ParticleRenderer[] particleRenderers = modelParent.GetComponentsInChildren<ParticleRenderer>();
		foreach (ParticleRenderer particleRenderer in particleRenderers)
		{
			particleRenderer.material.renderQueue = finalRenderQueue;
		}
		ParticleSystem[] particleSystems = modelParent.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.GetComponent<Renderer>().material.renderQueue = finalRenderQueue;
		}
	}

	/// <summary>
	/// Both tables are rebuilt from scratch. With sublvl 5 and a list of 12 entries, TaitanDatas
	/// gets keys 0 to 11, and TaitanModels gets 0 mapped to entry 0, 1 to entry 5 and 2 to entry
	/// 10.
	/// </summary>
	public void GetTaitanModels(uint carr)
	{
		TaitanModels = new Dictionary<int, Variant>();
		TaitanDatas = new Dictionary<int, Variant>();
		Variant nobilitySkillListByCarr = LoadConfigManager.svrGeneralConfig.GetNobilitySkillListByCarr(carr);
		for (int i = 0; i < nobilitySkillListByCarr.Count; i++)
		{
			if (i == 0)
			{
				TaitanModels.Add(i, nobilitySkillListByCarr[0]);
				TaitanDatas.Add(i, nobilitySkillListByCarr[0]);
			}
			else if (i % sublvl == 0)
			{
				TaitanModels.Add(i / sublvl, nobilitySkillListByCarr[i]);
				TaitanDatas.Add(i, nobilitySkillListByCarr[i]);
			}
			else
			{
				TaitanDatas.Add(i, nobilitySkillListByCarr[i]);
			}
		}
	}

	public string GetCurTaitanIcon()
	{
		// Integer division maps ranks to tiers: noblv 7 gives 7 / 5 = 1, which is the icon of
		// skill entry 5. An empty string comes back when no model exists for that tier.
		int tier = (int)PlayerManager.characterInfo.noblv / sublvl;
		if (TaitanModels.ContainsKey(tier))
		{
			return TaitanModels[tier]["icon"]._str;
		}
		return string.Empty;
	}

	protected void nobilityShow()
	{
		if (_nobilityData.Count > 0)
		{
			_nobilityData.Clear();
		}
		// Both lists are emptied together so that row k of _nobilityData and dictionary k of
		// TempNowATTlist describe the same rank.
		TempNowATTlist.Clear();
		Variant nobilityData = LoadConfigManager.svrGeneralConfig.GetNobilityData();
		int rankIndex = 0;
		Dictionary<string, int> whEqpAtt = getwhEqpAtt();
		// The loop walks i from 0 through Count inclusive. Rank rows come from config keys 1
		// upward, and nextRankConf is the config of the following rank, used to show the gain.
		for (int i = 0; i <= nobilityData.Count; i++)
		{
			Dictionary<string, int> curAtts = new Dictionary<string, int>();
			Dictionary<string, int> nextAtts = new Dictionary<string, int>();
			Nobdata nobdata = new Nobdata();
			Variant rankConf = null;
			Variant nextRankConf = null;
			if (nobilityData.ContainsKey(i))
			{
				rankConf = nobilityData[i];
			}
			if (i < nobilityData.Count)
			{
				nextRankConf = nobilityData[i + 1];
			}
			// The base row is built only when the config has no key 0. In that case it starts from
			// seven zeroed keys and merges in the equipment totals, so it shows the gear-only
			// stats.
			if (i == 0)
			{
				if (rankConf != null)
				{
					continue;
				}
				curAtts.Add("atk_in_add", 0);
				curAtts.Add("def_in_add", 0);
				curAtts.Add("hp_in_add", 0);
				curAtts.Add("mp_add", 0);
				curAtts.Add("matk_in_add", 0);
				curAtts.Add("mdef_in_add", 0);
				curAtts.Add("direct_sub_all_atk", 0);
				// Keys present in both the base set and the equipment set are summed, and
				// equipment-only keys such as atk_max and atk_min are added as they are.
				using (Dictionary<string, int>.Enumerator enumerator = whEqpAtt.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string key = enumerator.Current.Key;
						if (curAtts.ContainsKey(key))
						{
							curAtts[key] += whEqpAtt[key];
						}
						else
						{
							curAtts.Add(key, whEqpAtt[key]);
						}
					}
				}
				nobdata.atts = getAtt(curAtts);
				TempNowATTlist.Add(curAtts);
				// The next-rank values are equipment plus the next rank's stats, and getNextAtt
				// subtracts the current values from them. Example: equipment def 50 with rank def
				// 20 gives 70 now, and a next-rank def of 35 gives 85, so the row shows a gain of
				// 15.
				if (nextRankConf != null)
				{
					// atk_in_add is never written as its own key. The rank's atk_in_add is added
					// to both atk_max and atk_min instead, so the attack range rises as a whole.
					Variant nextRankAtt = nextRankConf["att"][0];
					foreach (KeyValuePair<string, int> item in whEqpAtt)
					{
						string key = item.Key;
						if ("atk_in_add" == key)
						{
							continue;
						}
						if ("atk_max" == key || "atk_min" == key)
						{
							nextAtts[key] = whEqpAtt[key] + (int)nextRankAtt["atk_in_add"];
						}
						else if (nextRankAtt.ContainsKey(key))
						{
							nextAtts[key] = (int)nextRankAtt[key] + whEqpAtt[key];
						}
						else
						{
							nextAtts.Add(key, whEqpAtt[key]);
						}
					}
					nobdata.nextatts = getNextAtt(curAtts, nextAtts);
				}
				_nobilityData.Add(nobdata);
			}
			else
			{
				// A rank without an attchk entry has a required level of 0. Otherwise the first
				// attchk entry's min gives the level needed.
				int needLvl;
				if (rankConf.ContainsKey("attchk"))
				{
					needLvl = rankConf["attchk"][0]["min"]._int;
				}
				else
				{
					needLvl = 0;
				}
				nobdata.index = rankIndex++;
				nobdata.needlvl = needLvl;
				nobdata.lvl = rankConf["lvl"]._int;
				if (rankConf.ContainsKey("prestige"))
				{
					nobdata.prestige = rankConf["prestige"]._str;
				}
				nobdata.nobpt = rankConf["nobpt"]._int;
				nobdata.star = rankConf["star"]._int;
				// A rank without an att entry is skipped after its fields are filled but before
				// anything is appended, so it gets neither a row nor a stat dictionary.
				if (!rankConf.ContainsKey("att"))
				{
					continue;
				}
				Variant rankAtt = rankConf["att"][0];
				// Only keys from the equipment totals are visited, so a rank stat with no
				// equipment key is ignored. Example: atk_max 100 and atk_min 80 from gear, with
				// rank atk_in_add 30, become 130 and 110.
				foreach (string key in whEqpAtt.Keys)
				{
					if (key == "atk_in_add")
					{
						curAtts[key] = whEqpAtt[key];
					}
					else if ("atk_max" == key || "atk_min" == key)
					{
						if (curAtts.ContainsKey(key))
						{
							curAtts[key] = whEqpAtt[key] + (int)rankAtt["atk_in_add"];
						}
						else
						{
							curAtts.Add(key, whEqpAtt[key] + (int)rankAtt["atk_in_add"]);
						}
					}
					else if (rankAtt.ContainsKey(key))
					{
						curAtts[key] = whEqpAtt[key] + (int)rankAtt[key];
					}
					else if (curAtts.ContainsKey(key))
					{
						curAtts[key] = whEqpAtt[key];
					}
					else
					{
						curAtts.Add(key, whEqpAtt[key]);
					}
				}
				nobdata.atts = getAtt(curAtts);
				TempNowATTlist.Add(curAtts);
				// When there is no next rank, nextatts stays null, and SetATT then leaves the gain
				// column empty.
				if (nextRankConf != null)
				{
					Variant nextRankAtt = nextRankConf["att"][0];
					foreach (KeyValuePair<string, int> item in whEqpAtt)
					{
						string key = item.Key;
						if ("atk_in_add" == key)
						{
							continue;
						}
						if ("atk_max" == key || "atk_min" == key)
						{
							nextAtts[key] = whEqpAtt[key] + (int)nextRankAtt["atk_in_add"];
						}
						else if (nextRankAtt.ContainsKey(key))
						{
							nextAtts[key] = (int)nextRankAtt[key] + whEqpAtt[key];
						}
						else
						{
							nextAtts.Add(key, whEqpAtt[key]);
						}
					}
					nobdata.nextatts = getNextAtt(curAtts, nextAtts);
				}
				_nobilityData.Add(nobdata);
			}
		}
	}

	/// <summary>
	/// Sums stats from equipped items whose conf pos is above 15, which are the slots this panel
	/// shows. The result always contains the eight zero-initialised keys, and only add_att_grp
	/// entries can add further keys. When there is no equip list, the zeroed dictionary is
	/// returned.
	/// </summary>
	private Dictionary<string, int> getwhEqpAtt()
	{
		Dictionary<string, int> eqpAtts = new Dictionary<string, int>();
		eqpAtts.Add("atk_max", 0);
		eqpAtts.Add("atk_min", 0);
		eqpAtts.Add("def_in_add", 0);
		eqpAtts.Add("hp_in_add", 0);
		eqpAtts.Add("mp_add", 0);
		eqpAtts.Add("matk_in_add", 0);
		eqpAtts.Add("mdef_in_add", 0);
		eqpAtts.Add("direct_sub_all_atk", 0);
		List<EquipInfo> equipArr = PlayerManager.characterInfo.GetEquipArr();
		if (equipArr == null)
		{
			return eqpAtts;
		}
		for (int i = 0; i < equipArr.Count; i++)
		{
			Variant item_conf = LoadConfigManager.svrItemConfig.get_item_conf(equipArr[i].tpid);
			if (item_conf == null)
			{
				continue;
			}
			Variant conf = item_conf["conf"];
			if (conf["pos"]._int32 <= 15)
			{
				continue;
			}
			// Groups under normal_att and unstack_att add to known keys from their first entry.
			// Any other top-level conf key that matches a known stat name adds its value directly.
			for (int j = 0; j < conf.StrKeys.Count; j++)
			{
				string confKey = conf.StrKeys[j];
				if (confKey == "normal_att" || confKey == "unstack_att")
				{
					Variant groupAtts = conf[confKey][0];
					for (int k = 0; k < groupAtts.StrKeys.Count; k++)
					{
						string attKey = groupAtts.StrKeys[k];
						if (eqpAtts.ContainsKey(attKey))
						{
							eqpAtts[attKey] += (int)groupAtts[attKey];
						}
					}
				}
				else if (eqpAtts.ContainsKey(confKey))
				{
					eqpAtts[confKey] += conf[confKey]._int;
				}
			}
			int addAttLvl;
			int addValue;
			// Each extra attribute is worth add times the group level plus base. For example, add
			// 4 at level 3 with base 10 gives 22. Its name may be a new key, which is inserted.
			if (conf.ContainsKey("add_att_grp"))
			{
				List<Variant> add_attArray = LoadConfigManager.svrItemConfig.get_add_attArray(conf);
				addAttLvl = LoadConfigManager.svrItemConfig.get_add_att_lvl_by_id(conf["add_att_grp"]._int);
				for (int l = 0; l < add_attArray.Count; l++)
				{
					Variant addAtt = add_attArray[l]["att"][0];
					addValue = addAtt["add"]._int * addAttLvl + addAtt["base"]._int;
					string attKey = addAtt["name"]._str;
					if (eqpAtts.ContainsKey(attKey))
					{
						eqpAtts[attKey] += addValue;
					}
					else
					{
						eqpAtts[attKey] = addValue;
					}
				}
			}
			// Stats linked to fh apply only when the item's fh is above 0, and only for keys
			// already in the dictionary.
			if (conf.ContainsKey("eqp_fh_grp") && equipArr[i].fh > 0)
			{
				List<Cross.Variant> fhSoulAttInfo = LoadConfigManager.svrItemConfig.GetfhSoulAttInfo(conf["pos"]._int, (int)equipArr[i].fh);
				if (fhSoulAttInfo.Count > 0)
				{
					for (int m = 0; m < fhSoulAttInfo.Count; m++)
					{
						if (eqpAtts.ContainsKey((string)fhSoulAttInfo[m]["name"]))
						{
							eqpAtts[(string)fhSoulAttInfo[m]["name"]] += fhSoulAttInfo[m]["value"]._int;
						}
					}
				}
			}
		}
		return eqpAtts;
	}

	/// <summary>
	/// Turns a stat dictionary into display rows sorted by each key's position in att_sort. Values
	/// pass through ChangeThousandToHundred. A label ending in "%" loses the sign from its name,
	/// and the sign is appended to the value instead.
	/// </summary>
	public List<ArrDescr> getAtt(Dictionary<string, int> atts)
	{
		if (arrTmp == null)
		{
			string commonConf = (string)LoadConfigManager.clientGeneralConfig.GetCommonConf("att_sort");
			arrTmp = commonConf.split(",");
		}
		List<ArrDescr> list = new List<ArrDescr>();
		int sortIndex;
		string valueText;
		int atkInAdd = 0;
		foreach (string key in atts.Keys)
		{
			ArrDescr arrDescr = new ArrDescr();
			// atk_in_add and atk_min are not shown as rows of their own. They only feed the
			// combined attack row built for atk_max.
			if ("atk_in_add" == key || "atk_min" == key)
			{
				continue;
			}
			// atk_max produces one "min~max" row named and sorted as atk_in_add, with atk_in_add
			// added to both ends. For example, min 110, max 130 and an add of 0 give "110~130",
			// after the conversion and the int cast.
			if ("atk_max" == key)
			{
				sortIndex = Array.IndexOf(arrTmp, "atk_in_add");
				// atkInAdd is not reset between keys, but within one dictionary it is set before its
				// only use.
				if (atts.ContainsKey("atk_in_add"))
				{
					atkInAdd = atts["atk_in_add"];
				}
				double atkMax = LoadConfigManager.clientGeneralConfig.ChangeThousandToHundred("atk_max", atts["atk_max"]);
				double atkMin = LoadConfigManager.clientGeneralConfig.ChangeThousandToHundred("atk_min", atts["atk_min"]);
				string maxText = ((int)atkMax + atkInAdd).ToString();
				string minText = ((int)atkMin + atkInAdd).ToString();
				valueText = minText + "~" + maxText;
				string languagePark = SystemManager.database.GetLanguagePark("wuxun_att_name", "atk_in_add");
				arrDescr.name = languagePark;
				if (languagePark.Substring(languagePark.Length - 1, 1) == "%")
				{
					arrDescr.name = languagePark.Substring(0, languagePark.Length - 1);
					arrDescr.value = valueText + "%";
				}
				else
				{
					arrDescr.value = valueText;
				}
				arrDescr.index = sortIndex;
				list.Add(arrDescr);
				continue;
			}
			sortIndex = Array.IndexOf(arrTmp, key);
			// Keys missing from att_sort get Length + 1, which sorts them after every listed key.
			if (sortIndex == -1)
			{
				sortIndex = arrTmp.Length + 1;
			}
			valueText = LoadConfigManager.clientGeneralConfig.ChangeThousandToHundred(key, atts[key]).ToString();
			string languagePark2 = SystemManager.database.GetLanguagePark("wuxun_att_name", key);
			arrDescr.name = languagePark2;
			if (languagePark2.EndsWith("%"))
			{
				arrDescr.name = languagePark2.Substring(0, languagePark2.Length - 1);
				arrDescr.value = valueText + "%";
			}
			else
			{
				arrDescr.value = valueText;
			}
			arrDescr.index = sortIndex;
			list.Add(arrDescr);
		}
		// List.Sort is not stable, so several rows sharing the fallback index may come out in any
		// order.
		list.Sort((ArrDescr small, ArrDescr big) => small.index.CompareTo(big.index));
		return list;
	}

	/// <summary>
	/// Builds the gain column: for each key present in both dictionaries the value is next minus
	/// current, and it is formatted the same way as getAtt.
	/// </summary>
	public List<ArrDescr> getNextAtt(Dictionary<string, int> atts, Dictionary<string, int> nextatts)
	{
		if (arrTmp == null)
		{
			string commonConf = (string)LoadConfigManager.clientGeneralConfig.GetCommonConf("att_sort");
			arrTmp = commonConf.split(",");
		}
		List<ArrDescr> list = new List<ArrDescr>();
		Dictionary<string, int> diffAtts = new Dictionary<string, int>();
		int sortIndex;
		// The next-rank dictionary never holds atk_in_add, so diffAtts has none either. atkInAdd
		// stays 0, and the attack gain shows only through the atk_max and atk_min differences.
		foreach (KeyValuePair<string, int> nextatt in nextatts)
		{
			if (atts.ContainsKey(nextatt.Key))
			{
				diffAtts.Add(nextatt.Key, nextatt.Value - atts[nextatt.Key]);
			}
		}
		string valueText;
		int atkInAdd = 0;
		foreach (string key in diffAtts.Keys)
		{
			ArrDescr arrDescr = new ArrDescr();
			if ("atk_in_add" == key || "atk_min" == key)
			{
				continue;
			}
			if ("atk_max" == key)
			{
				sortIndex = Array.IndexOf(arrTmp, "atk_in_add");
				if (diffAtts.ContainsKey("atk_in_add"))
				{
					atkInAdd = diffAtts["atk_in_add"];
				}
				double atkMax = LoadConfigManager.clientGeneralConfig.ChangeThousandToHundred("atk_max", diffAtts["atk_max"]);
				double atkMin = LoadConfigManager.clientGeneralConfig.ChangeThousandToHundred("atk_mix", diffAtts["atk_min"]);
				string maxText = ((int)atkMax + atkInAdd).ToString();
				string minText = ((int)atkMin + atkInAdd).ToString();
				valueText = minText + "~" + maxText;
				string languagePark = SystemManager.database.GetLanguagePark("wuxun_att_name", "atk_in_add");
				arrDescr.name = languagePark;
				if (languagePark.Substring(languagePark.Length - 1, 1) == "%")
				{
					arrDescr.name = languagePark.Substring(0, languagePark.Length - 1);
					arrDescr.value = valueText + "%";
				}
				else
				{
					arrDescr.value = valueText;
				}
				arrDescr.index = sortIndex;
				list.Add(arrDescr);
				continue;
			}
			sortIndex = Array.IndexOf(arrTmp, key);
			if (sortIndex == -1)
			{
				sortIndex = arrTmp.Length + 1;
			}
			valueText = LoadConfigManager.clientGeneralConfig.ChangeThousandToHundred(key, diffAtts[key]).ToString();
			string languagePark2 = SystemManager.database.GetLanguagePark("wuxun_att_name", key);
			arrDescr.name = languagePark2;
			if (languagePark2.EndsWith("%"))
			{
				arrDescr.name = languagePark2.Substring(0, languagePark2.Length - 1);
				arrDescr.value = valueText + "%";
			}
			else
			{
				arrDescr.value = valueText;
			}
			arrDescr.index = sortIndex;
			list.Add(arrDescr);
		}
		list.Sort((ArrDescr small, ArrDescr big) => small.index.CompareTo(big.index));
		return list;
	}

	public void OnClickClose()
	{
		ShowPad(false);
	}

	/// <summary>
	/// The upgrade request (c2s_ply_msg with tp 10) is sent only when noblv is below 40 and the
	/// next row's level and point requirements are met. Otherwise nothing is sent and no sound
	/// plays. The call reads row noblv + 1, so _nobilityData must already hold it.
	/// </summary>
	public void OnClick_btn()
	{
		int noblv = (int)PlayerManager.characterInfo.noblv;
		if (noblv < 40 && (int)PlayerManager.characterInfo.level >= _nobilityData[noblv + 1].needlvl && (int)PlayerManager.characterInfo.nobpt >= _nobilityData[noblv + 1].nobpt)
		{
			IsCanUpgrade = true;
		}
		else
		{
			IsCanUpgrade = false;
		}
		if (IsCanUpgrade)
		{
			c2s_ply_msg c2s_ply_msg = new c2s_ply_msg();
			c2s_ply_msg.tp = 10;
			NetworkManager.ClientHandle.Send(c2s_ply_msg);
			GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
		}
	}

	/// <summary>
	/// The base class handles visibility first. The equipment button uses the same level-90
	/// threshold that SetEquipments checks before it builds any slot.
	/// </summary>
	public override void ShowPad(bool isShow)
	{
		base.ShowPad(isShow);
		if (isShow)
		{
			if (PlayerManager.characterInfo != null)
			{
				// The equipment is refreshed before refreshPanel, because getwhEqpAtt reads the
				// equipped list.
				PlayerManager.characterInfo.UpdateEqp();
			}
			EqpBtn.SetActive(PlayerManager.characterInfo.level >= 90);
			refreshPanel();
		}
	}

	/// <summary>
	/// Only the toggle turning on in group 152 is handled, so the event from the toggle turning off
	/// is ignored. BtnWuxun rebuilds the rank view, and Btneqp rebuilds the bag grid.
	/// </summary>
	public void LeftToggleValueChanege()
	{
		if (UIToggle.current.value && UIToggle.current.group == 152)
		{
			if (UIToggle.current.name == "BtnWuxun")
			{
				Taitan.gameObject.SetActive(true);
				TaitanEqp.gameObject.SetActive(false);
				refreshPanel();
			}
			else if (UIToggle.current.name == "Btneqp")
			{
				TaitanEqp.gameObject.SetActive(true);
				Taitan.gameObject.SetActive(false);
				SwitchToggleShowItemByType();
			}
		}
	}

	/// <summary>
	/// Below level 90 this returns before any slot exists, which keeps AddEquipments and
	/// DelEquipments as no-ops. Slots are built once per side, five in a vertical stack 81 apart,
	/// with the quality frame faded to alpha 0.02.
	/// </summary>
	public void SetEquipments()
	{
		if (PlayerManager.characterInfo.level < 90)
		{
			return;
		}
		if (WxEquipmentItemsLeft == null)
		{
			WxEquipmentItemsLeft = GuiBagItemTools.instance.CreateGuiBagItems(EqpLisLeft.transform, 5, 81f, BagItemDiret.vertical, BagItemStartingPoint.down);
			for (int i = 0; i < WxEquipmentItemsLeft.Length; i++)
			{
				WxEquipmentItemsLeft[i].uiQual.alpha = 0.02f;
			}
		}
		if (WxEquipmentItemsRight == null)
		{
			WxEquipmentItemsRight = GuiBagItemTools.instance.CreateGuiBagItems(EqpListRight.transform, 5, 81f, BagItemDiret.vertical, BagItemStartingPoint.down);
			for (int j = 0; j < WxEquipmentItemsRight.Length; j++)
			{
				WxEquipmentItemsRight[j].uiQual.alpha = 0.02f;
			}
		}
		if (PlayerManager.bagPacks.EquipmentPackIndexs == null)
		{
			return;
		}
		using (Dictionary<uint, EquipmentItem>.Enumerator enumerator = PlayerManager.bagPacks.EquipmentPackIndexs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<uint, EquipmentItem> current = enumerator.Current;
				// Equipment without a template is skipped. The rest is marked as worn on the body
				// before it is placed.
				if (current.Value.baseItemTemp != null)
				{
					current.Value.posType = PositionType.Body;
					AddEquipments(current.Value);
				}
			}
		}
		createItemBg();
	}

	/// <summary>
	/// The background order matches the slot mapping in AddEquipments: left slots 0 to 4 take pos
	/// 16, 17, 18, 18 and 19, and right slots 0 to 4 take pos 20, 21, 21, 22 and 22.
	/// </summary>
	private void createItemBg()
	{
		WxEquipmentItemsLeft[0].SetBackground("武器", roleAltas);
		WxEquipmentItemsLeft[1].SetBackground("衣服", roleAltas);
		WxEquipmentItemsLeft[2].SetBackground("护手", roleAltas);
		WxEquipmentItemsLeft[3].SetBackground("护手", roleAltas);
		WxEquipmentItemsLeft[4].SetBackground("鞋子", roleAltas);
		WxEquipmentItemsRight[0].SetBackground("项链", roleAltas);
		WxEquipmentItemsRight[1].SetBackground("耳环", roleAltas);
		WxEquipmentItemsRight[2].SetBackground("耳环", roleAltas);
		WxEquipmentItemsRight[3].SetBackground("戒指", roleAltas);
		WxEquipmentItemsRight[4].SetBackground("戒指", roleAltas);
	}

	public void setCharacterName()
	{
		labRoleName.text = PlayerManager.characterInfo.name;
	}

	/// <summary>
	/// The colour prefix is chosen from camp and noblv - 1 and placed before the rank name. When
	/// there is no name for the level, a fixed language text is shown instead.
	/// </summary>
	public void SetRoleName()
	{
		labRoleName.text = PlayerManager.characterInfo.name;
		string nobilityColor = LoadConfigManager.clientGeneralConfig.getNobilityColor((int)PlayerManager.characterInfo.camp, (int)PlayerManager.characterInfo.noblv - 1);
		string wuXunNameByLvl = UIUtility.GetWuXunNameByLvl((int)PlayerManager.characterInfo.noblv, PlayerManager.characterInfo.camp);
		if (!string.IsNullOrEmpty(wuXunNameByLvl))
		{
			lvlname.text = nobilityColor + wuXunNameByLvl;
		}
		else
		{
			lvlname.text = SystemManager.database.GetLanguagePark("lan_panel", "wuxun1");
		}
	}

	/// <summary>
	/// Fills row i of AttList from the current rank's stats: child 0 is the name, child 1 the value
	/// and child 2 the gain. The gain is paired by list index, so atts[i] and nextatts[i] match
	/// only when both lists hold the same keys in the same order.
	/// </summary>
	public void SetATT()
	{
		uint noblv = PlayerManager.characterInfo.noblv;
		Nobdata nobdata = _nobilityData[(int)noblv];
		for (int i = 0; i < nobdata.atts.Count; i++)
		{
			AttList.transform.GetChild(i).GetChild(0).GetComponent<UILabel>().text = nobdata.atts[i].name;
			AttList.transform.GetChild(i).GetChild(1).GetComponent<UILabel>().text = nobdata.atts[i].value;
			if (nobdata.nextatts != null)
			{
				AttList.transform.GetChild(i).GetChild(2).GetComponent<UILabel>().text = string.Format("[00ff00]（" + SystemManager.database.GetLanguagePark("lan_panel", "wuxun2") + "↑：{0})", nobdata.nextatts[i].value);
			}
			else
			{
				AttList.transform.GetChild(i).GetChild(2).GetComponent<UILabel>().text = string.Empty;
			}
		}
		// Rows past the number of stats are hidden and the others shown again, so a later rank
		// or equipment with more stats shows them.
		for (int j = 0; j < AttList.transform.childCount; j++)
		{
			if (j > nobdata.atts.Count - 1)
			{
				AttList.transform.GetChild(j).gameObject.SetActive(false);
			}
			else
			{
				AttList.transform.GetChild(j).gameObject.SetActive(true);
			}
		}
		// There is one background per two stat rows, rounded up, so 7 stats show 4 backgrounds and
		// 8 stats also show 4.
		int bgCount;
		if (nobdata.atts.Count % 2 != 0)
		{
			bgCount = (nobdata.atts.Count + 1) / 2;
		}
		else
		{
			bgCount = nobdata.atts.Count / 2;
		}
		for (int k = 0; k < BgList.transform.childCount; k++)
		{
			if (k + 1 > bgCount)
			{
				BgList.transform.GetChild(k).gameObject.SetActive(false);
			}
			else
			{
				BgList.transform.GetChild(k).gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Only the toggle turning on in group 153 is handled. The skill page also refreshes the model
	/// and skills, and the preview page hides the rank name and lists one model per tier.
	/// </summary>
	public void ChangeBottomLeftTog()
	{
		if (!UIToggle.current.value || UIToggle.current.group != 153)
		{
			return;
		}
		if (UIToggle.current.name == "UpGradeBtn")
		{
			UpGradePage.SetActive(true);
			SkillPage.SetActive(false);
			PreviewPage.SetActive(false);
			// The first UpGradeBtn event comes from the initial toggle state. It skips the model
			// refresh, because refreshPanel already did one.
			if (!isfirstChange)
			{
				refreshmodel();
			}
			isfirstChange = false;
			lvlname.gameObject.SetActive(true);
		}
		else if (UIToggle.current.name == "SkillBtn")
		{
			UpGradePage.SetActive(false);
			SkillPage.SetActive(true);
			PreviewPage.SetActive(false);
			refreshmodel();
			SetCurSkill();
			lvlname.gameObject.SetActive(true);
		}
		else if (UIToggle.current.name == "PreviewBtn")
		{
			lvlname.gameObject.SetActive(false);
			UpGradePage.SetActive(false);
			SkillPage.SetActive(false);
			PreviewPage.SetActive(true);
			InitTaitanPage();
			SetTaitanPage(TaitanModels);
		}
	}

	public void OnClickGoToUpGrade()
	{
		AttTog.Set(true);
	}

	/// <summary>
	/// The skill list is chosen in config by the current noblv, carr and sublvl, and is given to
	/// the page found on SkillPage.
	/// </summary>
	private void SetCurSkill()
	{
		Variant nobilitySkillListByPanel = LoadConfigManager.svrGeneralConfig.GetNobilitySkillListByPanel(PlayerManager.characterInfo.noblv, (uint)PlayerManager.characterInfo.carr, sublvl);
		taitanSkillPage.SetSkills(nobilitySkillListByPanel);
	}

	/// <summary>
	/// Preview items at an index at or above the number of tiers are hidden once. If TaitanModels
	/// is null, nothing is hidden, but the flag is cleared anyway.
	/// </summary>
	private void InitTaitanPage()
	{
		if (!_firstInitTaitanData)
		{
			return;
		}
		if (TaitanModels != null)
		{
			for (int i = 0; i < PreviewItems.Length; i++)
			{
				if (i >= TaitanModels.Count)
				{
					PreviewItems[i].gameObject.SetActive(false);
				}
			}
		}
		_firstInitTaitanData = false;
	}

	/// <summary>
	/// The loop reads data[0] to data[Count - 1], so it relies on tier keys running without gaps
	/// from 0, which GetTaitanModels produces. The first item is clicked automatically so that a
	/// model shows at once.
	/// </summary>
	private void SetTaitanPage(Dictionary<int, Variant> data)
	{
		for (int i = 0; i < TaitanModels.Count; i++)
		{
			PreviewItems[i].SetData(data[i], i);
			if (i == 0)
			{
				PreviewItems[i].OnClickShowModel();
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// The texture arrives through a callback. A null texture leaves the current background in
		// place.
		LuaHelper.LoadTexture("uibg1", delegate(Texture2D tex)
		{
			if (tex != null)
			{
				MainBg.mainTexture = tex;
			}
		});
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Closing resets the panel to the rank tab and undoes the flag for the first UpGradeBtn
		// event. It also unloads the texture that OnEnable loaded.
		TaitanEqp.gameObject.SetActive(false);
		Taitan.gameObject.SetActive(true);
		isfirstChange = true;
		LuaHelper.UnloadObject("uibg1", false);
	}

	public void SetCondition()
	{
		string lvlColor;
		string nobptColor;
		int noblv = (int)PlayerManager.characterInfo.noblv;
		// A next row exists only while noblv is below the last index. Each requirement is shown as
		// "have/need", red when short and green when met, and the active button shows only when
		// both are met.
		if (noblv < _nobilityData.Count - 1)
		{
			if (PlayerManager.characterInfo.level < _nobilityData[noblv + 1].needlvl)
			{
				lvlColor = "[FF0000]";
			}
			else
			{
				lvlColor = "[00ff00]";
			}
			if (PlayerManager.characterInfo.nobpt < _nobilityData[noblv + 1].nobpt)
			{
				nobptColor = "[FF0000]";
			}
			else
			{
				nobptColor = "[00ff00]";
			}
			if (PlayerManager.characterInfo.nobpt < _nobilityData[noblv + 1].nobpt || PlayerManager.characterInfo.level < _nobilityData[noblv + 1].needlvl)
			{
				btn_UpGrade.SetActive(false);
				btn_UpGradeGr.SetActive(true);
			}
			else
			{
				btn_UpGrade.SetActive(true);
				btn_UpGradeGr.SetActive(false);
			}
			NeedLvl.text = lvlColor + PlayerManager.characterInfo.level.ToString() + "/" + _nobilityData[noblv + 1].needlvl;
			NeedNob.text = nobptColor + PlayerManager.characterInfo.nobpt.ToString() + "/" + _nobilityData[noblv + 1].nobpt;
		}
		else
		{
			btn_UpGrade.SetActive(false);
			btn_UpGradeGr.SetActive(true);
			NeedLvl.text = SystemManager.database.GetLanguagePark("lan_panel", "wuxun3");
			NeedNob.text = PlayerManager.characterInfo.nobpt.ToString();
		}
		// Stars show progress inside the current tier. noblv 7 gives 7 % 5 = 2 filled stars. noblv
		// 10 gives 0, and since it is above 0 every star is filled for the completed tier, while
		// noblv 0 leaves all stars empty.
		int starCount = (int)(PlayerManager.characterInfo.noblv % sublvl);
		if (PlayerManager.characterInfo.noblv > 0 && starCount == 0)
		{
			for (int i = 0; i < StarList.Length; i++)
			{
				StarList[i].spriteName = "星星1";
			}
		}
		else
		{
			for (int j = 0; j < StarList.Length; j++)
			{
				if (j < starCount)
				{
					StarList[j].spriteName = "星星1";
				}
				else
				{
					StarList[j].spriteName = "星星1空";
				}
			}
		}
	}

	public void AddEquipments(BagItem equip)
	{
		if (WxEquipmentItemsLeft == null || WxEquipmentItemsRight == null)
		{
			return;
		}
		int pos = equip.GetBaseItemTempValue("pos")._int32;
		// pos 16, 17, 19 and 20 each have one slot. pos 18, 21 and 22 each have a pair of slots,
		// and in a pair an item with the same id stays where it is. For example, with ring A in
		// right slot 3 and slot 4 empty, adding ring B fills slot 4 and adding A again rewrites
		// slot 3. When both slots hold other ids, a new item is not placed.
		switch (pos)
		{
		case 16:
			WxEquipmentItemsLeft[0].SetValue(equip);
			break;
		case 17:
			WxEquipmentItemsLeft[1].SetValue(equip);
			break;
		case 18:
			if (WxEquipmentItemsLeft[2].bagItem == null || WxEquipmentItemsLeft[3].bagItem == null)
			{
				if (WxEquipmentItemsLeft[3].bagItem != null && WxEquipmentItemsLeft[3].bagItem.info.id == equip.info.id)
				{
					WxEquipmentItemsLeft[3].SetValue(equip);
				}
				else if (WxEquipmentItemsLeft[2].bagItem != null && WxEquipmentItemsLeft[2].bagItem.info.id == equip.info.id)
				{
					WxEquipmentItemsLeft[2].SetValue(equip);
				}
				else if (WxEquipmentItemsLeft[2].bagItem == null)
				{
					WxEquipmentItemsLeft[2].SetValue(equip);
				}
				else if (WxEquipmentItemsLeft[3].bagItem == null)
				{
					WxEquipmentItemsLeft[3].SetValue(equip);
				}
			}
			else if (WxEquipmentItemsLeft[2].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsLeft[2].SetValue(equip);
			}
			else if (WxEquipmentItemsLeft[3].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsLeft[3].SetValue(equip);
			}
			break;
		case 19:
			WxEquipmentItemsLeft[4].SetValue(equip);
			break;
		case 20:
			WxEquipmentItemsRight[0].SetValue(equip);
			break;
		case 21:
			if (WxEquipmentItemsRight[1].bagItem == null || WxEquipmentItemsRight[2].bagItem == null)
			{
				if (WxEquipmentItemsRight[2].bagItem != null && WxEquipmentItemsRight[2].bagItem.info.id == equip.info.id)
				{
					WxEquipmentItemsRight[2].SetValue(equip);
				}
				else if (WxEquipmentItemsRight[1].bagItem != null && WxEquipmentItemsRight[1].bagItem.info.id == equip.info.id)
				{
					WxEquipmentItemsRight[1].SetValue(equip);
				}
				else if (WxEquipmentItemsRight[1].bagItem == null)
				{
					WxEquipmentItemsRight[1].SetValue(equip);
				}
				else if (WxEquipmentItemsRight[2].bagItem == null)
				{
					WxEquipmentItemsRight[2].SetValue(equip);
				}
			}
			else if (WxEquipmentItemsRight[1].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsRight[1].SetValue(equip);
			}
			else if (WxEquipmentItemsRight[2].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsRight[2].SetValue(equip);
			}
			break;
		case 22:
			if (WxEquipmentItemsRight[3].bagItem == null || WxEquipmentItemsRight[4].bagItem == null)
			{
				if (WxEquipmentItemsRight[4].bagItem != null && WxEquipmentItemsRight[4].bagItem.info.id == equip.info.id)
				{
					WxEquipmentItemsRight[4].SetValue(equip);
				}
				else if (WxEquipmentItemsRight[3].bagItem != null && WxEquipmentItemsRight[3].bagItem.info.id == equip.info.id)
				{
					WxEquipmentItemsRight[3].SetValue(equip);
				}
				else if (WxEquipmentItemsRight[3].bagItem == null)
				{
					WxEquipmentItemsRight[3].SetValue(equip);
				}
				else if (WxEquipmentItemsRight[4].bagItem == null)
				{
					WxEquipmentItemsRight[4].SetValue(equip);
				}
			}
			else if (WxEquipmentItemsRight[3].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsRight[3].SetValue(equip);
			}
			else if (WxEquipmentItemsRight[4].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsRight[4].SetValue(equip);
			}
			break;
		}
		// Backgrounds are set again after every add, whatever the pos, including positions this
		// switch does not handle.
		WxEquipmentItemsLeft[0].SetBackground("武器", roleAltas);
		WxEquipmentItemsLeft[1].SetBackground("衣服", roleAltas);
		WxEquipmentItemsLeft[2].SetBackground("护手", roleAltas);
		WxEquipmentItemsLeft[3].SetBackground("护手", roleAltas);
		WxEquipmentItemsLeft[4].SetBackground("鞋子", roleAltas);
		WxEquipmentItemsRight[0].SetBackground("项链", roleAltas);
		WxEquipmentItemsRight[1].SetBackground("耳环", roleAltas);
		WxEquipmentItemsRight[2].SetBackground("耳环", roleAltas);
		// The sprite name here differs from the ring sprite set in createItemBg, so a re-add after
		// createItemBg uses this name.
		WxEquipmentItemsRight[3].SetBackground("戒子", roleAltas);
		WxEquipmentItemsRight[4].SetBackground("戒子", roleAltas);
	}

	public void DelEquipments(BagItem equip)
	{
		if (WxEquipmentItemsLeft == null || WxEquipmentItemsRight == null)
		{
			return;
		}
		// Single-slot positions are cleared without an id check. For paired positions, only the
		// slot whose item id matches is cleared.
		int pos = equip.GetBaseItemTempValue("pos")._int32;
		switch (pos)
		{
		case 16:
			WxEquipmentItemsLeft[0].SetValue(null);
			break;
		case 17:
			WxEquipmentItemsLeft[1].SetValue(null);
			break;
		case 18:
			if (WxEquipmentItemsLeft[2].bagItem != null && WxEquipmentItemsLeft[2].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsLeft[2].SetValue(null);
			}
			if (WxEquipmentItemsLeft[3].bagItem != null && WxEquipmentItemsLeft[3].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsLeft[3].SetValue(null);
			}
			break;
		case 19:
			WxEquipmentItemsLeft[4].SetValue(null);
			break;
		case 20:
			WxEquipmentItemsRight[0].SetValue(null);
			break;
		case 21:
			if (WxEquipmentItemsRight[1].bagItem != null && WxEquipmentItemsRight[1].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsRight[1].SetValue(null);
			}
			if (WxEquipmentItemsRight[2].bagItem != null && WxEquipmentItemsRight[2].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsRight[2].SetValue(null);
			}
			break;
		case 22:
			if (WxEquipmentItemsRight[3].bagItem != null && WxEquipmentItemsRight[3].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsRight[3].SetValue(null);
			}
			if (WxEquipmentItemsRight[4].bagItem != null && WxEquipmentItemsRight[4].bagItem.info.id == equip.info.id)
			{
				WxEquipmentItemsRight[4].SetValue(null);
			}
			break;
		}
	}

	/// <summary>
	/// The id is looked up in both the bag and the equipment maps, and each hit clears its slot
	/// before the full refresh.
	/// </summary>
	public void RefreshWithoutItem(uint id)
	{
		if (PlayerManager.bagPacks.BagItemPackIndexs.ContainsKey(id))
		{
			DelEquipments(PlayerManager.bagPacks.BagItemPackIndexs[id]);
		}
		if (PlayerManager.bagPacks.EquipmentPackIndexs.ContainsKey(id))
		{
			DelEquipments(PlayerManager.bagPacks.EquipmentPackIndexs[id]);
		}
		refreshPanel();
	}

	public void ReSetlist()
	{
	}

	public void GetForce()
	{
		string zdlText = string.Empty;
		// The combat figure comes from the stat dictionary at index noblv, and each digit is
		// wrapped on its own. For example, 1234 becomes "[z1][z2][z3][z4]".
		string combpt = UIUtility.GetAttToCombpt(TempNowATTlist[(int)PlayerManager.characterInfo.noblv]).ToString();
		for (int i = 0; i < combpt.Length; i++)
		{
			zdlText = string.Concat(zdlText, "[z", combpt[i], "]");
		}
		Zdl.text = zdlText;
		TempNowATTlist.Clear();
	}

	public void refreshPanel()
	{
		// Nothing runs while the panel is hidden. nobilityShow must come first, because
		// SetCondition, SetATT and GetForce index its rows by noblv.
		if (IsShow())
		{
			nobilityShow();
			SetCondition();
			SetRoleName();
			ReSetlist();
			SetATT();
			GetForce();
			refreshmodel();
			SetEquipments();
			SetCurSkill();
		}
	}

	private void refreshmodel()
	{
		if (IsShow())
		{
			if (firstopen)
			{
				firstopen = false;
			}
			// Rank 0 uses entry 0, and rank n uses entry n - 1. For example, noblv 6 spawns the
			// avatarid of TaitanDatas[5], and no model is spawned again while that id is
			// unchanged.
			if (PlayerManager.characterInfo.noblv == 0)
			{
				AddModeToPanel(TaitanDatas[(int)PlayerManager.characterInfo.noblv]["avatarid"]._int);
			}
			else
			{
				AddModeToPanel(TaitanDatas[(int)PlayerManager.characterInfo.noblv - 1]["avatarid"]._int);
			}
		}
	}

	public void OnBuyItem()
	{
		// Opens the purchase pad for one unit of the item whose tpid the client config gives for
		// "wuxun", with market type 7 and gift_cid -1.
		TempShop _temp = new TempShop();
		_temp.buyType = "shop";
		_temp.tpid = (uint)LoadConfigManager.clientGeneralConfig.getMdlg_Chainof_show_item("wuxun", 1);
		_temp.mktp = 7u;
		_temp.gift_cid = -1;
		_temp.cnt = 1u;
		UIToolTipManager.Instance.ShowShopSecondPad(true, _temp);
		GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
	}

	/// <summary>
	/// Rebuilds the rank rows without stats just to evaluate the red dot. It overwrites
	/// _nobilityData, so the next refreshPanel must rebuild it.
	/// </summary>
	public override bool CheckRedPoint()
	{
		nobilityShowTest();
		int noblv = (int)PlayerManager.characterInfo.noblv;
		// The check is the same one OnClick_btn uses before it sends the upgrade request.
		if (noblv < 40 && PlayerManager.characterInfo.level >= _nobilityData[noblv + 1].needlvl && PlayerManager.characterInfo.nobpt >= _nobilityData[noblv + 1].nobpt)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Walks the ranks as nobilityShow does, but without any stat math. A base row is added only
	/// when the config has no key 0, ranks without att add nothing, and each rank with att adds an
	/// empty dictionary so that TempNowATTlist stays parallel to _nobilityData.
	/// </summary>
	private void nobilityShowTest()
	{
		if (_nobilityData.Count != 0)
		{
			_nobilityData.Clear();
		}
		TempNowATTlist.Clear();
		Variant nobilityData = LoadConfigManager.svrGeneralConfig.GetNobilityData();
		int rankIndex = 0;
		for (int i = 0; i <= nobilityData.Count; i++)
		{
			Dictionary<string, int> curAtts = new Dictionary<string, int>();
			Nobdata item = new Nobdata();
			Variant rankConf = null;
			if (nobilityData.ContainsKey(i))
			{
				rankConf = nobilityData[i];
			}
			if (i == 0)
			{
				if (rankConf == null)
				{
					_nobilityData.Add(item);
				}
				continue;
			}
			int needLvl;
			if (rankConf.ContainsKey("attchk"))
			{
				needLvl = rankConf["attchk"][0]["min"]._int;
			}
			else
			{
				needLvl = 0;
			}
			item.index = rankIndex++;
			item.needlvl = needLvl;
			item.lvl = rankConf["lvl"]._int;
			item.nobpt = rankConf["nobpt"]._int;
			item.star = rankConf["star"]._int;
			if (rankConf.ContainsKey("att"))
			{
				TempNowATTlist.Add(curAtts);
				_nobilityData.Add(item);
			}
		}
	}
}
