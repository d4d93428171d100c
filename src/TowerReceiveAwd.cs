/*
 * Shows up to three tower sweep reward items with a description. Close claims the sweep reward
 * through the copy map unless Setdesc turned that off.
 */
using UnityEngine;

public class TowerReceiveAwd : MonoBehaviour {

    public Transform ItemList;
    public UILabel Desc;
    GuiBagItem[] bagitems;
    bool isNeedSend;
	public void Awake () {
        // Exactly three slots are created, so SetItem expects no more than three items.
        bagitems = GuiBagItemTools.instance.CreateGuiBagItems(ItemList, 3, 85);
	}

    public void SetItem(System.Collections.Generic.List<msg_itm> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            bagitems[i].SetValue((int)items[i].id);
            bagitems[i].SetItemNum((int)items[i].cnt);
        }
    }

    public void Setdesc(string txt,bool Send = true)
    {
        // Decides whether Close sends the claim. It defaults to true when only the text is passed.
        isNeedSend = Send;
        if (Desc != null)
        {
            Desc.text = txt;
        }
    }
    public void Close()
    {
        if (isNeedSend)
        {
            GUIManager.pad_CopyMap.getTowerSweepAwd();
        }

        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
        this.gameObject.SetActive(false);
    }
}
