using System;
using UnityEngine;

public enum BagItemType
{
    Generic,
    Equement,
    Skill,
}

/// <summary>The direction in which GuiBagItemTools lays out slots.</summary>
public enum BagItemDiret
{
    horizontal,
    vertical,
}

/// <summary>The side a vertical slot column starts from.</summary>
public enum BagItemStartingPoint
{
    up,
    down,
}

/// <summary>
/// An item slot: the item's icon and its count, with a background, a lock, a quality frame and an
/// up/down arrow. A click calls ActionOnClick with the slot.
/// </summary>
public class GuiBagItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel num;
    public UISprite background;
    public UISprite lockSprite;
    public UISprite upSprite;
    public UISprite uiQual;

    public int tpid;
    public BagItemType type;
    public BagItem bagItem;
    public PositionType posType;
    public Action<GuiBagItem> ActionOnClick;

    /// <summary>Makes the slot an empty one.</summary>
    public void Maincreat()
    {
        tpid = 0;
        bagItem = null;
        SetIcon(string.Empty);
        num.text = string.Empty;
    }

    public void SetIcon(string name)
    {
        icon.spriteName = name;
    }

    /// <summary>Shows the item (or skill) of a type id; the icon is named by the id.</summary>
    public void SetValue(int tpid, BagItemType type = BagItemType.Generic)
    {
        this.tpid = tpid;
        this.type = type;
        SetIcon(tpid.ToString());
    }

    /// <summary>Shows a bag item with its count; null empties the slot.</summary>
    public void SetValue(BagItem item)
    {
        if (item == null)
        {
            Maincreat();
            return;
        }
        bagItem = item;
        UpdateBagItemShow();
    }

    /// <summary>Redraws the slot from its bag item.</summary>
    public void UpdateBagItemShow()
    {
        SetValue((int)bagItem.info.tpid, bagItem is EquipmentItem ? BagItemType.Equement : BagItemType.Generic);
        num.text = bagItem.info.cnt > 1 ? bagItem.info.cnt.ToString() : string.Empty;
    }

    /// <summary>Shows a count; a count at or below hideAt shows nothing.</summary>
    public void SetItemNum(int cnt, int hideAt = int.MinValue)
    {
        num.text = cnt > hideAt ? cnt.ToString() : string.Empty;
    }

    /// <summary>Shows a text (a range such as "1~3") in place of the count.</summary>
    public void ShowSpecialNum(string text)
    {
        num.text = text;
    }

    /// <summary>Shows an award entry: its item (or its kind when it has no tpid) and its count.</summary>
    public void ShowAwdInfo(Cross.Variant award, bool locked)
    {
        if (award.ContainsKey("tpid"))
        {
            SetValue(award["tpid"]._int);
        }
        else
        {
            tpid = 0;
            SetIcon(award["tp"] != null ? award["tp"]._str : string.Empty);
        }
        SetItemNum(award["cnt"] != null ? award["cnt"]._int : 0, 0);
        SetLock(locked);
    }

    public void SetLock(bool locked)
    {
        lockSprite.gameObject.SetActive(locked);
    }

    public void SetUpSpriteName(string name)
    {
        upSprite.spriteName = name;
    }

    public void SetBackground(string spriteName, UIAtlas atlas)
    {
        background.atlas = atlas;
        background.spriteName = spriteName;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    void OnClick()
    {
        if (ActionOnClick != null)
        {
            ActionOnClick(this);
        }
    }
}

/// <summary>
/// Makes item slots from a template slot.
/// </summary>
public class GuiBagItemTools : MonoBehaviour
{
    public static GuiBagItemTools instance;

    public GuiBagItem templateBg;

    void Awake()
    {
        instance = this;
        templateBg.gameObject.SetActive(false);
    }

    /// <summary>Makes count slots under tf, width apart, in a row or in a column going up or down.</summary>
    public GuiBagItem[] CreateGuiBagItems(Transform tf, int column, float width, BagItemDiret dir = BagItemDiret.horizontal, BagItemStartingPoint start = BagItemStartingPoint.up)
    {
        GuiBagItem[] slots = new GuiBagItem[column];
        Vector3 pos = Vector3.zero;
        for (int n = 0; n < column; n++)
        {
            GameObject go = GameObject.Instantiate(templateBg.gameObject);
            go.transform.parent = tf;
            if (dir == BagItemDiret.horizontal)
            {
                pos.x = width * n;
            }
            else
            {
                pos.y = start == BagItemStartingPoint.down ? -width * n : width * n;
            }
            go.transform.localPosition = pos;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            go.transform.GetComponent<GuiBagItem>().Maincreat();
            slots[n] = go.transform.GetComponent<GuiBagItem>();
        }
        return slots;
    }
}

/// <summary>
/// Shows a character's or a monster's model in the interface.
/// </summary>
public class GuiModelBag : MonoBehaviour
{
    GameObject _model;

    /// <summary>Puts the model of an id under parent, replacing the one shown before.</summary>
    public void SpawnNuiModel(Transform parent, int modelId, float scale, float rotation, Action<GameObject> onLoaded = null, float posX = 0f, float posY = 0f, bool keepOld = false, bool hidden = false)
    {
        Spawn(parent, "model_" + modelId, scale, rotation, onLoaded, posX, posY, keepOld, hidden);
    }

    /// <summary>Puts a player's model (class, sex, worn look and weapon) under parent.</summary>
    public void SpawnGuiCharModel(Transform parent, int carr, int sex, int eqpId, int weaponId, float scale, bool isEdu, bool isWeapon, Action<GameObject> onLoaded, float rotation, bool keepOld, bool hidden)
    {
        Spawn(parent, "char_" + carr + "_" + sex, scale, rotation, null, 0f, 0f, keepOld, hidden);
        if (isEdu)
        {
            new GameObject("eqp_" + eqpId).transform.parent = _model.transform;
        }
        if (isWeapon)
        {
            new GameObject("weapon_" + weaponId).transform.parent = _model.transform;
        }
        if (onLoaded != null)
        {
            onLoaded(_model);
        }
    }

    /// <summary>Adds the forge-level aura of a camp to the model shown.</summary>
    public void AddWuxunEffectToModel(int flvl, int camp)
    {
        new GameObject("wuxun_" + flvl + "_" + camp).transform.parent = _model.transform;
    }

    void Spawn(Transform parent, string name, float scale, float rotation, Action<GameObject> onLoaded, float posX, float posY, bool keepOld, bool hidden)
    {
        if (_model != null && !keepOld)
        {
            Destroy(_model);
        }
        // The model's art is a blank placeholder: an object of its name with a renderer.
        _model = new GameObject(name);
        _model.AddComponent<MeshRenderer>();
        _model.transform.parent = parent;
        _model.transform.localPosition = new Vector3(posX, posY, 0f);
        _model.transform.localScale = Vector3.one * scale;
        _model.transform.localEulerAngles = new Vector3(0, rotation, 0);
        _model.SetActive(!hidden);
        if (onLoaded != null)
        {
            onLoaded(_model);
        }
    }
}
