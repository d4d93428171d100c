/// <summary>
/// The player: the character's own data.
/// </summary>
public class PlayerManager
{
    public static RoleInfo characterInfo;
}

/// <summary>
/// The player character's values as the server sends them.
/// </summary>
public class RoleInfo
{
    /// <summary>The guild id; 0xffffffff when the player has no guild.</summary>
    public uint _clanid = 0xffffffff;
    public uint level;
    /// <summary>The transfer (career) level.</summary>
    public int carrlvl;
}
