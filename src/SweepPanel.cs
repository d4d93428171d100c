/*
 * Lists the sweep rows of the nine-chapter copy map: one SweepPrefab per data record, shown in a
 * grid inside a scroll view. Rows are built once on the first SetData call and refilled on later
 * calls. Close hides the panel through the copy map and re-shows the chapter model when the nine
 * content is visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class SweepPanel : MonoBehaviour
{ 
    public UILabel Freecnt;
    public UILabel BuyCnd;
    public Transform ChilidList;
    public GameObject sweepChild;
    private bool _firstopen = true;
    List<SweepPrefab> Sweeps = new List<SweepPrefab>();
    public void SetData(List<Cross.Variant> data)
    {
        // Rows are instantiated only on the first call, using that call's count. Later calls reuse
        // them, so data must not have more entries than the first call had.
        if(_firstopen)
        {
            Sweeps = CreatPrefab(data.Count);
            _firstopen = false;
        }
        for (int i = 0; i < data.Count; i++)
        {
            Sweeps[i].SetData(data[i]);
        }
    }

    List<SweepPrefab> CreatPrefab(int number)
    {
        List<SweepPrefab> result = new List<SweepPrefab>();
        
        for (int i = 0; i < number; i++)
        {
            GameObject row = Instantiate(sweepChild);
            // Each row is parented under the grid and has its local scale and position reset, so
            // the grid positions it.
            row.transform.parent = ChilidList;
            row.transform.localScale = Vector3.one;
            row.transform.localPosition = Vector3.zero;
            // The first child is shown on even rows only: rows 0, 2 and 4 show it, while rows 1
            // and 3 hide it.
            if (i%2  == 0)
            {
                row.transform.GetChild(0).GetComponent<UISprite>().gameObject.SetActive(true);
            }
            else
            {
                row.transform.GetChild(0).GetComponent<UISprite>().gameObject.SetActive(false);
            }
            
            SweepPrefab sweep = row.GetComponent<SweepPrefab>();
            result.Add(sweep);
        }

        // Turns the grid on so that it lays out the new rows. The drag amount then moves the
        // scroll view to its (1, 1) end.
        ChilidList.GetComponent<UIGrid>().enabled = true;
        ChilidList.GetComponent<UIScrollView>().SetDragAmount(1, 1, false);
        return result;
    }

    public void SetUIinfo(int cnt, int buycnt)
    {
        string freeFormat = SystemManager.database.GetLanguagePark("multiLvlInfo", "freecnt");
        string buyFormat = SystemManager.database.GetLanguagePark("multiLvlInfo", "canbuycnt");
        // Each localized format takes one argument, which is the free count or the buyable count.
        Freecnt.text = DebugTrace.Printf(freeFormat, new string[] { cnt.ToString() });
        BuyCnd.text = DebugTrace.Printf(buyFormat, new string[] { buycnt.ToString() });
    }

    public void Close()
    {
        GUIManager.pad_CopyMap.nineSweepPanel.gameObject.SetActive(false);
        // The chapter model is shown again only when the nine content is active and the copy map's
        // flag is set. This undoes the hiding done in SweepPrefab.sweep.
        if (GUIManager.pad_CopyMap._NineContent.gameObject.activeSelf && GUIManager.pad_CopyMap.flag)
        {
            GUIManager.pad_CopyMap._NineContent.ModelTrans.gameObject.SetActive(true);
        }
        
    }
}
