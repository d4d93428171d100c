using Cross;
using NetSocket.Request;

/// <summary>
/// The daily (repeat) missions: their config rows (dalyrep: tp, rmis, dalycnt, awd_exp) joined with the
/// player's state that the mission manager keeps, and the request that accepts one.
/// </summary>
public class RmissionData
{
    /// <summary>The daily mission of a config section as {rmis, misid, dalycnt}; misid is 0 before the server sent it.</summary>
    public Variant getRmisData(Variant section)
    {
        if (section == null)
        {
            return null;
        }
        Variant info = _info(section["rmis"]._uint);
        return APP.createGroup("rmis", section["rmis"]._uint, "misid", info == null ? 0u : info["misid"]._uint, "dalycnt", section["dalycnt"]._int);
    }

    /// <summary>{dalycnt}: how many times a day the daily mission can be done.</summary>
    public Variant GetRmisDesc(int rmis)
    {
        Variant row = _row((uint)rmis);
        return APP.createGroup("dalycnt", row == null ? 0 : row["dalycnt"]._int);
    }

    /// <summary>{awd{qual, id}}: the reward rolled for the daily mission misid, or null when none was rolled.</summary>
    public Variant GetAppawdRmis(int misid)
    {
        MissionManager mission = PlayerManager.Instance.mission;
        foreach (Variant info in new[] { mission._playerRmisInfo, mission._playerRjRmisInfo })
        {
            if (info != null && info["misid"]._int == misid && info["appgoal"]["qual"] != null)
            {
                return APP.createGroup("awd", APP.createGroup("qual", info["appgoal"]["qual"]._int, "id", info["appgoal"]["id"]._int));
            }
        }
        return null;
    }

    /// <summary>The reward bonus in percent of the daily mission rmis.</summary>
    public int GetRmisAppwdExp(int rmis, uint mid)
    {
        Variant row = _row((uint)rmis);
        return row == null ? 0 : row["awd_exp"]._int;
    }

    public void AcceptRmis(uint rmis)
    {
        c2s_accept_rmis req = new c2s_accept_rmis();
        req.rmis = rmis;
        NetworkManager.ClientHandle.Send(req);
    }

    static Variant _row(uint rmis)
    {
        for (int tp = 1; tp <= 2; tp++)
        {
            Variant row = LoadConfigManager.clientGeneralConfig.GetDalyrepTypeRmis(tp);
            if (row != null && row["rmis"]._uint == rmis)
            {
                return row;
            }
        }
        return null;
    }

    static Variant _info(uint rmis)
    {
        MissionManager mission = PlayerManager.Instance.mission;
        if (mission._playerRmisInfo != null && mission._playerRmisInfo["rmis"]._uint == rmis)
        {
            return mission._playerRmisInfo;
        }
        if (mission._playerRjRmisInfo != null && mission._playerRjRmisInfo["rmis"]._uint == rmis)
        {
            return mission._playerRjRmisInfo;
        }
        return null;
    }
}

namespace NetSocket.Request
{
    public class c2s_accept_rmis : Iclient_requst
    {
        public uint rmis;
    }
}
