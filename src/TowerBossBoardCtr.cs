/*
 * Holds the reward displays on the tower boss board: boss drops, last-hit rewards and per-rank
 * reward groups. Each Init method walks a fixed array of slots, fills the slots for which the data
 * has entries and hides the rest.
 */
using UnityEngine;

/// <summary>
/// Groups one rank row's root object, title and item slots so that they can be assigned together in
/// the inspector.
/// </summary>
[System.Serializable]
public class awdItemData
{
    public GameObject obj;
    public UILabel title;
    public GuiBagItem[] items;
}

public class BossAwdCtr : MonoBehaviour
{
    public GuiBagItem[] BossDrop;
    public GuiBagItem[] LastHitAwd;
    public awdItemData[] rankItems;
    public void InitBossDrop(Cross.Variant data)
    {
        for (int i = 0; i < BossDrop.Length; i++)
        {
            // Extra slots are hidden and data entries beyond the slot count are ignored. For
            // example, 5 slots with 3 entries shows 3 items and hides 2.
            if (i < data.Length)
            {
                BossDrop[i].gameObject.SetActive(true);
                BossDrop[i].SetValue(data._arr[i]["tpid"]._int);
                BossDrop[i].SetItemNum(data._arr[i]["cnt"]._int);
            }
            else
            {
                BossDrop[i].gameObject.SetActive(false);
            }
        }
    }
    public void InitLastHit(Cross.Variant data)
    {
        for (int i = 0; i < LastHitAwd.Length; i++)
        {
            if (i < data.Length)
            {
                LastHitAwd[i].gameObject.SetActive(true);
                // Last-hit slots show only the item type, with no count.
                LastHitAwd[i].SetValue(data._arr[i]["tpid"]._int);
            }
            else
            {
                LastHitAwd[i].gameObject.SetActive(false);
            }
        }
    }
    public void InitRankItems(Cross.Variant awditems)
    {
        // Null data leaves every rank row as it was.
        if (awditems != null)
        {
            for (int i = 0; i < rankItems.Length; i++)
            {
                if (i < awditems.Length)
                {
                    rankItems[i].obj.SetActive(true);
                    // The localized ranklab format receives the minimum and maximum rank of the
                    // row.
                    rankItems[i].title.text = string.Format(SystemManager.database.GetLanguagePark("newpanel", "ranklab"), awditems._arr[i]["minidx"]._str, awditems._arr[i]["maxidx"]._str);
                    int awdCount = awditems._arr[i]["awd"].Length;
                    // Each row's item slots are filled the same way from that rank's awd list.
                    for (int j = 0; j < rankItems[i].items.Length; j++)
                    {
                        if (j < awdCount)
                        {
                            rankItems[i].items[j].SetActive(true);
                            rankItems[i].items[j].SetValue(awditems._arr[i]["awd"]._arr[j]["tpid"]._int);
                            rankItems[i].items[j].SetItemNum(awditems._arr[i]["awd"]._arr[j]["cnt"]._int);
                        }
                        else
                        {
                            rankItems[i].items[j].SetActive(false);
                        }
                    }
                    
                }
                else
                {
                    rankItems[i].obj.SetActive(false);
                }
            }
        }
    }

}
