namespace NetSocket.Request
{
    /// <summary>The player's own values, sent whole at login and when they change together (a level-up).</summary>
    public class s2c_self_info
    {
        public uint level;
        public uint camp;
        public uint sex;
        public int carr;
        public int carrlvl;
        public int hp;
        public int max_hp;
        public int mp;
        public int max_mp;
        public int shield;
        public int max_shield;
        public int agry;
        public int combpt;
        public uint exp;
        public uint max_exp_;
    }

    /// <summary>The player's mana changed.</summary>
    public class s2c_mp_change
    {
        public int mp;
    }

    /// <summary>The player gained experience.</summary>
    public class s2c_exp_change
    {
        public uint exp;
    }
}
