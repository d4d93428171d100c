namespace NetSocket.Request
{
    public class s2c_get_clan_info_res
    {
        public uint clanid;
        public clan_base_info info;
    }
}

/// <summary>A guild's base info.</summary>
public class clan_base_info
{
    public uint lvl;
    public string clname;
    public string name;
    public string board;
    public uint direct_join;
    /// <summary>The most members the guild can hold.</summary>
    public uint max_mbr;
}
