using System;
using System.Collections.Generic;
using System.Linq;
using NetSocket.Request;
using UnityEngine;

/// <summary>
/// A panel with tabs; opening it on an index turns that tab on and the others off.
/// </summary>
public class TabPad : PadBase
{
    public UIToggle[] tabs;

    public override void ShowPad(bool isShow, int index)
    {
        SelectTab(index);
        ShowPad(isShow);
    }

    protected void SelectTab(int index)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].value = i == index;
        }
    }
}

/// <summary>
/// A panel with a grid of bag slots that follows the bag's items.
/// </summary>
public class BagSlotsPad : TabPad
{
    public GuiBagItem[] bagItems;

    protected GuiBagItem Slot(uint id)
    {
        return Array.Find(bagItems, s => s.bagItem != null && s.bagItem.info.id == id);
    }

    public virtual void AddBagItemForBagItemPack(BagItem item)
    {
        GuiBagItem slot = Slot(item.info.id) ?? Array.Find(bagItems, s => s.bagItem == null);
        if (slot != null)
        {
            slot.SetValue(item);
            slot.ActionOnClick = ClickSlot;
        }
    }

    /// <summary>Redraws the slot of an item, or empties it when the item has left the bag.</summary>
    public void UpdateBagItems(uint id, bool forged = false)
    {
        GuiBagItem slot = Slot(id);
        if (slot != null)
        {
            BagItem item;
            slot.SetValue(PlayerManager.bagPacks.BagItemPackIndexs.TryGetValue(id, out item) ? item : null);
        }
    }

    public void RemoveBagItem(uint id)
    {
        GuiBagItem slot = Slot(id);
        if (slot != null)
        {
            slot.SetValue(null);
        }
    }

    protected void ClickSlot(GuiBagItem gbi)
    {
        if (gbi.bagItem != null)
        {
            OnClickItem(gbi);
        }
    }

    protected virtual void OnClickItem(GuiBagItem gbi)
    {
        UIToolTipManager.Instance.ShowPad(true, gbi.bagItem);
    }
}

/// <summary>
/// The bag: the items in the server's order, the open slots, the worn equipment and the better-item arrows.
/// </summary>
public class BagPanel : BagSlotsPad
{
    public GuiBagItem[] equipItems;
    public UILabel capCount;
    public GameObject transShow;

    List<uint> _order = new List<uint>();

    public override void ShowPad(bool isShow)
    {
        base.ShowPad(isShow);
        if (isShow)
        {
            SetBagItems();
            _setEquipments();
        }
    }

    /// <summary>A new item in the bag is scored like the others.</summary>
    public override void AddBagItemForBagItemPack(BagItem item)
    {
        base.AddBagItemForBagItemPack(item);
        CheckBagItemScore();
    }

    public void RefreshCapCount()
    {
        capCount.text = PlayerManager.bagPacks.BagItemPackIndexs.Count + "/" + PlayerManager.bagPacks.bagOpenCount;
    }

    /// <summary>Fills the slots from the bag, the ids of the last arrangement first; slots past the open count are locked.</summary>
    public void SetBagItems()
    {
        List<BagItem> items = PlayerManager.bagPacks.BagItemPackIndexs.Values
            .OrderBy(i => _order.Contains(i.info.id) ? _order.IndexOf(i.info.id) : int.MaxValue).ToList();
        for (int i = 0; i < bagItems.Length; i++)
        {
            bagItems[i].SetValue(i < items.Count ? items[i] : null);
            bagItems[i].SetLock(i >= PlayerManager.bagPacks.bagOpenCount);
            bagItems[i].ActionOnClick = ClickSlot;
        }
        CheckBagItemScore();
    }

    /// <summary>The server's new order of the bag.</summary>
    public void ArrangeBagItems(List<uint> pkgitmidx)
    {
        _order = pkgitmidx;
        SetBagItems();
    }

    /// <summary>Arrows on wearable items: up when better than what is worn, down when worse.</summary>
    public void CheckBagItemScore()
    {
        foreach (GuiBagItem slot in bagItems)
        {
            BagItem item = slot.bagItem;
            int better = item != null && item.baseItemTemp != null && item.baseItemTemp["tp"]._int == 3
                ? PlayerManager.bagPacks.is_better_equip_BagPad(item.info, PlayerManager.characterInfo, item.baseItemTemp["conf"]) : 0;
            slot.SetUpSpriteName(better == 1 ? "向上箭头" : "向下箭头");
            slot.upSprite.gameObject.SetActive(better != 0);
        }
    }

    /// <summary>An item taken off goes back into the bag.</summary>
    public void AddBagItemForEquipmentPack(uint id)
    {
        EquipmentItem item = PlayerManager.bagPacks.EquipmentPackIndexs[id];
        item.posType = PositionType.Bag;
        PlayerManager.bagPacks.BagItemPackIndexs[id] = item;
        AddBagItemForBagItemPack(item);
    }

    public void RemoveEquipments(uint id)
    {
        PlayerManager.bagPacks.EquipmentPackIndexs.Remove(id);
        _setEquipments();
    }

    /// <summary>A bag item put on is worn.</summary>
    public void UpdateEquipments(uint id)
    {
        EquipmentItem item = (EquipmentItem)PlayerManager.bagPacks.BagItemPackIndexs[id];
        item.posType = PositionType.Body;
        PlayerManager.bagPacks.EquipmentPackIndexs[id] = item;
        _setEquipments();
    }

    public void SetTransShow()
    {
        transShow.SetActive(true);
    }

    void _setEquipments()
    {
        List<EquipmentItem> worn = PlayerManager.bagPacks.EquipmentPackIndexs.Values.ToList();
        for (int i = 0; i < equipItems.Length; i++)
        {
            equipItems[i].SetValue(i < worn.Count ? worn[i] : null);
        }
        PlayerManager.characterInfo.UpdateEqp();
        CheckBagItemScore();
    }
}

/// <summary>
/// The forge: the bag's items, the equipment being forged with its level, the transfer pair and the soul material.
/// </summary>
public class ForgePanel : BagSlotsPad
{
    public GameObject PanelEquipmentAttSoul;
    public GuiBagItem curEquip;
    public UILabel curLevel;
    public GuiBagItem[] transEquips;
    public UILabel[] transLevels;
    public GuiBagItem soulMaterial;

    public void UpdateAttSoulMaterial(uint id)
    {
        if (soulMaterial.bagItem != null && soulMaterial.bagItem.info.id == id)
        {
            soulMaterial.SetItemNum(PlayerManager.bagPacks.GetItemCount((int)soulMaterial.bagItem.info.tpid));
        }
    }

    /// <summary>The forged item's new level, read from the bag ("bag") or the worn equipment ("eqp").</summary>
    public void UpdateEquipItemLevel(uint id, string where)
    {
        _showLevel(curEquip, curLevel, id, where);
    }

    public void UpdateTransEquipItemLevel(uint id, string where)
    {
        for (int i = 0; i < 2; i++)
        {
            _showLevel(transEquips[i], transLevels[i], id, where);
        }
    }

    public void WhenEquipAttachedChange(uint id)
    {
        _refreshCur(id);
    }

    public void WhenEquipStoneChange(uint id)
    {
        _refreshCur(id);
    }

    public void WhenSoluLevelChange(uint id, bool worn)
    {
        _showLevel(curEquip, curLevel, id, worn ? "eqp" : "bag");
    }

    public void WhenPetChange(uint id)
    {
        _refreshCur(id);
    }

    protected override void OnClickItem(GuiBagItem gbi)
    {
        curEquip.SetValue(gbi.bagItem);
        curLevel.text = "+" + gbi.bagItem.info.flvl;
    }

    void _refreshCur(uint id)
    {
        if (curEquip.bagItem != null && curEquip.bagItem.info.id == id)
        {
            curEquip.UpdateBagItemShow();
            curLevel.text = "+" + curEquip.bagItem.info.flvl;
        }
    }

    void _showLevel(GuiBagItem slot, UILabel level, uint id, string where)
    {
        if (slot.bagItem == null || slot.bagItem.info.id != id)
        {
            return;
        }
        BagItem item = where == "eqp" ? PlayerManager.bagPacks.EquipmentPackIndexs[id] : PlayerManager.bagPacks.BagItemPackIndexs[id];
        slot.SetValue(item);
        level.text = "+" + item.info.flvl;
    }
}

/// <summary>
/// The compose panel: the materials of the shown recipe with their counts, and a sign while a material is held.
/// </summary>
public class ComposePanel : PadBase
{
    public GuiBagItem[] materials;
    public GameObject redPoint;

    readonly HashSet<uint> _heldParts = new HashSet<uint>();

    /// <summary>Notes whether the player holds the part.</summary>
    public void InitPartSign(uint tpid)
    {
        if (PlayerManager.bagPacks.GetItemCount((int)tpid) > 0)
        {
            _heldParts.Add(tpid);
        }
        else
        {
            _heldParts.Remove(tpid);
        }
    }

    public void UpdatePanelSign()
    {
        redPoint.SetActive(materials.Any(m => m.tpid != 0 && _heldParts.Contains((uint)m.tpid)));
    }

    public void UpdatePanelShow()
    {
        foreach (GuiBagItem m in materials.Where(m => m.tpid != 0))
        {
            m.SetItemNum(PlayerManager.bagPacks.GetItemCount(m.tpid));
        }
    }

    public override bool CheckRedPoint()
    {
        return redPoint.activeSelf;
    }

    public void CompSuccess()
    {
        GUIManager.effectManager.ShowEffect("合成成功", true);
        UpdatePanelShow();
    }

    public void CompFail()
    {
        GUIManager.effectManager.ShowEffect("合成失败", false);
    }
}

/// <summary>
/// The cloak conversion: the cloaks' counts and the exchange that retries until a conversion succeeds.
/// </summary>
public class CloakConvertPanel : PadBase
{
    public CloakExchangePanel exchangePanel;
    public GuiBagItem[] cloaks;

    public void RefreshPanel()
    {
        foreach (GuiBagItem c in cloaks.Where(c => c.tpid != 0))
        {
            c.SetItemNum(PlayerManager.bagPacks.GetItemCount(c.tpid));
        }
    }
}

/// <summary>
/// Converts with the current recipe, up to the number of tries given; closing stops the tries.
/// </summary>
public class CloakExchangePanel : MonoBehaviour
{
    public UILabel tryCount;
    public GameObject convertBtn;

    int _left;

    void Awake()
    {
        UIEventListener.Get(convertBtn).onClick = go =>
        {
            _left = int.Parse(tryCount.text);
            SendMSG();
        };
    }

    public void Close()
    {
        _left = 0;
        gameObject.SetActive(false);
    }

    /// <summary>Sends the next conversion while tries are left.</summary>
    public void SendMSG()
    {
        if (_left > 0)
        {
            _left--;
            c2s_itm_merge req = new c2s_itm_merge();
            req.id = PlayerManager.bagPacks.cur_recipe;
            NetworkManager.ClientHandle.Send(req);
        }
    }
}

/// <summary>
/// The result effects of forging, inlaying and composing: the named effect shows for two seconds.
/// </summary>
public class EffectManager : MonoBehaviour
{
    public UILabel effectName;
    public GameObject successEffect;
    public GameObject failEffect;
    public GameObject bigEffect;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void ShowEffect(string name, bool success, bool big = false)
    {
        effectName.text = name;
        successEffect.SetActive(success);
        failEffect.SetActive(!success);
        bigEffect.SetActive(big);
        gameObject.SetActive(true);
        CancelInvoke("_hide");
        Invoke("_hide", 2f);
    }

    void _hide()
    {
        gameObject.SetActive(false);
    }
}

namespace NetSocket.Request
{
    /// <summary>Composes with a recipe.</summary>
    public class c2s_itm_merge : Iclient_requst
    {
        public int id;
    }
}
