/*
 * Caches activity state from s2c_get_ract_res replies and turns each reply, together with the
 * server general config, into per-reward first_mode flags that say whether a reward is reached
 * (isFin) and claimable (isCanGet). GetActivityRes is the entry point: it routes on msgData.tp to
 * the award, rank or yb handlers, records the server-opening and merged-server times, and then
 * passes the same message to GameDataManager.newActivityData. Both times are truncated to
 * midnight. They trigger one-shot data fetches and anchor the day-offset windows built by
 * set_time_str. The arena section builds c2s_olarena_ladder requests and forwards
 * s2c_olarena_ladder replies to UI panels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cross;
using NetSocket.Request;

public class ActivityData
{
	
	/// <summary>
	/// Config type keys. This class itself looks up TYPE_AWDACT, TYPE_RANKACT and TYPE_YBACT in
	/// svrGeneralConfig.
	/// </summary>
	public const string TYPE_AWDACT = "awdact";
	public const string TYPE_RANKACT = "rankact";
	public const string TYPE_YBACT = "ybract";
	public const string TYPE_YBCSACT = "csract";
	public const string TYPE_FESTACT = "festact";
	public const string TYPE_CARDDAY = "card_DAYGET";
	public const string TYPE_CARDCUM = "card_CUMGET";
	public const string TYPE_SHOPPING = "shoppingact";
    public ActivityData() { }

	/// <summary>
	/// Keyed by ractid. It holds the reply objects themselves, with finAwdState and encAwdState
	/// filled in by recRankAct.
	/// </summary>
	public Dictionary<uint, NetSocket.Request.s2c_get_ract_res> _rankActInfo = new Dictionary<uint, NetSocket.Request.s2c_get_ract_res>();
	/// <summary>
	/// Stays null until the first E_AwdAct_GetInfoReq reply. GetAwdActInfo and RecKillMonData treat
	/// null as having no activities.
	/// </summary>
	private Dictionary<int, re_obj_class> _awdActInfo = null;
	public Dictionary<uint, ybract> _ybActInfo = new Dictionary<uint, ybract>();

	/// <summary>
	/// -1 means no time has arrived yet. set_time_str returns null while a base time is still
	/// negative.
	/// </summary>
	private long _firstracttmt = -1;
	private long _combracttm = -1;
	/// <summary>
	/// One-shot guards, so each data fetch in UpdateFirstActTm and UpdateCombActTm runs at most
	/// once per ActivityData instance.
	/// </summary>
	protected bool _isHaveGetComFirstTm = false;
	protected bool _isHaveGetFirstTm = false;
	protected bool _isHaveGetCombActTm = false;

	private List<msg_olarena_logs> _challengeLogs = new List<msg_olarena_logs>();

	public void GetActivityRes(NetSocket.Request.s2c_get_ract_res msgData)
	{
		// needshow is set before dispatch, so the item panel is armed even for tp values with
		// empty cases.
		if (msgData.selfgot || msgData.fget == (int)E_fget.FGET_FGET)
		{
			 GUIManager.GetItmSuccessPanel.needshow = true;
		}
		switch (msgData.tp)
		{
			case (int)E_RankActInfoType.E_RankAct_RankGetInfoReq:
				recRankAct(msgData);

				GUIManager.GetItmSuccessPanel._setItems(GameDataManager.lguiNewKfActivityData.GetItemStr());
				break;
			case (int)E_RankActInfoType.E_RankAct_GetAwdRes:
				recRankActGetAwd(msgData);
				GUIManager.GetItmSuccessPanel._setItems(GameDataManager.lguiNewKfActivityData.GetItemStr());
				break;
			case (int)E_RankActInfoType.E_AwdAct_GetInfoReq:
				initAwdActData(msgData);
				GUIManager.GetItmSuccessPanel._setItems(GameDataManager.lguiNewKfActivityData.GetItemStr());
				break;
			case (int)E_RankActInfoType.E_AwdAct_RecInfoAck:
				recActAwdData(msgData);
				GUIManager.GetItmSuccessPanel._setItems(GameDataManager.lguiNewKfActivityData.GetItemStr());
				break;
			case (int)E_RankActInfoType.E_GetYbActInfoReq:
				recYbRankInfo(msgData);
				GUIManager.GetItmSuccessPanel._setItems(GameDataManager.lguiNewKfActivityData.GetItemStr());
				break;
			case (int)E_RankActInfoType.E_GetYbActAwdRes:
				recYbRankGetAwd(msgData);
				GUIManager.GetItmSuccessPanel._setItems(GameDataManager.lguiNewKfActivityData.GetItemStr());
				break;
			// These tp values change no state here. The message still reaches the time handling
			// and newActivityData below.
			case (int)E_RankActInfoType.E_Castaway_GetInfoReq:
				break;
			case (int)E_RankActInfoType.E_Getcastawayacttmchkrt_get_info_req:
				break;
			case (int)E_RankActInfoType.E_Getcastawayacttmchkrt_send_awd_req:
				break;
			case (int)E_RankActInfoType.E_Getcastawayacttmchkrt_set_rem_req:
				break;
			case (int)E_RankActInfoType.E_Getcastawayacttmchkrt_getplybetinfo_req:
				break;
		}

		// Values at or below -9999999 mean the reply carries no time, so the stored value is kept.
		if (msgData.firstracttm > -9999999)
		{
			//首服开始时间
			_firstracttmt = msgData.firstracttm;
		}
        // This runs on every reply once a positive opening time is known. UpdateFirstActTm
        // truncates the stored value to midnight.
        if (_firstracttmt > 0)
        {
            UpdateFirstActTm(msgData);
        }

        // The merged-server time is taken only once, while the field still holds its initial -1.
        // On the first reply UpdateFirstActTm runs before this, with _isHaveGetCombActTm still
        // false, so that first kf fetch happens in UpdateCombActTm instead.
        if (_combracttm < 0 && msgData.combracttm > -9999999)
        {
			//合服开始时间
			//合服默认值为-1
            _combracttm = msgData.combracttm;
            UpdateCombActTm(msgData);
        }
	
		//通知榜单和奖励排序（原先的数据处理方式）
		GUIManager.MainGUIPanel.CheckLevelOrMission();

		//新的后台数据处理
		GameDataManager.newActivityData.GetActivityRes(msgData);
	}

	#region~~~~~~~~~~~~~~~~~~~~~~~~~~~累计击杀怪物

	/// <summary>
	/// Rebuilds the whole dictionary from config on every info reply, so activities missing from
	/// config are dropped. For each config id, the matching server claim record (awdacts) and
	/// progress record (target_acts) may be null when the server sent none.
	/// </summary>
	protected void initAwdActData(NetSocket.Request.s2c_get_ract_res data)
	{
		_awdActInfo = new Dictionary<int, re_obj_class>();

		Cross.Variant actConfs = LoadConfigManager.svrGeneralConfig.GetActConfByType(TYPE_AWDACT);
		foreach(Cross.Variant item in actConfs._intDct)
		{
			awdacts act = getTarsInfoById(item["id"]._uint, data.awdacts);
			awdacts tars = getTarsInfoById(item["id"]._uint, data.target_acts);
			_awdActInfo[item["id"]._int] = formatAwdActData(item, act, tars);
		}
	}

	/// <summary>
	/// Builds a monid→cnt map, where a duplicate monid keeps its last cnt, and writes the counts
	/// into the stored progress targets. tarFinStates is not recomputed here; it changes only when
	/// initAwdActData runs again.
	/// </summary>
	public void RecKillMonData(NetSocket.Request.s2c_ply_msg msg)
	{
		Dictionary<uint, uint> monids = new Dictionary<uint, uint>();
		for(int i = 0; i < msg.awdact_killmon.Count; i ++)
		{
			km killMon = msg.awdact_killmon[i];
			monids[killMon.monid] = killMon.cnt;
		}
		if(_awdActInfo != null)
		{
			foreach(re_obj_class item in _awdActInfo.Values)
			{
				if (item.tarinfo != null)
				{
					for(int i = 0; i < item.tarinfo.tar.Count; i ++)
					{
						if(monids.ContainsKey(item.tarinfo.tar[i].monid))
						{
							item.tarinfo.tar[i].cnt = monids[item.tarinfo.tar[i].monid];	
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies one claim reply to a single target. Unknown ractid is ignored.
	/// </summary>
	protected void recActAwdData(NetSocket.Request.s2c_get_ract_res msgData)
	{
		re_obj_class awdAct = GetAwdActInfo((int)msgData.ractid);
		if (awdAct == null)
			return;
		if (awdAct != null && awdAct.actinfo == null)
		{
			awdAct.actinfo = new awdacts();
		}

		if (awdAct.actinfo.tar != null)
		{
			for (int i = 0; i < awdAct.actinfo.tar.Count; i ++)
			{
				tar t = awdAct.actinfo.tar[i];
				if (t.tid == msgData.tid)
				{
					// leftcnt is only overwritten while the stored count is positive, so a target
					// that reached 0 stays at 0.
					if (t.leftcnt > 0 && awdAct.actinfo.tar[i].leftcnt > 0)
					{
						t.leftcnt = msgData.leftcnt;
					}
					t.selfgot = msgData.selfgot;
					break;
				}
			}
		}
		else
		{
			List<tar> t = new List<tar>();
			tar ta = new tar();
			ta.tid = msgData.tid;
			ta.leftcnt = msgData.leftcnt;
			ta.selfgot = msgData.selfgot;
			t.Add(ta);
			awdAct.actinfo.tar = t;
		}
	}

	public re_obj_class GetAwdActInfo(int actid)
	{
		if (_awdActInfo != null && _awdActInfo.ContainsKey(actid))
		{
			return _awdActInfo[actid];
		}
		return null;
	}
	
	/// <summary>
	/// Starts from the attribute check, which is called with null when attchk is absent or not an
	/// array. Each later check can only turn the result false.
	/// </summary>
	protected bool isTarFin(Cross.Variant tarconf, tar tarinfo)
	{
		Cross.Variant attchk = null;
		if (tarconf.ContainsKey("attchk") && tarconf["attchk"].isArr)
		{
			attchk = tarconf["attchk"];
		}
		bool isFin = checks.is_attchk(attchk, PlayerManager.characterInfo, null, false);

		if (tarconf.ContainsKey("killmon"))
		{
			// A killmon target counts as finished only when a progress record exists and its cnt
			// is 0 or less.
			if (tarinfo == null || tarinfo.cnt > 0)
			{
				isFin = false;
			}
		}

		if (tarconf.ContainsKey("slvl_chk"))
		{
			bool isPassed = false;
			NetSocket.Request.s2c_get_lvlmis_res data = GameDataManager.levelData.get_lvlmis_data();
			if (data != null)
			{
				uint chapter = data.chapter;
				uint idx = data.idx;

				// chapter 0 is read as chapter 1, and an entered level counts as the next index.
				// For example, chapter 2, idx 3 with is_enter becomes idx 4, which passes a
				// requirement of chapter 2, idx 4.
				if (chapter == 0) chapter = 1;
				if (data.is_enter) idx ++;

				if (chapter > tarconf["slvl_chk"][0]["chapter"]._int)
				{
					isPassed = true;
				}
				else if (chapter == tarconf["slvl_chk"][0]["chapter"]._int && idx >= tarconf["slvl_chk"][0]["idx"]._int)
				{
					isPassed = true;
				}
			}

			if (!isPassed) isFin = false;
		}

		//女王等级
		if (tarconf.ContainsKey("noblv_chk") && PlayerManager.characterInfo.noblv < tarconf["noblv_chk"][0]["lvl"]._uint)
		{
			isFin = false;
		}

		//御宠饲养员等级
		if (tarconf.ContainsKey("pet_breeder_chk") && PlayerManager.characterInfo.pet_breeder_lvl < tarconf["pet_breeder_chk"][0]["lvl"]._uint)
		{
			isFin = false;
		}
		return isFin;
	}

	/// <summary>
	/// Linear search by tid. Returns null for a null record, a null tar list or no match.
	/// </summary>
	protected tar getTarInfoByTid(uint tid, awdacts tids)
	{
		if(tids==null || tids.tar==null)
		{
			return null;
		}
		for (int i = 0; i < tids.tar.Count; i ++)
		{
			tar t = tids.tar[i];
			if (t.tid == tid)
			{
				return t;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first awdacts whose id matches, or null.
	/// </summary>
	protected awdacts getTarsInfoById(uint actid, List<awdacts> tarinfos)
	{
		for (int i = 0; i < tarinfos.Count; i ++)
		{
			awdacts act = tarinfos[i];
			if (act.id == actid)
			{
				return act;
			}
		}
		return null;
	}

	/// <summary>
	/// actinfo is the server claim state and tarinfo is the progress. A target is claimable only
	/// when it is finished, has leftcnt above 0 or no claim record, is not already selfgot, and the
	/// fin_get_awd timing rule below allows it.
	/// </summary>
	protected re_obj_class formatAwdActData(Cross.Variant act, awdacts actinfo, awdacts tarinfo)
	{
		re_obj_class awdAct = new re_obj_class();
		awdAct.actid = act["id"]._uint;
		awdAct.actinfo = actinfo;
		awdAct.tarinfo = tarinfo;
		awdAct.tarFinStates = new Dictionary<uint, first_mode>();

		bool isOver = GameDataManager.newActivityData.IsActOver(act);
		GameDataManager.newActivityData.IsActStart(act);

		for (int i = 0; i < act["target"]._arr.Count; i ++)
		{
			Cross.Variant tarconf = act["target"]._arr[i];
			tar info = getTarInfoByTid(tarconf["tid"]._uint, actinfo);
			tar target = getTarInfoByTid(tarconf["tid"]._uint, tarinfo);
			first_mode fm = new first_mode();
			fm.tid = tarconf["tid"]._uint;
			fm.isFin = isTarFin(tarconf, target);
			fm.isCanGet = fm.isFin;
			if (info != null && info.leftcnt <= 0)
			{
				fm.isCanGet = false;
			}
			if (info != null && info.selfgot)
			{
				fm.isCanGet = false;
			}
			// With fin_get_awd true, claiming is only allowed after the activity ends. Without it,
			// or with it false, claiming is only allowed before the end.
			if ((act.ContainsKey("fin_get_awd") && act["fin_get_awd"]._bool && !isOver)
			    || ((!act.ContainsKey("fin_get_awd") || !act["fin_get_awd"]._bool) && isOver))
			{
				fm.isCanGet = false;
			}
			awdAct.tarFinStates[fm.tid] = fm;
		}
		return awdAct;
	}
    #endregion

	#region~~~~~~~~~~~~~~~~~~~~~~~~排行活动

	/// <summary>
	/// Stores the reply object itself, replacing any earlier one, then derives the two state lists
	/// from its self_idx, rnkv and fget.
	/// </summary>
	protected void recRankAct(NetSocket.Request.s2c_get_ract_res msgData)
	{
		if (_rankActInfo.ContainsKey(msgData.ractid))
		{
			_rankActInfo[msgData.ractid] = msgData;
		}
		else
		{
			_rankActInfo.Add(msgData.ractid, msgData);
		}
		_rankActInfo[msgData.ractid].finAwdState = getFinAwdState(msgData.ractid, msgData.self_idx,msgData.fget);
		_rankActInfo[msgData.ractid].encAwdState = getEncourageAwdState(msgData.ractid, _rankActInfo[msgData.ractid].finAwdState, msgData.rnkv,msgData.fget);
	}

	
	/// <summary>
	/// Copies only fget from the claim reply onto the stored object and recomputes from that
	/// object. A ractid with no stored info is ignored.
	/// </summary>
	protected void recRankActGetAwd(NetSocket.Request.s2c_get_ract_res msg)
	{
		if (_rankActInfo.ContainsKey(msg.ractid))
		{
			//fget用于判断领取了累计奖励ture－领取等于新活动的领取所有奖励
			_rankActInfo[msg.ractid].fget = msg.fget;
			recRankAct(_rankActInfo[msg.ractid]);
		}
	}
	
	//找到完成的扩展
	protected List<first_mode> getFinAwdState(uint ractid, uint self_idx, int fget = (int)E_fget.FGET_NOGET)
	{
		// ractid 0 yields null instead of a list.
		if (ractid == 0)
			return null;
		List<first_mode> finalArr = new List<first_mode>();

		Cross.Variant data = LoadConfigManager.svrGeneralConfig.GetActConfByTypeId(ActivityData.TYPE_RANKACT, (int)ractid);
		bool isOver = GameDataManager.newActivityData.IsActOver(data);

		first_mode mf;
		if (data.ContainsKey("finawds"))
		{
			for (int i = 0; i < data["finawds"]._arr.Count; i ++)
			{
				Cross.Variant cv = data["finawds"]._arr[i];
				mf = new first_mode ();
				mf.rnk = (uint)cv["rnk"];
				// Entries without rnk_begin are never finished. The range is inclusive: self_idx 3
				// with rnk_begin 1 and rnk_end 3 is finished.
				mf.isFin = cv.ContainsKey("rnk_begin") ? (self_idx >= (uint)cv["rnk_begin"] && self_idx <= (uint)cv["rnk_end"]):false;
				mf.isCanGet = mf.isFin;
				// fget equal to FGET_FGET means the reward was already taken, so the entry stays
				// finished but cannot be claimed.
				if (fget > (int)E_fget.FGET_NOGET && fget == (int)E_fget.FGET_FGET)
				{
					mf.isCanGet = false;
				}

				// Before the activity ends, no rank reward counts as reached.
				if(!isOver)
				{
					mf.isCanGet = false;
					mf.isFin = false;
				}

				finalArr.Add(mf);
			}
		}

		return finalArr;
	}
	
	//找到完成的奖励扩展
	protected List<first_mode> getEncourageAwdState(uint ractid, List<first_mode> awdFinState, uint rnkv = 0,int fget = (int)E_fget.FGET_NOGET)
	{
		if (ractid == 0)
			return null;
		Cross.Variant data = LoadConfigManager.svrGeneralConfig.GetActConfByTypeId(ActivityData.TYPE_RANKACT, (int)ractid);

		bool isOver = GameDataManager.newActivityData.IsActOver(data);

		// If any rank reward is reached, every encourage reward below is marked unfinished.
		bool allReach = false;
		for (int i = 0; i < awdFinState.Count; i ++)
		{
			first_mode fm = awdFinState[i];
			if (fm.isFin)
			{
				allReach = true;
			}
		}
		List<first_mode> finalArr = new List<first_mode>();

		first_mode mf;
		if (data.ContainsKey("encourage_awd"))
		{
			for (int i = 0; i < data["encourage_awd"]._arr.Count; i ++)
			{
				Cross.Variant cv = data["encourage_awd"]._arr[i];
				mf = new first_mode ();
				mf.isFin = true;
				mf.isCanGet = true;
				mf.rnk = (uint)cv["rnkv"];
				// The && binds before ||, so an entry fails when its attchk exists and fails, or
				// when rnkv is below the entry's threshold.
				if (cv.ContainsKey("attchk") && !PlayerManager.chks.attchk(PlayerManager.characterInfo,cv["attchk"][0]) 
				    || rnkv < (uint)cv["rnkv"])
				{
					mf.isFin = false;
				}
				if (allReach)
				{
					mf.isFin = false;
				}
				mf.isCanGet = mf.isFin;
				if (fget == (int)E_fget.FGET_FGET)
				{
					mf.isCanGet = false;
				}
				if(!isOver)
				{
					mf.isCanGet = false;
					mf.isFin = false;
				}
				finalArr.Add(mf);
			}
			// Sorted by threshold, highest first. Once an entry is claimable, every later, lower
			// threshold is cleared. For example, thresholds 100, 50 and 10 with rnkv 60: 100 is
			// unreached, 50 stays claimable and sets max to 50, and 10 is cleared.
			finalArr.Sort((first_mode a, first_mode b) => {
				return b.rnk.CompareTo(a.rnk);
			});
			int max = -1;
			for (int i = 0; i < finalArr.Count; i ++)
			{
				if (finalArr[i].rnk < max)
				{
					finalArr[i].isFin = false;
					finalArr[i].isCanGet = false;
				}
				if (finalArr[i].isCanGet)
				{
					max = (int)finalArr[i].rnk;
				}
			}
		}
		
		return finalArr;
	}
	#endregion

	#region~~~~~~~~~~~~~~~~~~~~~~~~象牙抽奖

	//更新象牙抽奖活动
	protected void recYbRankInfo(NetSocket.Request.s2c_get_ract_res msg)
	{
		// Replaces the stored yb record with the reply's ybract object and stamps ractid on it,
		// which the config lookups below rely on.
		_ybActInfo[msg.ractid] = msg.ybract;
		_ybActInfo[msg.ractid].ractid = msg.ractid;
		_ybActInfo[msg.ractid].finAwdState = getYbFinAwdState(_ybActInfo[msg.ractid].ractid, _ybActInfo[msg.ractid].self_idx, _ybActInfo[msg.ractid].gotawd);
		_ybActInfo[msg.ractid].encAwdState = getYbEncourageAwdState(_ybActInfo[msg.ractid], _ybActInfo[msg.ractid].finAwdState);
	}

	//像牙领取奖励
	protected void recYbRankGetAwd(NetSocket.Request.s2c_get_ract_res msg) 
	{
		// Only gotawd is taken from the claim reply. self_idx and self_ybs stay as stored.
		if (_ybActInfo.ContainsKey(msg.ractid))
		{
			_ybActInfo[msg.ractid].gotawd = msg.gotawd;
			_ybActInfo[msg.ractid].finAwdState = getYbFinAwdState(_ybActInfo[msg.ractid].ractid, _ybActInfo[msg.ractid].self_idx, _ybActInfo[msg.ractid].gotawd);
			_ybActInfo[msg.ractid].encAwdState = getYbEncourageAwdState(_ybActInfo[msg.ractid], _ybActInfo[msg.ractid].finAwdState);
		}
	}

	//找到完成的扩展
	//获取完成的领取累计奖励/基础的
	protected List<first_mode> getYbFinAwdState(uint ractid, uint self_idx, bool gotawd)
	{
		if (ractid == 0)
			return null;
		List<first_mode> finalArr = new List<first_mode>();
		
		Cross.Variant data = LoadConfigManager.svrGeneralConfig.GetActConfByTypeId(ActivityData.TYPE_YBACT, (int)ractid);
		
		bool isOver = GameDataManager.newActivityData.IsActOver(data);
		
		if (data.ContainsKey("finawds"))
		{
			first_mode mf;
			for (int i = 0; i < data["finawds"]._arr.Count; i ++)
			{
				Cross.Variant cv = data["finawds"]._arr[i];
				mf = new first_mode ();
				mf.rnk = (uint)cv["rnk"];
				mf.isFin = cv.ContainsKey("rnk_begin") ? (self_idx >= (uint)cv["rnk_begin"] && self_idx <= (uint)cv["rnk_end"]):false;
				mf.isCanGet = mf.isFin;
				// gotawd blocks claiming every rank entry but leaves isFin as computed.
				if (gotawd)
				{
					mf.isCanGet = false;
				}
				
				if(!isOver)
				{
					mf.isCanGet = false;
					mf.isFin = false;
				}
				
				finalArr.Add(mf);
			}
		}
		
		return finalArr;
	}
	
	//找到完成的奖励扩展/累计的
	//获取完成的累计奖励
	protected List<first_mode> getYbEncourageAwdState(ybract data, List<first_mode> awdFinState, uint rnk = 0)
	{		
		if (data == null)
			return null;
		
		Cross.Variant cvdata = LoadConfigManager.svrGeneralConfig.GetActConfByTypeId(ActivityData.TYPE_YBACT, (int)data.ractid);
		
		bool isOver = GameDataManager.newActivityData.IsActOver(cvdata);
		
		// self_ybs stays -9999999 unless the server sent a larger value. Against the uint
		// threshold both sides compare as long, so that value fails every threshold.
		int self_ybs = -9999999;
		if (data.self_ybs > -9999999) 
		{
			self_ybs = data.self_ybs;
		}
		
		bool allReach = false;
		for (int i = 0; i < awdFinState.Count; i ++)
		{
			first_mode fm = awdFinState[i];
			if (fm.isFin)
			{
				allReach = true;
			}
		}
		List<first_mode> finalArr = new List<first_mode>();
		
		first_mode mf;
		if (cvdata.ContainsKey("encourage_awd"))
		{
			for (int i = 0; i < cvdata["encourage_awd"]._arr.Count; i ++)
			{
				Cross.Variant cv = cvdata["encourage_awd"]._arr[i];
				mf = new first_mode ();
				mf.isFin = true;
				mf.isCanGet = true;
				// mf.rnk takes the rnk argument rather than a config value. With the default 0 all
				// entries tie, so the sort and the max pass below clear none of them.
				mf.rnk = rnk;
				bool isExits = cv.ContainsKey("attchk") && (PlayerManager.chks.attchk(PlayerManager.characterInfo, cv["attchk"][0])==false);
				if (isExits
				    || self_ybs < (uint)cv["rnkv"])
				{
					mf.isFin = false;
				}
				if (allReach)
				{
					mf.isFin = false;
				}
				mf.isCanGet = mf.isFin;

				if(!isOver)
				{
					mf.isCanGet = false;
					mf.isFin = false;
				}
				
				finalArr.Add(mf);
			}
			finalArr.Sort((first_mode a, first_mode b) => {
				return a.rnk.CompareTo(b.rnk);
			});
			int max = -1;
			for (int i = 0; i < finalArr.Count; i ++)
			{
				if (finalArr[i].rnk < max)
				{
					finalArr[i].isFin = false;
					finalArr[i].isCanGet = false;
				}
				if (finalArr[i].isCanGet)
				{
					max = (int)finalArr[i].rnk;
				}
			}
		}
		
		return finalArr;
	}

	#endregion

	#region~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~时间

	/// <summary>
	/// Seconds value truncated to midnight by UpdateFirstActTm, or -1 before any reply.
	/// </summary>
	public long firstracttmt
	{
		get{
			return _firstracttmt;
		}
	}
	
	public long combracttm
	{
		get{
			return _combracttm;
		}
	}
	
	/// <summary>
	/// Truncates the stored opening time to midnight of its day. It runs on every reply, so the
	/// value is re-truncated each time.
	/// </summary>
	public void UpdateFirstActTm(NetSocket.Request.s2c_get_ract_res data)
	{
		DateTime dt = APP.Instance.timer.ConvertIntDateTime(_firstracttmt);

		_firstracttmt = APP.Instance.timer.createByYMDHMS(dt.Year, dt.Month, dt.Day, 0, 0, 0);

		
		// Fetches kf and shopping data only once the merged-server time has been handled and
		// turned out not positive.
		if (!_isHaveGetFirstTm && _isHaveGetCombActTm && _combracttm <= 0)
		{
			Pad_NewServerActive.IsCb = false;
			
			GameDataManager.newActivityData.GetKfactData();
            GameDataManager.newActivityData.GetShopingActData();
			_isHaveGetFirstTm = true;
		}

		// Act1 and shopping data are fetched on the first call whatever the merged-server time is.
		if (! _isHaveGetComFirstTm)
		{
			GameDataManager.newActivityData.GetAct1Data();
            GameDataManager.newActivityData.GetShopingActData();
			_isHaveGetComFirstTm = true;
		}
	}
	
	/// <summary>
	/// Reads combracttm from the reply and truncates it to midnight.
	/// </summary>
	public void UpdateCombActTm(NetSocket.Request.s2c_get_ract_res data)
	{
		_combracttm = data.combracttm;

		DateTime dt = APP.Instance.timer.ConvertIntDateTime(_combracttm);
		_combracttm = APP.Instance.timer.createByYMDHMS(dt.Year, dt.Month, dt.Day, 0, 0, 0);

		// A positive merged-server time marks the pad as merged and fetches hf data once.
		if (!_isHaveGetCombActTm && _combracttm > 0)
		{
			Pad_NewServerActive.IsCb = true;

			GameDataManager.newActivityData.GetHfactData();
			_isHaveGetCombActTm = true;
		}

		// With no positive merged-server time, the kf fetch happens here. Because this also sets
		// _isHaveGetFirstTm, the first block in UpdateFirstActTm never repeats it.
		if(!_isHaveGetFirstTm && _combracttm <= 0)
		{
			GameDataManager.newActivityData.GetKfactData();
			_isHaveGetFirstTm = true;
		}
	}

	#endregion

	#region~~~~~~~~~~~~~~~~~~~~~~~活动时间处理
	
	
	/// <summary>
	/// Builds the start and end times, in milliseconds, for one activity config. It returns null
	/// for null data, a null tmchk entry or a negative base time, and returns null astr when tmchk
	/// is absent. When tmchk has none of the three keys, astr comes back without times.
	/// </summary>
	public act_tm_str set_time_str(Cross.Variant data)
	{
		if (data == null)
			return null;

		act_tm_str astr = null;
		if (data!=null && data.ContainsKey("tmchk"))
		{
			astr = new act_tm_str();
			Cross.Variant tmchke;
			if (data["tmchk"].isArr)
			{
				// Only the first tmchk entry of an array is used.
				tmchke = data["tmchk"]._arr[0];
			}
			else
			{
				tmchke = data["tmchk"];
			}
			if (tmchke == null) return null;
			if(tmchke.ContainsKey("optm"))
			{
				//开服的时间开始
				long start_tm = _firstracttmt*1000;
				if(start_tm<0)return null;
				// Days are offsets from the midnight base, and the end includes the whole closing
				// day. For example, optm 0 and cltm 6 give start = base and end = base + 7 ×
				// 86400000 ms.
				astr.act_startm = start_tm + ((long)tmchke["optm"]*86400*1000);
				astr.act_endtm = start_tm + (((long)tmchke["cltm"]+1)*86400*1000);
			}
			else if(tmchke.ContainsKey("cb_optm"))
			{
				//合服的时间开始
				long start_tm = _combracttm*1000;
				if(start_tm<0)return null;
				astr.act_startm = start_tm + ((long)tmchke["cb_optm"]*86400*1000);
				astr.act_endtm = start_tm + (((long)tmchke["cb_cltm"]+1)*86400*1000);
			}
			else if(tmchke.ContainsKey("tb"))
			{
				//绝对时间
				long cur = NetSocket.Connection.cur_server_tm;
				// Only this branch fills act_tm. It formats the start and end, converted back to
				// seconds, into the language time_format string.
				start_end_tm etm = ConfigUtility.get_tmchk_time(cur,tmchke,0,0);
				astr.act_startm = etm.start_tm;
				astr.act_endtm = etm.end_tm;

				string timeActFormat = SystemManager.database.GetLanguagePark("kfact_actname", "time_format");

				long c_begin_time = etm.start_tm/1000;
				long c_end_time = etm.end_tm/1000;

				DateTime dt = APP.Instance.timer.ConvertIntDateTime(c_begin_time);
				string c_beginTm = UIUtility.strGetFormatTime(dt);
				
				DateTime dt2 = APP.Instance.timer.ConvertIntDateTime(c_end_time);
				string c_endTm = UIUtility.strGetFormatTime(dt2);
				
				astr.act_tm = DebugTrace.Printf(timeActFormat, new string[]{
					c_beginTm,
					c_endTm
				});
			}
		}
		return astr;
	}

	#endregion

    #region 比武大会数据处理
    public void GetChallengePlayerInfo()
    {
        // HighInfo requests are sent without a range.
        sendGetchallengePlayerMsg((int)E_ListOption.E_HighInfo);
    }

    public void sendGetchallengePlayerMsg(int tp, uint begin_idx = 0, uint cnt = 0)
    {
        c2s_olarena_ladder msg = new c2s_olarena_ladder();

        // Other types go through the ranged branch, including OwnInfo from GetSelfChallengeInfoMsg
        // with its default arguments.
        if (tp == (int)E_ListOption.E_HighInfo)
        {
            msg.tp = (int)E_ListOption.E_HighInfo;
        }
        else
        {
            // cnt is lowered by one before being sent as end_idx. For example, begin_idx 0 with
            // cnt 20 sends end_idx 19.
            cnt--;
            msg.tp = tp;
            msg.begin_idx = begin_idx;
            msg.end_idx = cnt;
        }
        NetworkManager.ClientHandle.Send(msg);
    }

    public void refreshChallengePlayerInfo(s2c_olarena_ladder data)
    {
        if (data != null)
        {
            GUIManager.ActivityHallPanel.FreshData(data);
        }
    }

    public void GetSelfChallengeInfoMsg()
    {
        sendGetchallengePlayerMsg((int)E_ListOption.E_OwnInfo);
    }

    

    /// <summary>
    /// Sends a bare request of the given type with no range.
    /// </summary>
    public void sendSelfChallengeInfoMsg(int tp)
    {
        c2s_olarena_ladder msg = new c2s_olarena_ladder();
        msg.tp = tp;
        NetworkManager.ClientHandle.Send(msg);
    }

    public void refreshSelfInfo(s2c_olarena_ladder data)
    {
        if (data != null)
        {
            GUIManager.ActivityHallPanel.SetSelfInfo(data);
        }
    }

    /// <summary>
    /// Sends an E_ReWard request carrying the count.
    /// </summary>
    public void SendChargeTimes(uint count)
    {
        sendGetAwardsMsg((int)E_ListOption.E_ReWard, count);
    }

    public void sendGetAwardsMsg(int tp, uint count)
    {
        c2s_olarena_ladder msg = new c2s_olarena_ladder();
        msg.tp = tp;
        msg.count = count;
        NetworkManager.ClientHandle.Send(msg);
    }

    public void refreshMaxChallengeTimesMsg(s2c_olarena_ladder data)
    {
        if (data != null)
        {
            UIToolTipManager.Instance.ToolPvpBuyCountTip.refreshMaxChallengeTimes(data);
        }
    }

    public void sendClearCdTimeMsg()
    {
        c2s_olarena_ladder msg = new c2s_olarena_ladder();
        msg.tp = (int)E_ListOption.E_ClearInfo;
        NetworkManager.ClientHandle.Send(msg);
    }

    public void sendGetChallengeLogMsg()
    {
        c2s_olarena_ladder msg = new c2s_olarena_ladder();
        msg.tp = (int)E_ListOption.E_GetLogInfo;
        NetworkManager.ClientHandle.Send(msg);
    }

    /// <summary>
    /// Copies the reply logs into a fresh list, which stays empty when data.logs is null.
    /// </summary>
    public void ManageChallengeLogs(s2c_olarena_ladder data)
    {
        List<msg_olarena_logs> logs = new List<msg_olarena_logs>();

        if (data.logs != null)
        {
            for (int i = 0; i < data.logs.Count; ++i)
            {
                logs.Add(data.logs[i]);
            }
        }

        // This test never succeeds because logs was just created. An empty log list still
        // goes on to the panel.
        if (logs == null)
        {
            return;
        }
        
        // After this, _challengeLogs and logs are the same list, so RemoveAt below also shortens
        // what the else branch would pass.
        refreshArray(logs);

        // _challengeLogs is replaced with the new logs first, so over 10 entries the oldest one is
        // dropped. For example, 12 logs become 11.
        if (_challengeLogs.Count > 10)
        {
            _challengeLogs.RemoveAt(0);

            GUIManager.ActivityHallPanel.setlogInfo(_challengeLogs);
        }
        else              
        {             
            GUIManager.ActivityHallPanel.setlogInfo(logs);         
        }      
    }

    protected void refreshArray(List<msg_olarena_logs> logs)
    {
        _challengeLogs = logs;
    }

    public void SendGetAwards()
    {
        c2s_olarena_ladder msg = new c2s_olarena_ladder();
        msg.tp = (int)E_ListOption.E_GetAward;
        NetworkManager.ClientHandle.Send(msg);
    }

    /// <summary>
    /// Forwards the reply to the panel without a null check.
    /// </summary>
    public void IsGetAwards(s2c_olarena_ladder data)
    {
        GUIManager.ActivityHallPanel.SetGetAwardsButton(data);
    }
    #endregion
}

/// <summary>
/// Per-activity record built by formatAwdActData. tarFinStates is keyed by target tid.
/// </summary>
public class re_obj_class
{
	public uint actid;
	public awdacts actinfo;		//服务器给的数据
	public awdacts tarinfo;		//目标－可能没有
	public Dictionary<uint,first_mode> tarFinStates;	//完成状态

	public re_obj_class()
	{
	}
}
