/*
 * Fills one sweep row from a chapter record and sends the sweep request when its button is
 * clicked. SetData picks the reward item by the player's sex, loads the chapter picture and sets
 * the description and button. A current-chapter record overrides the passed or not-passed text.
 * The chapter number is stored in cha so that sweep can send it to the copy map.
 */
using UnityEngine;

public class SweepPrefab : MonoBehaviour {
    public TextureManager DayIndex;
    public UILabel desc;
    public GameObject sweepBtn;
    public GuiBagItem guibagitem;
    /// <summary>
    /// Chapter number from the last SetData call, used by sweep.
    /// </summary>
    int cha = 0;
    public void SetData(Cross.Variant data)
    {
        if(guibagitem != null)
        {
            // The reward id depends on the player's sex: 0 reads awdID_b and any other value reads
            // awdID_g.
            _setbagitem(PlayerManager.characterInfo.sex, data);
        } 
        _setDayIndex(data["cahpter"]._int32);
        cha = data["cahpter"]._int32;
        // An unpassed chapter shows the passP text with no button. A passed chapter shows how far
        // it can be swept, up to maxfloor.
        if (data["pass"]._bool == false)
        {
            _setdesc(SystemManager.database.GetLanguagePark("multiLvlInfo", "passP"));
            sweepBtn.gameObject.SetActive(false);           
        }
        else
        {
            string str = SystemManager.database.GetLanguagePark("multiLvlInfo", "canSweep");
            str = DebugTrace.Printf(str, new string[] { data["maxfloor"]._str });

            _setdesc(str);
            sweepBtn.gameObject.SetActive(true);
        }
        // For the current chapter, the sweepable floor is floor minus 1, which replaces the text
        // above. For example, floor 4 shows 3, and floor 1 gives 0 and hides the button.
        if (data["cur"]._bool == true)
        {
            string str = SystemManager.database.GetLanguagePark("multiLvlInfo", "canSweep");
            str = DebugTrace.Printf(str, new string[] { (data["floor"]._int32 - 1).ToString() });

            _setdesc(str);
            sweepBtn.gameObject.SetActive(true);
            if ((data["floor"]._int32 - 1) == 0)
            {
                sweepBtn.gameObject.SetActive(false);               
            }
        }
    }

    void _setbagitem(uint sex, Cross.Variant _data)
    {
        if (sex == 0)
        {
            guibagitem.SetValue(_data["awdID_b"]._int32);           
        }
        else
        {
            guibagitem.SetValue(_data["awdID_g"]._int32);
        }
    }
    void _setDayIndex(int chapter)
    {
        if(DayIndex != null)
        {
            // The texture name comes from NineContent.ChapterTextureName for the chapter number.
            DayIndex.LoadTextureNow(NineContent.ChapterTextureName(chapter));
        }
    }

    void _setdesc(string str)
    {
        if(desc != null)
        {
            desc.text = str;
        }
    }

    public void sweep()
    {
        // Requests the sweep for the stored chapter, then hides the chapter model while the result
        // is shown. SweepPanel.Close shows the model again.
        GUIManager.pad_CopyMap.buycntAndSweep(cha);  
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
        if(GUIManager.pad_CopyMap._NineContent.gameObject.activeSelf)
        {
          GUIManager.pad_CopyMap._NineContent.ModelTrans.gameObject.SetActive(false);
        }
        
    }
}
