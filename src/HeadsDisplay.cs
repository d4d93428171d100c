/*
 * Keeps pooled overhead labels (names, icons, titles, speech bubbles) pinned above world objects
 * in an NGUI layer. InitialHeadInfos builds four fixed pools of HeadTexInfo clones under mRootObj:
 * characters and monsters, items, delivery points and boss graves. Each Add call claims the first
 * slot whose mOwner is null and returns its index; callers keep that index
 * (BaseController.mHeadInfoIndex for the main pool) and pass it to the Update and Remove calls,
 * and a slot is free again only once Remove clears mOwner. Every frame LateUpdate projects each
 * owner's world position through the scene camera into the UI so the labels follow their targets.
 * The Update methods rewrite single parts of a slot and then call UpdateAnchors to lay it out
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mogo.Util;

public class HeadsDisplay : MonoBehaviour
{
    /// <summary>
    /// Kinds of floating head text. Every member has an explicit value from 0 to 31, so reordering
    /// the list does not change any value; a new kind should take the next free number.
    /// </summary>
    public enum eNumType
    {
        normal = 0,   //掉普通血
        critical = 1,   //掉暴击血
        bindCoin = 2,   //绑金
        experience = 3,   //经验
        bindGoldCoin = 4,   //绑定元宝
        magic = 5,
        absorb_blood = 6,
        shellReduceDamage = 7, // 龟壳
        Life = 8,                       //复活
        mianyi = 9, //免疫
        miss = 10,//未击中
        shanbi = 11,//闪避
        wugongmianyi = 12,//物攻免疫
        wudimianyi = 13,//霸体免疫
        zhimingyiji = 14,//致命一击
        lianji = 15,//连击
        wugongzhiming = 16,//物攻致命
        yihuajiemu = 17,//移花接木
        siliangqianjin = 18,//四两千斤
        zhenwujueji = 19,//真武绝技
        anyingjuesha = 20,//暗影绝杀
        baqihujia = 21,//霸气护甲
        hushengangqi = 22,//虎啸罡气
        wujianbucui = 23,//武见不摧
        wuzhongshengyou = 24,//武中生酉
        zhuanshouweigong = 25,//转守为攻
        nuhaikuanglan = 26,//怒海狂澜
        dunchunijing = 27,//吨纯利精
        pojiacihun = 28,//破甲刺魂
        shieldDmg = 29,
        burning = 30,
        juewangzhiren = 31,
    }

    /// <summary>
    /// Label of the pet speech object. UpdateEffPos creates it on first use from the child named
    /// "name" of a cloneEffName clone, and LateUpdate hides it when there is no pet to follow.
    /// </summary>
    public UILabel EffSpeak;

    private UIPanel _panel;

    /// <summary>
    /// 获取主面板
    /// </summary>
    public UIPanel panel
    {
        // Looks up the UIPanel on mRootObj on first access and caches it, so later reads skip the
        // GetComponent call.
        get {
            if (_panel == null)
            {
                _panel = mRootObj.GetComponent<UIPanel>();
            }
            return _panel;
        }
    }

    public UIFont mFont;
    public GameObject mRootObj;
    /// <summary>
    /// Size of the main pool. Once all 100 slots have an owner, AddHeadInfo returns -1 and the new
    /// object gets no head label.
    /// </summary>
    public static readonly int mMaxHeadInfos = 100;
    /// <summary>
    /// Main pool used by AddHeadInfo and RemoveHeadInfo. A slot counts as free exactly when its
    /// mOwner is null.
    /// </summary>
    public HeadTexInfo[] mHeadInfos;
    public GameObject cloneBody;
    public GameObject cloneBodyName;
    public GameObject cloneEffName;
    public GameObject cloneBodyDelyvery;
    public GameObject cloneBodyGrave;
    /// <summary>
    /// Sprites grouped by item name. RemoveHeadInfo_item destroys every sprite's GameObject under
    /// that name and drops the entry.
    /// </summary>
    private Dictionary<string, SortedList<int, UISprite>> mIconList = new Dictionary<string, SortedList<int, UISprite>>();
    public Dictionary<string, List<int>> mTitleName = new Dictionary<string, List<int>>();

    /// <summary>
    /// Loaded once through SetTitleAtlas from Awake. It stays null if loading fails, so a later
    /// call to SetTitleAtlas tries again.
    /// </summary>
    UIAtlas TitleAtlas;
    string titleAtlasName = "titleall_atlas";

    /// <summary>
    /// Item pool of m_itemCacheCount clones. m_list holds the indices currently in use, in the
    /// order they were added, and LateUpdate walks only those.
    /// </summary>
    public HeadTexInfo[] m_itemInfo;
    public List<int> m_list;
    public int m_itemCacheCount = 40;

    /// <summary>
    /// Delivery and boss grave pools follow the same pattern as the item pool: a fixed array, a
    /// list of claimed indices and a default size of 10 that InitialHeadInfos reads.
    /// </summary>
    public HeadTexInfo[] m_deliveryheadinfo;
    public List<int> m_deliveryList;
    public int m_deliveryCount = 10;
    public HeadTexInfo[] m_bossgraveheadinfo;
    public List<int> m_bossgraveyList;
    public int m_bossgraveCount = 10;

    /// <summary>
    /// Root of the pet speech clone that UpdateEffPos creates; ElfSpeak toggles it on and off.
    /// </summary>
    GameObject _petObj;

    private void Awake()
    {
        // Starts the title atlas load as soon as the component exists, before any title is shown.
        SetTitleAtlas();
    }

    private void OnDestroy()
    {
        // Drops the pool arrays so the destroyed component no longer holds on to the clones.
        mHeadInfos = null;
        m_itemInfo = null;
        m_deliveryheadinfo = null;
    }

    /// <summary>
    /// Also exposed in the inspector's context menu, so the pools can be rebuilt by hand in the
    /// editor.
    /// </summary>
    [ContextMenu("InitialHeadInfos")]
    public void InitialHeadInfos()
    {
        // Clears earlier clones first, so running this again replaces the pools instead of
        // stacking a second set under mRootObj.
        NGUITools.DestroyChildren(mRootObj.transform);
        if (cloneBody == null)
        {
            Debug.LogError(" The cloneBody is null");
            return;
        }
        // Every slot starts with mOwner unset, which makes the whole pool free. Each clone is
        // named "headtext " plus its index, and SaveName keeps that name.
        mHeadInfos = new HeadTexInfo[mMaxHeadInfos];
        for (int i = 0; i < mHeadInfos.Length; ++i)
        {
            GameObject obj = UnityEngine.Object.Instantiate(cloneBody);
            mHeadInfos[i] = obj.GetComponent<HeadTexInfo>();
            obj.name = string.Concat("headtext ", i);
            // Setting transform.parent keeps the clone's world pose, so local position and scale
            // are reset right after; this puts every clone at the root's origin at unit scale,
            // whatever transform the prefab had.
            obj.transform.parent = mRootObj.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            mHeadInfos[i].SaveName = obj.name;

        }

        m_itemInfo = new HeadTexInfo[m_itemCacheCount];
        m_list = new List<int>();
        for (int i = 0; i < m_itemInfo.Length; ++i)
        {
            GameObject obj = UnityEngine.Object.Instantiate(cloneBodyName);
            m_itemInfo[i] = obj.GetComponent<HeadTexInfo>();
            // These clones copy mRootObj's layer, so they render on the same layer as the root
            // whatever layer the prefab was saved on.
            obj.layer = mRootObj.layer;
            obj.name = string.Concat("itemtext ", i);
            obj.transform.parent = mRootObj.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        m_deliveryheadinfo = new HeadTexInfo[m_deliveryCount];
        m_deliveryList = new List<int>();
        for (int i = 0; i < m_deliveryheadinfo.Length; ++i)
        {
            GameObject obj = UnityEngine.Object.Instantiate(cloneBodyDelyvery);
            m_deliveryheadinfo[i] = obj.GetComponent<HeadTexInfo>();
            obj.layer = mRootObj.layer;
            obj.name = string.Concat("delivery ", i);
            obj.transform.parent = mRootObj.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        m_bossgraveheadinfo = new HeadTexInfo[m_bossgraveCount];
        m_bossgraveyList = new List<int>();
        for (int i = 0; i < m_bossgraveheadinfo.Length; ++i)
        {
            GameObject obj = UnityEngine.Object.Instantiate(cloneBodyGrave);
            m_bossgraveheadinfo[i] = obj.GetComponent<HeadTexInfo>();
            obj.layer = mRootObj.layer;
            obj.name = string.Concat("bossgrave ", i);
            obj.transform.parent = mRootObj.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Binds a free item slot to owner, shows name on it and records the index in m_list so
    /// LateUpdate starts tracking it. Returns -1 for a missing owner or a full pool; otherwise the
    /// caller must keep the index for RemoveHeadInfo_item.
    /// </summary>
    public int AddHeadInfo_item(GameObject owner, string name,string colorstr)
    {
        if (owner == null || owner.transform == null)
        {
            return -1;
        }
        int index = FindEmptyHeadInfo_item();
        if (index < 0)
        {
            return -1;
        }
        m_itemInfo[index].mOwner = owner.transform;
        m_itemInfo[index].mName = name;
        m_itemInfo[index].mLabelName.text = name;
        m_itemInfo[index].Show(true);
        Vector3 labelPos = m_itemInfo[index].mLabelName.transform.localPosition;
        labelPos.x = labelPos.x - (m_itemInfo[index].mLabelName.width / 2 + 10);
        m_list.Add(index);
        return index;
    }

    /// <summary>
    /// Linear scan for the lowest free index. For example, with slots 0 and 2 taken and slot 1 free
    /// it returns 1; with all 40 taken it returns -1.
    /// </summary>
    int FindEmptyHeadInfo_item()
    {
        for (int i = 0; i < m_itemInfo.Length; ++i)
        {
            if (m_itemInfo[i].mOwner == null)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Frees an item slot: the label is emptied, the owner cleared and the slot hidden. An
    /// out-of-range index is ignored.
    /// </summary>
    public void RemoveHeadInfo_item(int index)
    {
        if (index < 0 || index >= m_itemInfo.Length)
        {
            return;
        }
        m_itemInfo[index].mLabelName.text = string.Empty;
        m_itemInfo[index].mOwner = null;
        m_itemInfo[index].Show(false);

        // The name-keyed cleanup has to run before mName is emptied below, because both mIconList
        // and mTitleName are looked up by that name.
        if (!string.IsNullOrEmpty(m_itemInfo[index].mName))
        {
            //处理用量最大的字符，会创建对象
            if (mIconList.ContainsKey(m_itemInfo[index].mName))
            {
                foreach (KeyValuePair<int, UISprite> item in mIconList[m_itemInfo[index].mName])
                {
                    GameObject.Destroy(item.Value.gameObject);
                }
                mIconList.Remove(m_itemInfo[index].mName);
            }

            if (mTitleName.ContainsKey(m_itemInfo[index].mName))
                mTitleName.Remove(m_itemInfo[index].mName);
        }
        m_itemInfo[index].mName = string.Empty;

        // List.Remove takes out the first matching value, which is enough because Add records each
        // claimed index once.
        m_list.Remove(index);
    }

    /// <summary>
    /// Moves the item slot to the screen spot of the world point pos. With a UI camera, the point
    /// goes world to screen through the scene camera and then screen to UI world. Without one, it
    /// becomes a pixel offset from the screen centre: on a 1280x720 screen, the screen point (700,
    /// 400) becomes local (60, 40), cut to whole pixels. Unlike the delivery and grave versions,
    /// this one never hides or shows the slot.
    /// </summary>
    public void UpdateHeadInfoPos_item(GameObject owner, int index, Vector3 pos)
    {
        if (PlayerManager.Instance == null)
        {
            return;
        }
        if (UICamera.currentCamera != null)
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            Vector3 pos1 = UICamera.currentCamera.ScreenToWorldPoint(pos0);
            // The depth that came out of the projection is replaced by the sub-object's current
            // local z before the world position is written.
            pos1.z = m_itemInfo[index].mSubObjTransform.localPosition.z;
            m_itemInfo[index].mSubObjTransform.position = pos1;
        }
        else
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            pos0.x = (pos0.x - Screen.width / 2);
            pos0.y = pos0.y - Screen.height / 2;
            Transform trans = m_itemInfo[index].mSubObjTransform;
            trans.localPosition = new Vector3((int)pos0.x, (int)pos0.y, trans.localPosition.z);
        }
    }

    /// <summary>
    /// Same claim-and-track steps as AddHeadInfo_item, run on the delivery pool and m_deliveryList.
    /// </summary>
    public int AddHeadInfo_delivery(GameObject owner, string name, string colorstr)
    {
        if (owner == null || owner.transform == null)
        {
            return -1;
        }
        int index = FindEmptyHeadInfo_delivery();
        if (index < 0)
        {
            return -1;
        }
        m_deliveryheadinfo[index].mOwner = owner.transform;
        m_deliveryheadinfo[index].mName = name;
        m_deliveryheadinfo[index].mLabelName.text = name;
        m_deliveryheadinfo[index].Show(true);
        Vector3 labelPos = m_deliveryheadinfo[index].mLabelName.transform.localPosition;
        labelPos.x = labelPos.x - (m_deliveryheadinfo[index].mLabelName.width / 2 + 10);
        m_deliveryList.Add(index);
        return index;
    }

    int FindEmptyHeadInfo_delivery()
    {
        for (int i = 0; i < m_deliveryheadinfo.Length; ++i)
        {
            if (m_deliveryheadinfo[i].mOwner == null)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Frees a delivery slot and stops LateUpdate from tracking it; an out-of-range index is
    /// ignored.
    /// </summary>
    public void RemoveHeadInfo_delivery(int index)
    {
        if (index < 0 || index >= m_deliveryheadinfo.Length)
        {
            return;
        }
        m_deliveryheadinfo[index].mLabelName.text = string.Empty;
        m_deliveryheadinfo[index].mName = string.Empty;
        m_deliveryheadinfo[index].mOwner = null;
        m_deliveryheadinfo[index].Show(false);

        m_deliveryList.Remove(index);
    }

    /// <summary>
    /// Hides the slot while the owner is inactive in the hierarchy. Otherwise it projects as the
    /// item version does and shows the slot again, so the label comes back on the first frame the
    /// owner is active again.
    /// </summary>
    public void UpdateHeadInfoPos_delivery(GameObject owner, int index, Vector3 pos)
    {
        if (PlayerManager.Instance == null)
        {
            return;
        }
        if (!owner.activeInHierarchy)
        {
            m_deliveryheadinfo[index].Show(false);
            return;
        }
        if (UICamera.currentCamera != null)
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            Vector3 pos1 = UICamera.currentCamera.ScreenToWorldPoint(pos0);
            pos1.z = m_deliveryheadinfo[index].mSubObjTransform.localPosition.z;
            m_deliveryheadinfo[index].mSubObjTransform.position = pos1;
            m_deliveryheadinfo[index].Show(true);
        }
        else
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            pos0.x = (pos0.x - Screen.width / 2);
            pos0.y = pos0.y - Screen.height / 2;
            Transform trans = m_deliveryheadinfo[index].mSubObjTransform;
            trans.localPosition = new Vector3((int)pos0.x, (int)pos0.y, trans.localPosition.z);
            m_deliveryheadinfo[index].Show(true);
        }
    }

    /// <summary>
    /// Same claim-and-track steps, run on the boss grave pool and m_bossgraveyList.
    /// </summary>
    public int AddHeadInfo_bossgrave(GameObject owner, string name, string colorstr)
    {
        if (owner == null || owner.transform == null)
        {
            return -1;
        }
        int index = FindEmptyHeadInfo_bossgrave();
        if (index < 0)
        {
            return -1;
        }
        m_bossgraveheadinfo[index].mOwner = owner.transform;
        m_bossgraveheadinfo[index].mName = name;
        m_bossgraveheadinfo[index].mLabelName.text = name;
        m_bossgraveheadinfo[index].Show(true);
        Vector3 labelPos = m_bossgraveheadinfo[index].mLabelName.transform.localPosition;
        labelPos.x = labelPos.x - (m_bossgraveheadinfo[index].mLabelName.width / 2 + 10);
        m_bossgraveyList.Add(index);
        return index;
    }

    int FindEmptyHeadInfo_bossgrave()
    {
        for (int i = 0; i < m_bossgraveheadinfo.Length; ++i)
        {
            if (m_bossgraveheadinfo[i].mOwner == null)
            {
                return i;
            }
        }
        return -1;
    }

    public void RemoveHeadInfo_bossgrave(int index)
    {
        if (index < 0 || index >= m_bossgraveheadinfo.Length)
        {
            return;
        }
        m_bossgraveheadinfo[index].mLabelName.text = string.Empty;
        m_bossgraveheadinfo[index].mName = string.Empty;
        m_bossgraveheadinfo[index].mOwner = null;
        m_bossgraveheadinfo[index].Show(false);

        m_bossgraveyList.Remove(index);
    }

    /// <summary>
    /// Writes content into the grave slot's mLabelWuxun. Indices that are not currently claimed are
    /// ignored, so text cannot land on a free slot.
    /// </summary>
    public void UpdateHeadinfoContent_bossgrave(int index, string content)
    {
        if (!m_bossgraveyList.Contains(index))
        {
            return;
        }

        if (index < 0 || index >= m_bossgraveheadinfo.Length)
        {
            return;
        }

        HeadTexInfo tmpInfo = m_bossgraveheadinfo[index];
        if (tmpInfo.mLabelWuxun == null)
        {
            Debug.LogError("bossgrave contentlable is null");
            return;
        }
        tmpInfo.mLabelWuxun.text = content;
    }

    /// <summary>
    /// Same hide-or-place steps as the delivery version, run on the boss grave pool.
    /// </summary>
    public void UpdateHeadInfoPos_bossgrave(GameObject owner, int index, Vector3 pos)
    {
        if (PlayerManager.Instance == null)
        {
            return;
        }
        if (!owner.activeInHierarchy)
        {
            m_bossgraveheadinfo[index].Show(false);
            return;
        }
        if (UICamera.currentCamera != null)
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            Vector3 pos1 = UICamera.currentCamera.ScreenToWorldPoint(pos0);
            pos1.z = m_bossgraveheadinfo[index].mSubObjTransform.localPosition.z;
            m_bossgraveheadinfo[index].mSubObjTransform.position = pos1;
            m_bossgraveheadinfo[index].Show(true);
        }
        else
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            pos0.x = (pos0.x - Screen.width / 2);
            pos0.y = pos0.y - Screen.height / 2;
            Transform trans = m_bossgraveheadinfo[index].mSubObjTransform;
            trans.localPosition = new Vector3((int)pos0.x, (int)pos0.y, trans.localPosition.z);
            m_bossgraveheadinfo[index].Show(true);
        }
    }


    /// <summary>
    /// Returns -1 both when the pool has not been built and when all slots are taken, so
    /// AddHeadInfo handles the two cases the same way.
    /// </summary>
    int FindEmptyHeadInfo()
    {
        if(mHeadInfos == null )
        {
            return -1;
        }
        for (int i = 0; i < mHeadInfos.Length; ++i)
        {
            if (mHeadInfos[i].mOwner == null)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Front end that turns ids into display data. Main and remote characters get their force
    /// sprite name from GetForceName (forceid 1 or 2 gives a name, anything else gives null and no
    /// icon) and are passed an empty title list, so no title icons are drawn. vipKind and titleids
    /// are not passed on. Every other type gets only the name, with force, VIP, school and wuxun
    /// left at their defaults.
    /// </summary>
    public int AddHeadInfo(UnityEngine.GameObject owner, int ownerType, string name, uint forceid, bool vip = false, int vipKind = -1,int viplevel = 0, string school = null, string wuxun = null, List<int> titleids = null, uint clanId = 0)
    {
        if (ownerType == (int)ObjectType.MajorCharacter || ownerType == (int)ObjectType.RemoteCharacter)
        {
            List<string> titles = new List<string>();
            string forceName = GetForceName(forceid);

            {
                return AddHeadInfo(owner, ownerType, name, forceName, vip, viplevel, school, wuxun, titles, clanId);
            }
            
        }
        else
        {
            // The null literal can only bind to the string force parameter, so this resolves to
            // the string overload below.
            return AddHeadInfo(owner, ownerType, name, null);
        }
    }

    /// <summary>
    /// Claims the first free main slot for owner and fills it in. Slots are reused, so state from
    /// the previous owner is reset here: titles, only-name mode, VIP level and the speech bubble
    /// along with its timer. HasForce, HasSchool and haswuxun are only ever set to true here, so a
    /// reused slot depends on RemoveHeadInfo having cleared them. Returns -1 for a missing owner or
    /// a full pool.
    /// </summary>
    public int AddHeadInfo(UnityEngine.GameObject owner, int ownerType, string name,
       string force, bool isVip = false, int viplevel = 0, string school = null, string wuxun = null, List<string> titleidstrings = null, uint clanId = 0)
    {
        if (owner == null || owner.transform == null)
        {
            return -1;
        }
        int index = FindEmptyHeadInfo();
        if (index < 0)
        {
            return -1;
        }

        mHeadInfos[index].mOwner = owner.transform;
        mHeadInfos[index].mName = name;
        // The sub-object is renamed after the owner.
        mHeadInfos[index].mSubObj.name = name;
        mHeadInfos[index].clanid = clanId;
        mHeadInfos[index].OnlyNameMode = false;
        mHeadInfos[index].ownedtitles.Clear();

        var haveForce = !string.IsNullOrEmpty(force);
        if (haveForce)
        {
            mHeadInfos[index].HasForce = true;
            mHeadInfos[index].mForceIcon.spriteName = force;
        }

        mHeadInfos[index].mForceIcon.enabled = haveForce;

        

        if (isVip)
        {
            mHeadInfos[index].HasVipIcon = true;
            mHeadInfos[index].mVipIcon.enabled = true;
        }
        else
        {
            mHeadInfos[index].HasVipIcon = false;
            mHeadInfos[index].mVipIcon.enabled = false;
        }

        mHeadInfos[index].HasVipLevel = false;
        mHeadInfos[index].mVipLevel.enabled = false;
        var haveSchool = !string.IsNullOrEmpty(school);
        // The school label's position depends on whether a force icon sits beside it, so it is
        // placed before the label is filled.
        mHeadInfos[index].SetSchoolPosition(haveForce);
        if (haveSchool)
        {
            mHeadInfos[index].HasSchool = true;
            mHeadInfos[index].mSchool = school;
            mHeadInfos[index].mLabelSchool.text = school;
        }
        mHeadInfos[index].mLabelSchool.enabled = haveSchool;

        if (!string.IsNullOrEmpty(wuxun))
        {
            mHeadInfos[index].mwuxun = wuxun;
            mHeadInfos[index].mLabelWuxun.text = wuxun;
            mHeadInfos[index].haswuxun = true;
            mHeadInfos[index].mLabelWuxun.enabled = true;
        }

        if (titleidstrings != null && titleidstrings.Count != 0)
        {
            mHeadInfos[index].TitleNum++;
            // RefreshTitle maps these strings one to one onto the slot's title icons.
            RefreshTitle(mHeadInfos[index], titleidstrings);
        }

        mHeadInfos[index].mLableSpeak.enabled = false;
        mHeadInfos[index].mSpriteSpeak.enabled = false;

        // Cancels a hide timer that may still be pending on this slot, so it cannot fire later
        // against the new owner.
        if (mHeadInfos[index].disableTalkTimer != 0)
        {
            FrameTimerHeap.DelTimer(mHeadInfos[index].disableTalkTimer);
            mHeadInfos[index].disableTalkTimer = 0;
        }

        // Runs after every part has been enabled or disabled, so the layout counts only the parts
        // that are shown.
        mHeadInfos[index].UpdateAnchors();

        return index;
    }

    /// <summary>
    /// 头顶信息绑定的控制器可能发生变化的时候用此方法来修改一下绑定的控制器
    /// </summary>
    /// <param name="ownerController">头顶信息绑定的控制器</param>
    public void UpdateHeadinfoOwner(BaseController ownerController)
    {
        if (ownerController == null)
        {
            return;
        }
        var headIndex = ownerController.mHeadInfoIndex;
        if (headIndex < 0 || headIndex >= mHeadInfos.Length)
        {
            return;
        }

        if (ownerController.CoreModel != null)
        {
            mHeadInfos[headIndex].mOwner = ownerController.CoreModel.transform;
        }
    }
    /// <summary>
    /// Rebuilds the name label for owner's slot, colour-tagged by GetAllianceColor, and for
    /// characters also redraws the school through UpdateSchool. Drop items are skipped, as is any
    /// index outside the pool.
    /// </summary>
    public void UpdateHeadDisplay(BaseController owner, bool isCamp = false, int mid = 0)
    {
        if (owner == null)
        {
            return;
        }

        int index = owner.mHeadInfoIndex;

        if (index < 0 || index >= mHeadInfos.Length)
        {
            return;
        }

        if (owner.ObType != ObjectType.DropItem)
        {
            string name;
            // The placeholder name "randpname" is replaced with the player's name. In only-name
            // mode a stored mName takes priority over the controller's Name.
            if (owner.Name.Equals("randpname"))
            {
                name = PlayerManager.Instance.getPlayerName();
            }
            else if (mHeadInfos[index].OnlyNameMode && !string.IsNullOrEmpty(mHeadInfos[index].mName))
            {
                name = mHeadInfos[index].mName;
            }
            else
            {
                name = owner.Name;
            }
            // The "[-]" ends the NGUI colour tag opened by the prefix, so the colour covers only
            // the name.
            mHeadInfos[index].mLabelName.text = string.Format("{0}{1}[-]", GetAllianceColor(owner, mid), name);

            if (owner.ObType == ObjectType.MajorCharacter || owner.ObType == ObjectType.RemoteCharacter)
            {
                UpdateSchool(owner, mHeadInfos[index].mSchool, mHeadInfos[index].clanid, isCamp);
            }
        }

    }


    /// <summary>
    /// Switches the slot between only-name and full display, then redraws the name with its
    /// alliance colour and stores nameString as mName, which UpdateHeadDisplay prefers while
    /// only-name mode is on. An index of -1 means the controller has no slot.
    /// </summary>
    public void HeadInfoShowModeChange(BaseController bc, bool onlyName, string nameString)
    {
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }
        // The slot is reached through the static GUIManager.headsDisplay rather than this
        // instance's own array.
        var info = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];
        info.HeadInfoShowModeChange(onlyName);
        info.mLabelName.text = string.Format("{0}{1}[-]", GetAllianceColor(bc), nameString);
        info.mName = nameString;
    }

    /// <summary>
    /// 修改名字
    /// </summary>
    /// <param name="bc"></param>
    /// <param name="name"></param>
    public void UpdateName(BaseController bc, string name)
    {
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }
        // The name is written with no colour tag, unlike UpdateHeadDisplay, so any earlier colour
        // on the label is lost until UpdateHeadDisplay runs again.
        var tmpInfo = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];
        tmpInfo.mName = name;
        tmpInfo.mLabelName.text = name;
        tmpInfo.UpdateAnchors();
    }

    /// <summary>
    /// 修改国家
    /// </summary>
    /// <param name="bc"></param>
    /// <param name="force"></param>
    public void UpdateForce(BaseController bc, uint force = 0)
    {
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }

        HeadTexInfo tmpInfo = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];

        // The default force of 0 maps to null, which clears the icon.
        string forceName = GetForceName(force);

        var haveforce = !string.IsNullOrEmpty(forceName);
        // In only-name mode the icon stays hidden, but HasForce and the sprite name are still
        // updated so the state is recorded.
        if (!tmpInfo.OnlyNameMode)
        {
            tmpInfo.mForceIcon.enabled = haveforce;
        }

        tmpInfo.HasForce = haveforce;
        tmpInfo.mForceIcon.spriteName = forceName;
        tmpInfo.UpdateAnchors();
    }

    /// <summary>
    /// Maps a force id to its icon sprite name. Only 1 and 2 have a sprite; 0 and every other value
    /// give null, which callers read as having no force.
    /// </summary>
    public string GetForceName(uint forceid)
    {
        switch (forceid)
        {
            case 0: return null;
            case 1: return "正";
            case 2: return "邪";
            default: return null;
        }
    }

    /// <summary>
    /// 修改vip
    /// </summary>
    /// <param name="bc"></param>
    /// <param name="vip"></param>
    /// <param name="viplevel"></param>
    public void UpdateVip(BaseController bc, bool vip, uint viplevel)
    {
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }

        var info = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];

        // The icon counts as present only when vip is true and viplevel is above 0. For example,
        // vip true with level 0 leaves it hidden.
        var haveVip = viplevel <= 0 ? false : vip;
        info.HasVipIcon = haveVip;
        // A non-VIP hides the icon even in only-name mode; otherwise only-name mode leaves the
        // icon's enabled state as it was.
        if (!vip)
            info.mVipIcon.enabled = false;
        if (!info.OnlyNameMode)
        {
            info.mVipIcon.enabled = haveVip;
        }

        info.UpdateAnchors();
    }

    public void UpdateVipLevel(BaseController bc, int viplevel, int vipkind)
    {
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }

        var info = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];

        string spriteNameNum = null;

        var haveNum = !string.IsNullOrEmpty(spriteNameNum);

        info.HasVipLevel = haveNum;
        info.mVipLevel.spriteName = spriteNameNum;
        if (!info.OnlyNameMode)
        {
            info.mVipLevel.enabled = haveNum;
        }
        info.UpdateAnchors();
    }

    /// <summary>
    /// 修改门派
    /// </summary>
    /// <param name="bc"></param>
    /// <param name="school"></param>
    public void UpdateSchool(BaseController bc, string school, uint clanid, bool isCamp = false)
    {
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }

        HeadTexInfo tmpInfo = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];
        if (!string.IsNullOrEmpty(school))
        {
            string schoolName;
            string[] newschoolname = school.split("倪");
            if (newschoolname.Length > 1)
            {
                schoolName = string.Format("{0}<{1}>{2}[-]", GetClanColor(bc, clanid, isCamp), newschoolname[0], newschoolname[1]);
            }
            else
            {
                schoolName = string.Format("{0}<{1}>[-]", GetClanColor(bc, clanid, isCamp), school);
            }
            
            tmpInfo.mLabelSchool.text = schoolName;
            tmpInfo.mSchool = school;
            tmpInfo.HasSchool = true;
            tmpInfo.SetSchoolPosition(true);
            if (!tmpInfo.OnlyNameMode)
            {
                tmpInfo.mLabelSchool.enabled = true;
            }
            tmpInfo.clanid = clanid;
        }
        else
        {
            tmpInfo.mLabelSchool.enabled = false;
            tmpInfo.mSchool = null;
            tmpInfo.HasSchool = false;
            tmpInfo.SetSchoolPosition(false);
            tmpInfo.mSchool = school;
            tmpInfo.clanid = clanid;
        }
        // clanid is unsigned, so this test is true only for 0.
        if (clanid <= 0)
        {
            tmpInfo.mLabelSchool.enabled = false;
        }
        tmpInfo.UpdateAnchors();
    }

    /// <summary>
    /// 修改武勋值
    /// </summary>
    /// <param name="bc"></param>
    /// <param name="wuxun"></param>
    public void UpdateWuxun(BaseController bc, string wuxun, bool show = false)
    {
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }
        var tmpheadinfo = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];
        var haswuxun = !string.IsNullOrEmpty(wuxun);

        if (!tmpheadinfo.OnlyNameMode)
        {
            tmpheadinfo.mLabelWuxun.enabled = haswuxun;
        }
        tmpheadinfo.haswuxun = haswuxun;
        tmpheadinfo.mwuxun = wuxun;
        tmpheadinfo.mLabelWuxun.text = wuxun;
        tmpheadinfo.UpdateAnchors();
    }

    /// <summary>
    /// Adding replaces every owned title with the single titleName and sets TitleNum to 1. Removing
    /// drops a title the slot holds, and logs an error for one it doesn't. The icons are then
    /// redrawn from ownedtitles. An empty titleName logs an error and changes nothing.
    /// </summary>
    public void UpdateTitles(BaseController bc, bool Add, string titleName)
    {
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }
        var tmpheadinfo = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];
        if (!string.IsNullOrEmpty(titleName))
        {
            if (Add)
            {
                tmpheadinfo.ownedtitles.Clear();
                if (!tmpheadinfo.ownedtitles.Contains(titleName))
                {
                    tmpheadinfo.ownedtitles.Add(titleName);
                    tmpheadinfo.TitleNum = 1;
                    // If the slot has no title icons at all, this returns before RefreshTitle, so
                    // the icons are left as they were.
                    if (tmpheadinfo.TitleNum > tmpheadinfo.mTitleIcons.Count)
                    {
                        Debug.LogError("title num is larger than design");
                        return;
                    }
                }
            }
            else
            {
                if (tmpheadinfo.ownedtitles.Contains(titleName))
                {
                    tmpheadinfo.ownedtitles.Remove(titleName);
                    tmpheadinfo.TitleNum -= 1;
                }
                else
                {
                    Debug.LogError("no such a tile");
                }
            }
            RefreshTitle(tmpheadinfo, tmpheadinfo.ownedtitles);
        }
        else
        {
            Debug.LogError("what do you want to change?");
        }

    }

    /// <summary>
    /// Icon i shows title i while i is below the title count, and the remaining icons are turned
    /// off. With 3 icons and 1 title, icon 0 shows and icons 1 and 2 are hidden; titles beyond the
    /// icon count are never drawn. Each shown icon uses the title string as its sprite name and
    /// loads an atlas named title plus "_atlas". Empty entries are logged and the icon is left as
    /// it was.
    /// </summary>
    private void RefreshTitle(HeadTexInfo headinfo, List<string> titles)
    {
        if (headinfo == null || titles == null)
        {
            Debug.LogError("error refesh titles");
            return;
        }
        for (int i = 0; i < headinfo.mTitleIcons.Count; i++)
        {
            if (i < titles.Count)
            {
                if (string.IsNullOrEmpty(titles[i]))
                {
                    Debug.LogError("input title is null or empty");
                    continue;
                }
                if (headinfo.mTitleIcons[i] != null)
                {
                    headinfo.mTitleIcons[i].transform.GetComponent<UISprite>().spriteName = titles[i];
                    headinfo.mTitleIcons[i].transform.gameObject.SetActive(true);
                }
                // The atlas loads in a coroutine, so the sprite may draw from its old atlas, or
                // none, until the load completes.
                StartCoroutine(GetTitleAtlas(titles[i] + "_atlas", headinfo.mTitleIcons[i]));
                headinfo.mTitleIcons[i].enabled = true;
                headinfo.mTitleIcons[i].gameObject.SetActive(true);
            }
            else
            {
                headinfo.mTitleIcons[i].gameObject.SetActive(false);
                headinfo.mTitleIcons[i].enabled = false;
            }


        }

        headinfo.UpdateAnchors();
    }
    /// <summary>
    /// The load is requested only while TitleAtlas is null. A failed load stores null, so the next
    /// call requests it again.
    /// </summary>
    public void SetTitleAtlas()
    {
        if (TitleAtlas == null)
        {
            LuaHelper.LoadUIAtlas(titleAtlasName, new System.Action<UIAtlas>((obj) =>
            {
                if (obj == null)
                {
                    Debug.LogError("LoadAtlas err name : " + titleAtlasName);
                }

                TitleAtlas = obj;
            }));
        }
    }


    /// <summary>
    /// Swaps item over to the atlas named titleAtlasName. A different atlas already on the sprite
    /// is unloaded and detached first. The coroutine then waits for LuaPanelManager's loader, which
    /// gets the name in lower case, assigns whatever it returned (null on failure) and restarts the
    /// sprite's UISpriteAnimation from its first frame. Nothing happens when LuaPanelManager is
    /// absent, and the sprite's GameObject is expected to carry a UISpriteAnimation.
    /// </summary>
    private IEnumerator GetTitleAtlas(string titleAtlasName, UISprite item)
    {
        UIAtlas loadedAtlas = null;
        if (item.atlas != null)
        {
            if (item.atlas.name != titleAtlasName)
            {
                LuaHelper.UnloadObject(item.atlas.name, false);
                item.atlas = null;
            }
            else
            {
                StopCoroutine(GetTitleAtlas(titleAtlasName, item));
            }
        }
        if(LuaPanelManager.Instance != null)
        {
            yield return LuaPanelManager.Instance.StartCoroutine(LuaPanelManager.Instance.LoadAtlas<UIAtlas>(titleAtlasName.ToLower(), (UIAtlas obj) =>
              {
                  if (obj == null)
                  {
                      Debug.LogError("Download title name failed  !!!  ===  " + titleAtlasName.ToLower());
                  }
                  loadedAtlas = obj;
              }));
            // Runs only after the loader coroutine has completed, so loadedAtlas holds whatever
            // the callback received.
            item.atlas = loadedAtlas;
            UISpriteAnimation usa = item.gameObject.GetComponent<UISpriteAnimation>();
            usa.RebuildSpriteList();
            usa.ResetToBeginning();
            usa.Play();
        }
    }

    /// <summary>
    /// 返回名字颜色
    /// </summary>
    /// <param name="bs"></param>
    /// <param name="clanid"></param>
    /// <param name="isCamp"></param>
    /// <returns></returns>
    private string GetClanColor(BaseController bs, uint clanid, bool isCamp)
    {
        string destrColor = "[ffffff]";
        if (clanid == PlayerManager.characterInfo._clanid)
        {
            return "[00ff00]";
        }
        if (PlayerManager.characterInfo.pk_state > 0 && PlayerManager.characterInfo.pk_state < 4)
        {
            return "[ff0000]";
        }
        else if (PlayerManager.characterInfo.pk_state == 4)
        {
            if (isCamp)
            {
                return "[ff0000]";
            }
            return "[00ff00]";
        }
        return destrColor;
    }

    /// <summary>
    /// 返回名字颜色
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="mid"></param>
    /// <returns></returns>
    private string GetAllianceColor(BaseController owner, int mid = 0)
    {
        string destrColor = "[ffffff]";
        DataBase tmpData = SystemManager.database;
        switch (owner.ObType)
        {
            case ObjectType.Monster:
            case ObjectType.Boss:
                if (MonsterManager.Instance != null)
                {
                    SpecialNameColorType monNameColor = MonsterManager.Instance.CheckMonNameColorSpecial(mid);
                    switch (monNameColor)
                    {
                        case SpecialNameColorType.none:
                            break;
                        case SpecialNameColorType.yellow:
                            return "[E0FF56FF]";
                        case SpecialNameColorType.blue:
                            return "[44E3F6FF]";
                    }
                }
                if (owner.allianceType == AllianceType.FriendMonster)
                {
                    return tmpData.GetNameColor(0);
                }
                else
                {
                    return "[E40E04FF]";
                }
            case ObjectType.MajorCharacter:
                return tmpData.GetNameColor(0);
            case ObjectType.RemoteCharacter:
                if (owner.allianceType == AllianceType.EnemyCharacter)
                {
                    return tmpData.GetNameColor(3);
                }
                else if (owner.allianceType == AllianceType.TeammateCharacter)
                {
                    return tmpData.GetNameColor(2);
                }
                else
                {
                    return tmpData.GetNameColor(1);
                }
            case ObjectType.Npc:
                return tmpData.GetNameColor(4);
            default:
                break;
        }
        return destrColor;
    }


    /// <summary>
    /// 清除HeadInfo
    /// </summary>
    /// <param name="index"></param>
    public void RemoveHeadInfo(int index)
    {
        if (index < 0 || index >= mHeadInfos.Length)
        {
            return;
        }

        mHeadInfos[index].mLabelName.text = string.Empty;
        mHeadInfos[index].mName = null;

        mHeadInfos[index].mForceIcon.enabled = false;
        mHeadInfos[index].HasForce = false;

        mHeadInfos[index].mLabelSchool.enabled = false;
        mHeadInfos[index].HasSchool = false;
        mHeadInfos[index].mSchool = null;

        mHeadInfos[index].mLabelWuxun.enabled = false;
        mHeadInfos[index].haswuxun = false;
        mHeadInfos[index].mwuxun = null;

        mHeadInfos[index].mVipIcon.enabled = false;
        mHeadInfos[index].HasVipIcon = false;
        mHeadInfos[index].mVipLevel.enabled = false;
        mHeadInfos[index].HasVipLevel = false;

        for (int i = 0; i < mHeadInfos[index].mTitleIcons.Count; i++)
        {
            mHeadInfos[index].mTitleIcons[i].enabled = false;
            mHeadInfos[index].mTitleIcons[i].gameObject.SetActive(false);
        }
        mHeadInfos[index].TitleNum = 0;

        mHeadInfos[index].mOwner = null;
        mHeadInfos[index].Show(false);
        mHeadInfos[index].OnlyNameMode = false;


        mHeadInfos[index].ownedtitles.Clear();

        mHeadInfos[index].mLableSpeak.enabled = false;
        mHeadInfos[index].mSpriteSpeak.enabled = false;


        // Cancels a pending hide timer so it cannot fire after the slot has been given to a new
        // owner.
        if (mHeadInfos[index].disableTalkTimer != 0)
        {
            FrameTimerHeap.DelTimer(mHeadInfos[index].disableTalkTimer);
            mHeadInfos[index].disableTalkTimer = 0;
        }
    }

    /// <summary>
    /// Returns null for an out-of-range index as well as for a free slot.
    /// </summary>
    Transform GetHeadInfoOwner(int index)
    {
        if (index < 0 || index >= mHeadInfos.Length)
        {
            return null;
        }
        return mHeadInfos[index].mOwner;
    }

    /// <summary>
    /// Places main slot index at the screen spot of pos. Calls are ignored unless owner is the
    /// slot's current mOwner, so a stale controller cannot move a slot that has been reused.
    /// isShield overrides both hiding cases: with canshow false and isShield true, the slot is
    /// still placed and shown.
    /// </summary>
    public void UpdateHeadInfoPos(UnityEngine.GameObject owner, int index, Vector3 pos, bool canshow = true, bool isShield = false, BaseController rr = null)
    {
        if (index < 0 || index >= mHeadInfos.Length || owner == null)
        {
            return;
        }

        if (mHeadInfos[index].mOwner != owner.transform)
        {
            return;
        }

        if (rr != null && rr.ObType == ObjectType.RemoteCharacter)
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            // A remote character that has left the screen bounds closes the other-player head
            // panel and drops selection 1, but only when that character is the current trade
            // partner and the panel is open.
            if (pos0.x < 0 || pos0.y < 0 || pos0.x > Screen.width || pos0.y > Screen.height)
            {
                if (RemotePlayerManager.Instance.RemotePlayerInfos.ContainsKey(rr.IID))
                {
                    RemotePlayerInfo remoteInfo = RemotePlayerManager.Instance.RemotePlayerInfos[rr.IID];
                    if (remoteInfo.cid == GUIManager.TradPanel.TradePid && GUIManager.MainGUIPanel.otherPlayerHead.activeInHierarchy)
                    {
                        GUIManager.MainGUIPanel.ShowOtherPlayerHead(false);
                        PlayerManager.Instance.RemoveSelectRoot(1);
                    }
                }
            }

        }
        if (!owner.activeInHierarchy && !isShield)
        {
            mHeadInfos[index].Show(false);
            return;
        }
        if (!canshow && !isShield)
        {
            mHeadInfos[index].Show(false);
            return;
        }
        if (UICamera.currentCamera != null)
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            Vector3 pos1 = UICamera.currentCamera.ScreenToWorldPoint(pos0);
            pos1.z = mHeadInfos[index].mSubObjTransform.localPosition.z;
            mHeadInfos[index].mSubObjTransform.position = pos1;
            mHeadInfos[index].Show(true);
        }
        else
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            pos0.x = (pos0.x - Screen.width / 2);
            pos0.y = pos0.y - Screen.height / 2;
            Transform trans = mHeadInfos[index].mSubObjTransform;
            trans.localPosition = new Vector3((int)pos0.x, (int)pos0.y, trans.localPosition.z);
            mHeadInfos[index].Show(true);
        }
    }

    /// <summary>
    /// 返回名字颜色
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="ownerType"></param>
    /// <returns></returns>
    private string GetObjNameColor(UnityEngine.GameObject owner, int ownerType)
    {
        string destrColor = "[ffffff]";
        DataBase tmpData = SystemManager.database;
        if (ownerType == (int)ObjectType.MajorCharacter)
        {
            return tmpData.GetNameColor(0);
        }
        else if (ownerType == (int)ObjectType.RemoteCharacter)
        {
            return "[FF0000]";
        }
        else if (ownerType == (int)ObjectType.Monster || ownerType == (int)ObjectType.LocalMonster)
        {
            return destrColor;
        }
        else if (ownerType == (int)ObjectType.Npc)
        {
            return tmpData.GetNameColor(4);
        }
        return destrColor;
    }

    /// <summary>
    /// 返回同盟颜色
    /// </summary>
    /// <param name="ownerType"></param>
    /// <returns></returns>
    private string GetObjTitleColor(int ownerType)
    {
        string destrColor = "[ffffff]";
        DataBase tmpData = SystemManager.database;
        if (ownerType == (int)ObjectType.Monster)
        {
            return tmpData.GetNameColor(6);
        }
        else if (ownerType == (int)ObjectType.Npc)
        {
            return tmpData.GetNameColor(5);
        }
        return destrColor;
    }

    public void OnSelfPlayerLevelChanged()
    {
    }

    /// <summary>
    /// Runs after every Update, so the labels are placed using this frame's final object positions.
    /// Each recipient that has a slot and a name anchor gets its label 0.2 units above that anchor.
    /// Monsters and bosses also honour CanShowName, and monsters, bosses and remote characters pass
    /// their IsShield state. Every recipient with a CoreModel is also reported to the minimap, even
    /// one without a slot.
    /// </summary>
    private void LateUpdate()
    {
        if (PlayerManager.Instance == null)
        {
            return;
        }
        // The enumerator is walked by hand and disposed after the loop.
        var DictEnum = PlayerManager.Instance.Recipients.GetEnumerator();

        while (DictEnum.MoveNext())
        {
            if (DictEnum.Current.Value.mHeadInfoIndex != -1 &&
               DictEnum.Current.Value.components != null &&
               DictEnum.Current.Value.CoreModel != null &&
               DictEnum.Current.Value.cacheModelInfo != null &&
               DictEnum.Current.Value.cacheModelInfo.nameTrans != null
                )
            {
                bool showname = true;
                bool pickshow = false;

                if (DictEnum.Current.Value.ObType == ObjectType.Monster || DictEnum.Current.Value.ObType == ObjectType.Boss)
                {
                    showname = DictEnum.Current.Value.CanShowName;
                }

                if (DictEnum.Current.Value.ObType == ObjectType.Monster || DictEnum.Current.Value.ObType == ObjectType.Boss || DictEnum.Current.Value.ObType == ObjectType.RemoteCharacter)
                {
                    pickshow = DictEnum.Current.Value.IsShield();
                }
                Transform nameTrans = DictEnum.Current.Value.cacheModelInfo.nameTrans;
                if(nameTrans != null)
                {
                    Vector3 mPosition1 = nameTrans.position;
                    mPosition1.y += 0.2f;
                    UpdateHeadInfoPos(DictEnum.Current.Value.CoreModel, DictEnum.Current.Value.mHeadInfoIndex, mPosition1, showname, pickshow,DictEnum.Current.Value);
                }
                else 
                {
                    Vector3 mPosition1 = DictEnum.Current.Value.gameObject.transform.position;
                    mPosition1.y += 2.2f;
                    UpdateHeadInfoPos(DictEnum.Current.Value.gameObject, DictEnum.Current.Value.mHeadInfoIndex, mPosition1, showname,pickshow,DictEnum.Current.Value);
                }
            }

            if (MiniMap.instance != null && DictEnum.Current.Value.CoreModel != null)
            {
                MiniMap.instance.UpdatePos((int)DictEnum.Current.Value.IID, DictEnum.Current.Value.ObType, DictEnum.Current.Value.CoreModel.transform.position);
            }
        }
        DictEnum.Dispose();

        int i;
        HeadTexInfo info;
        Vector3 tps;
        for (i = 0; i < m_list.Count; i++)
        {
            info = m_itemInfo[m_list[i]];
            // A destroyed Unity object compares equal to null, so an item owner destroyed without
            // a RemoveHeadInfo_item call has its slot freed here.
            if (info.mOwner != null)
            {
                tps = info.mOwner.position;
                // Height offsets above the owner differ per pool: 0.5 for items, 2 for delivery
                // points and 3 for boss graves.
                tps.y += 0.5f;
                UpdateHeadInfoPos_item(info.mOwner.gameObject, m_list[i], tps);
            }
            else
            {
                RemoveHeadInfo_item(m_list[i]);
            }
        }


        int j;
        HeadTexInfo info_delivery;
        Vector3 tps_delivery;
        for (j = 0; j < m_deliveryList.Count; j++)
        {
            info_delivery = m_deliveryheadinfo[m_deliveryList[j]];
            if (info_delivery.mOwner != null)
            {
                tps_delivery = info_delivery.mOwner.position;
                tps_delivery.y += 2f;
                UpdateHeadInfoPos_delivery(info_delivery.mOwner.gameObject, m_deliveryList[j], tps_delivery);
            }
            else
            {
                RemoveHeadInfo_delivery(m_deliveryList[j]);
            }
        }

        int k;
        HeadTexInfo info_graveinfo;
        Vector3 tps_grave;
        for (k = 0; k < m_bossgraveyList.Count; k++)
        {
            info_graveinfo = m_bossgraveheadinfo[m_bossgraveyList[k]];
            if (info_graveinfo.mOwner != null)
            {
                tps_grave = info_graveinfo.mOwner.position;
                tps_grave.y += 3;
                UpdateHeadInfoPos_bossgrave(info_graveinfo.mOwner.gameObject, m_bossgraveyList[k], tps_grave);
            }
            else
            {
                RemoveHeadInfo_bossgrave(m_bossgraveyList[k]);
            }
        }

        // The pet speech object follows the pet only while the player has a model and a pet
        // controller; otherwise the speech label is hidden.
        if (PlayController.Instance.CoreModel != null && PlayController.Instance.components.petMgr.baobaocontroller != null)
        {
            UpdateEffPos(PlayController.Instance.components.petMgr.baobaocontroller.transform.position, PlayController.Instance.components.petMgr.baobaocontroller != null?true:false);
        }
        else
        {
            if (EffSpeak != null)
            {
                NGUITools.SetActive(EffSpeak.gameObject, false);
            }
        }
    }
    /// <summary>
    /// 为特效头顶更新坐标
    /// </summary>
    /// <param name="pos">特效位置</param>
    /// <param name="canshow">能否显示</param>
    public void UpdateEffPos(Vector3 pos, bool canshow = true)
    {
        if(EffSpeak == null)
        {
            _petObj = UnityEngine.Object.Instantiate(cloneEffName);
            _petObj.transform.parent = mRootObj.transform;
            _petObj.transform.localPosition = Vector3.zero;
            _petObj.transform.localScale = Vector3.one;
            _petObj.name = "eff";
            EffSpeak = _petObj.FindByTrans("name").GetComponent<UILabel>();
            _petObj.AddComponent<UIPanel>().depth = 10;
            NGUITools.SetLayer(_petObj, 23);
            NGUITools.SetChildLayer(_petObj.transform, 23);
            NGUITools.SetActive(_petObj, false);
        }
        if (UICamera.currentCamera != null)
        {
            Vector3 pos0 = PlayerManager.Instance.cameraCurrent.WorldToScreenPoint(pos);
            Vector3 pos1 = UICamera.currentCamera.ScreenToWorldPoint(pos0);
            pos1.x += 0.2f;
            pos1.y += 0.4f;
            pos1.z = mRootObj.transform.position.z;
            _petObj.transform.position = pos1;
        }
    }

    /// <summary>
    /// 伙伴的说话显示逻辑
    /// </summary>
    /// <param name="elf"></param>
    /// <param name="CanSpeak"></param>
    public void ElfSpeak(BaseController elf, bool CanSpeak)
    {
        if (CanSpeak)
        {
            if (elf.IsValid() && elf.CacheTrans != null)
            {
                UpdateEffPos(elf.CacheTrans.position, true);
                var table = SystemManager.database.PandaTalkTips((int)PlayerManager.characterInfo.level);
                if (table == null)
                {
                    return;
                }
                int rdm = UnityEngine.Random.Range(0, table.Count);

                string speakword = table[rdm].str;

                if (!string.IsNullOrEmpty(speakword))
                {
                    EffSpeak.text = speakword;
                    if (!EffSpeak.gameObject.activeInHierarchy && !pad_system.animal)
                    {
                        EffSpeak.gameObject.SetActive(true);
                    }
                    _petObj.SetActive(true);
                }
            }
        }
        else
        {
            if (_petObj != null)
            {
                _petObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 根据对话表格的说话内容，修改头顶的说话状态
    /// </summary>
    /// <param name="bc"></param>
    /// <param name="speakInfo"></param>
    public void HeadSpeakByTalkConfig(BaseController bc, string speakInfo)
    {
        TalkWordsConfig talkWords = SystemManager.database.GetTalkWords(speakInfo);
        if (talkWords == null)
        {
            return;
        }
        if (bc.mHeadInfoIndex == -1)
        {
            return;
        }
        ShowHeadSpeak(bc.mHeadInfoIndex, talkWords.speakWords, talkWords.speakTime);
    }

    /// <summary>
    /// 直接通过参数，修改头顶说话
    /// </summary>
    /// <param name="bc"></param>
    /// <param name="words"></param>
    /// <param name="staytime"></param>
    public void HeadSpeakByParam(BaseController bc, string words, float staytime)
    {
        if (bc == null || bc.mHeadInfoIndex == -1) return;
        words = SystemManager.database.GetLanguagePark("cutscene", words);
        ShowHeadSpeak(bc.mHeadInfoIndex, words, staytime);
    }

    /// <summary>
    /// 停止头顶
    /// </summary>
    /// <param name="bc"></param>
    public void StopHeadSpeak(BaseController bc)
    {
        HeadTexInfo headInfo = GUIManager.headsDisplay.mHeadInfos[bc.mHeadInfoIndex];
        if (headInfo.disableTalkTimer != 0)
        {
            FrameTimerHeap.DelTimer(headInfo.disableTalkTimer);
            headInfo.disableTalkTimer = 0;
        }
        if (headInfo != null)
        {
            headInfo.mSpriteSpeak.enabled = false;
            headInfo.mLableSpeak.enabled = false;
            headInfo.disableTalkTimer = 0;
        }
    }

    /// <summary>
    /// 显示头顶
    /// </summary>
    /// <param name="headindex"></param>
    /// <param name="words"></param>
    /// <param name="staytime"></param>
    void ShowHeadSpeak(int headindex,string words, float staytime)
    {
        HeadTexInfo headInfo = GUIManager.headsDisplay.mHeadInfos[headindex];
        headInfo.mLableSpeak.text = words;
        headInfo.mLableSpeak.enabled = true;
        headInfo.mSpriteSpeak.enabled = true;

        //说话效果停止计时
        if (headInfo.disableTalkTimer != 0)
        {
            FrameTimerHeap.DelTimer(headInfo.disableTalkTimer);
            headInfo.disableTalkTimer = 0;
        }

        // The timer id is kept on the slot so RemoveHeadInfo, AddHeadInfo and StopHeadSpeak can
        // cancel it; the callback zeroes it when it fires.
        headInfo.disableTalkTimer = FrameTimerHeap.AddTimer((uint)(staytime * 1000), 0, () =>
        {
            if (headInfo != null)
            {
                headInfo.mSpriteSpeak.enabled = false;
                headInfo.mLableSpeak.enabled = false;
                headInfo.disableTalkTimer = 0;
            }
        });
    }
}
