/*
 * Fills a nearby-team row from a team_info record and sends a join request for that team. SetData
 * keeps tid, ltpid and ldiff for joinTeam and writes the name, leader level and member count to
 * labels.
 */
using UnityEngine;

public class nearteamprefab : MonoBehaviour
{
    public UILabel teamName;
    public UILabel teamCaplevel;
    public UILabel teamNumber;
    private uint Tid;
    private uint ltpid;
    private uint diff;



    public void SetData(team_info data)
    {
        Tid = data.tid;
        ltpid = data.ltpid;
        diff = data.ldiff;
        _setteamName(data.lname);
        _setteamCaplevel(data.llevel);
        _setteamNumber(data.curcnt);
    }

    void _setteamName(string txt)
    {
        if (null != teamName)
        {
            teamName.text = txt;
        }
    }

    void _setteamCaplevel(uint lvl)
    {
        if (null != teamCaplevel)
        {
            teamCaplevel.text = lvl+"";
        }
    }

    /// <summary>
    /// Counts below 5 are wrapped in a colour tag: 3 gives [f90808]3[-]/5, while 5 gives 5[-]/5.
    /// </summary>
    void _setteamNumber(uint count)
    {
        if (null != teamNumber)
        {
            string str = string.Empty;
            if (count < 5)
            {
                str = "[f90808]";
            }
            
            teamNumber.text = str + count + "[-]/5";
        }
    }

    /// <summary>
    /// Passes the stored ltpid as the second argument, where teamItem passes 0.
    /// </summary>
    public void joinTeam()
    {
        GameDataManager.teamData.join_team_req(Tid,  ltpid, 0,diff);
        GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1");
    }
}
