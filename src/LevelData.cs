using Cross;
using NetSocket.Request;

/// <summary>
/// Dungeons and arenas: the requests that enter them.
/// </summary>
public class LevelData
{
    /// <summary>Checks in to (or, with false, out of) the arena's matching.</summary>
    public void check_in_arena(uint arenaid, bool check_in, bool cross)
    {
        c2s_check_in_arena req = new c2s_check_in_arena();
        req.arenaid = arenaid;
        req.check_in = check_in;
        req.cross = cross;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Enters the arena level that matching found: para holds arenaid and llid.</summary>
    public void EnterArenaLvl(Variant para)
    {
        c2s_enter_arena_lvl req = new c2s_enter_arena_lvl();
        req.arenaid = para["arenaid"]._uint;
        req.llid = para["llid"]._uint;
        NetworkManager.ClientHandle.Send(req);
    }
}
