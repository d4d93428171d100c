/*
 * Shows one cross-server boss entry: SetBossInfo fills it from a server record and spawns its
 * model, and OnClickBg makes it the single selected entry among the hall's crossBoss array.
 * Selection state lives in each entry's isSelect and UIFrame, so clicking one entry clears every
 * entry first.
 */
using UnityEngine;

public class CrossBossCtrl : MonoBehaviour {

    public GameObject thisObj;
    public UILabel BossLevelLab;
    public UILabel BossWordLab;
    public UILabel BossAnswerLab;
    public GuiBagItem ItemAwd;
    public GameObject UIFrame;
    public GuiModelBag modelBag;
    public uint mid;
    public bool isSelect = false;
    public void SetBossInfo(Cross.Variant info)
    { 
        thisObj.SetActive(true);
        BossLevelLab.text = (string)info["lvl"];
        // mid is kept so that OnClickBg can tell the hall which boss's rewards to show.
        mid = (uint)info["mid"];
        BossWordLab.text = SystemManager.database.GetLanguagePark("newpanel", "damageFirst");
        // The answer label holds two lines, the hurt value and then the kill value. A missing key
        // shows "  --" instead, so a record with neither key reads "  --\n  --".
        if (info.ContainsKey("hurt"))
        {
            BossAnswerLab.text = info["hurt"]._str + "\n";
        }
        else
        {
            BossAnswerLab.text = "  --" + "\n";
        }
        if (info.ContainsKey("kill"))
        {
            BossAnswerLab.text += info["kill"]._str;
        }
        else
        {
            BossAnswerLab.text += "  --";
        }

        // Only the first item of the first reward group is shown.
        ItemAwd.SetValue(info["awds"]._arr[0]._arr[0]["tpid"]._int);
        ItemAwd.SetItemNum(info["awds"]._arr[0]._arr[0]["cnt"]._int);

        // An img of 0 spawns no model.
        if (info["img"]._int != 0)
        {
            modelBag.SpawnNuiModel(modelBag.transform, info["img"]._int, 100, 0);
        }

    }

    public void isShowBossModel(bool isShow)
    {
        modelBag.gameObject.SetActive(isShow);
    }

    public void OnClickBg()
    {
        // Clears the selection frame on every entry, this one included, so exactly one frame is
        // lit after the click.
        for (int i = 0; i < GUIManager.crossServiceHall.crossBoss.Length; i++)
        {
            GUIManager.crossServiceHall.crossBoss[i].isSelect = false;
            GUIManager.crossServiceHall.crossBoss[i].UIFrame.gameObject.SetActive(false);
        }
        isSelect = true;
        UIFrame.SetActive(true);
        GUIManager.crossServiceHall.ShowBossAwd(mid);
    }
	
}
