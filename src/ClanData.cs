using NetSocket.Request;

/// <summary>
/// The player's guild as the server sends it.
/// </summary>
public class ClanData
{
    clan_base_info _baseInfo;

    /// <summary>Keeps the base info of the player's own guild.</summary>
    public void OnGetClanInfo(s2c_get_clan_info_res msg)
    {
        if (msg.clanid == PlayerManager.characterInfo._clanid)
        {
            _baseInfo = msg.info;
        }
    }

    public clan_base_info GetClanBaseInfo()
    {
        return _baseInfo;
    }
}
