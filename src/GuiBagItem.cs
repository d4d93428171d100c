using UnityEngine;

public enum BagItemType
{
    Generic,
    Equement,
    Skill,
}

/// <summary>
/// An item slot: the item's icon and its count.
/// </summary>
public class GuiBagItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel num;

    public int tpid;
    public BagItemType type;

    /// <summary>Makes the slot an empty one.</summary>
    public void Maincreat()
    {
        tpid = 0;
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

    public void SetItemNum(int cnt)
    {
        num.text = cnt.ToString();
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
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

    /// <summary>Makes column slots under tf, width apart.</summary>
    public GuiBagItem[] CreateGuiBagItems(Transform tf, int column, float width)
    {
        GuiBagItem[] ret = new GuiBagItem[column];
        Vector3 pos = Vector3.zero;
        for (int n = 0; n < column; n++)
        {
            GameObject go = GameObject.Instantiate(templateBg.gameObject) as GameObject;
            go.transform.parent = tf;
            pos.x = width * n;
            go.transform.localPosition = pos;
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            go.transform.GetComponent<GuiBagItem>().Maincreat();
            ret[n] = go.transform.GetComponent<GuiBagItem>();
        }
        return ret;
    }
}

/// <summary>
/// Shows a character's model in the interface.
/// </summary>
public class GuiModelBag : MonoBehaviour
{
    GameObject _model;

    /// <summary>Puts the model of an id under parent, replacing the one shown before.</summary>
    public void SpawnNuiModel(Transform parent, int modelId, int scale, int rotation)
    {
        if (_model != null)
        {
            Destroy(_model);
        }
        _model = new GameObject("model_" + modelId);
        _model.transform.parent = parent;
        _model.transform.localScale = Vector3.one * scale;
        _model.transform.localEulerAngles = new Vector3(0, rotation, 0);
    }
}
