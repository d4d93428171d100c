/*
 * Runs the matchmaking panel for the cross-server arena, in two phases driven by Update. ShowMatch
 * starts the searching phase, in which an elapsed-time clock ticks once a second and the search is
 * cancelled after 300 ticks. setEnemyInfo ends the search and starts a countdown from 10, after
 * which CloseMatchAndCrossHall enters the arena level using the llid the server sent. CancelMatch
 * and OnDisable both hand control back to the cross-service hall, and they share its _metchState
 * and _curArenaConf.
 */
using UnityEngine;
using NetSocket.Request;

public class MatchScriptCtrl : MonoBehaviour {

    public UISprite TitleSprite;
    public UILabel TimeLab;
    public UILabel Tips;
    public GameObject SelfInfo;
    public UILabel SelfInfoLab;
    public UISprite SelfLvl;
    public UILabel SelfScoreLab;
    public UISprite[] SelfWinTimes;
    public GameObject OtherInfo;
    public UILabel OtherInfoLab;
    public UISprite OtherLvl;
    public UILabel OtherScoreLab;
    public UISprite[] OtherWinTimes;

    public UIButton CancelBtn;
    public GameObject MatchEffect;
    /// <summary>
    /// CountTime marks when the match was found. CurrentTime marks the last one-second tick and
    /// serves both phases.
    /// </summary>
    float CountTime;
    /// <summary>
    /// Countdown value shown after a match. It is reset to 10 in setEnemyInfo.
    /// </summary>
    int WaitTime = 10;
    float CurrentTime;
    bool isMatching;
    /// <summary>
    /// Seconds spent searching, shown as h:m:s.
    /// </summary>
    int waitMatchTime = 0;

    bool isSucc = false;
    /// <summary>
    /// Level instance id from the match response, passed on when entering the arena.
    /// </summary>
    int llid = 0;
	public void ShowMatch () {
        this.gameObject.SetActive(true);
        // The hall's main content stays hidden while this panel is up. OnDisable shows it again.
        GUIManager.crossServiceHall.Parent.SetActive(false);
        GUIManager.Instance.titleShow.ShowTitle(false);
        OtherInfo.SetActive(false);
        MatchEffect.SetActive(true);
        SetTitleValue(SystemManager.database.GetLanguagePark("newpanel", "findGame"));
        isSucc = false;
        isMatching = true;
        CurrentTime = Time.time;
        waitMatchTime = 0;
        // The cancel button is re-enabled because a found match disables it.
        CancelBtn.isEnabled = true;
	}

    public void SetSelfInfo(Cross.Variant info)
    {
        string infoText = (string)info["name"] + "\n\n";
        infoText += (string)info["plycnt"] + "\n";
        infoText += (string)info["winrate"];
        SelfInfoLab.text = infoText;
        SelfLvl.spriteName = info["dw"]._str;
        SelfScoreLab.text = info["pt"]._str;
        string winStreak = info["cwin"]._str;
        // Two digit sprites show the win streak. Every sprite is first reset to "0".
        for (int i = 0; i < SelfWinTimes.Length; i++)
        {
            SelfWinTimes[i].spriteName = "0";
        }
        // Streaks of three or more digits are capped at "99". For example, "123" shows 9 and 9,
        // "37" shows 3 and 7, and "5" shows a faint 0 followed by 5.
        if (winStreak.Length > 2)
        {
            SelfWinTimes[0].alpha = 1;
            SelfWinTimes[0].spriteName = "9";
            SelfWinTimes[1].spriteName = "9";
        }
        else if (winStreak.Length == 2)
        {
            SelfWinTimes[0].alpha = 1;
            SelfWinTimes[0].spriteName = winStreak[0].ToString();
            SelfWinTimes[1].spriteName = winStreak[1].ToString();
        }
        else
        {
            SelfWinTimes[0].spriteName = "0"; 
            SelfWinTimes[0].alpha = 0.01f;
            SelfWinTimes[1].spriteName = winStreak[0].ToString();
        }
    }

    public void setEnemyInfo(s2c_check_in_lvl_res data)
    {
        llid= data.llid;
        m_ply otherData = data.m_ply;
        // Stops the search clock. Update then runs only the countdown branch.
        isMatching = false;
        SetTitleValue(SystemManager.database.GetLanguagePark("newpanel", "matchOK"));
        CancelBtn.isEnabled = false;
        isSucc = true;
        WaitTime = 10;
        TimeLab.text = WaitTime.ToString();
        CountTime = Time.time;
        CurrentTime = Time.time;
        OtherInfo.SetActive(true);
        MatchEffect.SetActive(false);
        string infoText = otherData.name + "\n\n";
        infoText += otherData.fcnt + "\n";
        // A player with no fights shows "0%", which avoids a division by zero. Otherwise, for
        // example, 3 wins in 8 fights gives 37.5%.
        if (otherData.fcnt == 0)
        {
            infoText += "0%";
        }
        else
        {
            infoText += (100f*otherData.win/otherData.fcnt).ToString("f1") + "%";
        }
        OtherInfoLab.text = infoText;
        // The opponent's rank sprite is looked up from their points through the cross-war
        // achievement config.
        OtherLvl.spriteName = (string)LoadConfigManager.clientGeneralConfig.GetCrossWarAchieve(otherData.pt)["lvl"];
        OtherScoreLab.text = otherData.pt.ToString();

        string winStreak = otherData.cwin.ToString();
        for (int i = 0; i < OtherWinTimes.Length; i++)
        {
            OtherWinTimes[i].spriteName = "0";
        }
        if (winStreak.Length > 2)
        {
            OtherWinTimes[0].alpha = 1;
            OtherWinTimes[0].spriteName = "9";
            OtherWinTimes[1].spriteName = "9";
        }
        else if (winStreak.Length == 2)
        {
            OtherWinTimes[0].alpha = 1;
            OtherWinTimes[0].spriteName = winStreak[0].ToString();
            OtherWinTimes[1].spriteName = winStreak[1].ToString();
        }
        else
        {
            OtherWinTimes[0].spriteName = "0"; 
            OtherWinTimes[0].alpha = 0.01f;
            OtherWinTimes[1].spriteName = winStreak[0].ToString();
        }
    }

    void SetTitleValue(string name)
    {
        // The localized string is used as a sprite name. The sprite is resized to its native size,
        // and the timer label is cleared.
        TitleSprite.spriteName = name;
        TitleSprite.MakePixelPerfect();
        TimeLab.text = string.Empty;
    }

    void Update()
    {
        if (isMatching)
        {
            // Post-increment shows 0 on the first tick. The tick that shows 299 leaves the counter
            // at 300, so the search is cancelled after about 300 seconds.
            if ((Time.time - CurrentTime) >= 1f)
            {
                CurrentTime = Time.time;
                TimeLab.text = TimerManager.get_time_hms((uint)waitMatchTime++, true);
                if (waitMatchTime >= 300)
                {
                    CancelMatch();
                }
            }
        }
        if(isSucc)
        {
            // Countdown starts at "10" and drops by one each second. At 9.5 seconds, before "0"
            // can be shown, the panel closes and enters the arena. isSucc is cleared first so that
            // this happens only once.
            if ((Time.time - CountTime) >= 9.5f)
            {
                isSucc = false;
                CloseMatchAndCrossHall();
            }
            else if ((Time.time - CurrentTime) >= 1f)
            {
                CurrentTime = Time.time;
                TimeLab.text = (--WaitTime).ToString();
            }
        }
    }

    /// <summary>
    /// Runs whenever the panel is deactivated, including from CancelMatch and
    /// CloseMatchAndCrossHall, so the hall content is always restored.
    /// </summary>
    void OnDisable()
    {
        isMatching = false;
        GUIManager.crossServiceHall.Parent.SetActive(true);
    }

    void CloseMatchAndCrossHall()
    {
        // Deactivating first fires OnDisable, which re-shows the hall's Parent before the hall
        // itself is closed.
        this.gameObject.SetActive(false);
        GUIManager.Instance.titleShow.ShowTitle(true);
        GUIManager.crossServiceHall.Close();
        // 进入副本
        Cross.Variant para = APP.createGroup("arenaid", GUIManager.crossServiceHall._curArenaConf["id"]._uint, "llid",llid);
        GameDataManager.levelData.EnterArenaLvl(para);
    }
    public void CancelMatch()
    {
        isMatching = false;
        this.gameObject.SetActive(false);
        GUIManager.Instance.titleShow.ShowTitle(true);
        // A check-out request is sent only while the hall state is 0 and an arena config exists.
        // The state is set to -1 first, so a repeated call does not send again while it stays -1.
        if (GUIManager.crossServiceHall._metchState == 0 && GUIManager.crossServiceHall._curArenaConf != null)
        {
            GUIManager.crossServiceHall._metchState = -1;
            GameDataManager.levelData.check_in_arena(GUIManager.crossServiceHall._curArenaConf["id"]._uint, false, true);
        }
    }
}
