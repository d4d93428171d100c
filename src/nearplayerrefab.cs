/*
 * Fills a nearby-player row from a team_join_reqs record and sends a team invite for that player.
 * SetData stores cid and sets the name, carr text and level, and chooses which of two buttons
 * shows. inviteJoinTeam takes no arguments and uses the stored cid.
 */
using UnityEngine;

public class nearplayerrefab : MonoBehaviour
{
    public UILabel playerName;
    public UILabel playerCarr;
    public UILabel playerLevel;
    public GameObject GreyBtn;
    public GameObject Btn;
    private uint cid;

    public void SetData(team_join_reqs data)
    {
        cid = data.cid;
      
       
        _setplayerName(data.name);
        _setplayerCarr(data.carr);
        _setplayerlevel(data.level);
        _setBtn(data.sameteam);
    }

    void _setplayerName(string txt)
    {
        if (null != playerName)
        {
            playerName.text = txt ;
        }
    }

    /// <summary>
    /// carr values 1 to 4 are looked up in the carr language section as carr_1 through carr_4.
    /// Other values, or an empty lookup result, leave the label's text unchanged.
    /// </summary>
    void _setplayerCarr(uint carr)
    {
        if (null != playerCarr)
        {
            string str = string.Empty;
            if (carr == 1)
            {
                str = SystemManager.database.GetLanguagePark("carr", "carr_1");
            }
            if (carr == 2)
            {
                str = SystemManager.database.GetLanguagePark("carr", "carr_2");
            }
            if (carr == 3)
            {
                str = SystemManager.database.GetLanguagePark("carr", "carr_3");
            }
            if (carr == 4)
            {
                str = SystemManager.database.GetLanguagePark("carr", "carr_4");
            }
            if (!string.IsNullOrEmpty(str))
            {
                playerCarr.text = str;
            }
        }
    }

    void _setplayerlevel(uint lvl)
    {
        if (null != playerLevel)
        {
            playerLevel.text = lvl +"" ;
        }
    }

    /// <summary>
    /// sameteam 1 shows GreyBtn and hides Btn, and 2 does the reverse; other values change neither.
    /// </summary>
    void _setBtn(uint same)
    {
        if (null != GreyBtn && null != Btn)
        {
            if (same == 1)
            {
                Btn.SetActive(false);
                GreyBtn.SetActive(true);
            }
            else if (same == 2)
            {
                Btn.SetActive(true);
                GreyBtn.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Does nothing while cid is 0, and shows no tip before sending.
    /// </summary>
    public void inviteJoinTeam()
    {
        if (cid > 0)
        {
            GameDataManager.teamData.invite_join_team(cid, string.Empty);
            GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
        }
    }
}
