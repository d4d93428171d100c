using System.Collections.Generic;

namespace NetSocket.Request
{
    /// <summary>The player's own values, sent whole at login and when they change together (a level-up).</summary>
    public class s2c_self_info
    {
        public uint cid;
        public string name;
        /// <summary>The guild id; 0 when the player has no guild.</summary>
        public uint clanid;
        public uint vip;
        public int yb;
        public int gold;
        public uint noblv;
        public uint nobpt;
        public uint nobshow;
        public uint resetlvl;
        public uint pet_breeder_lvl;
        public uint marryid;
        public int clanawd;
        public uint eqp_flvl_total_lvl;
        public uint eqp_stone_total_lvl;
        public uint eqp_fh_total_lvl;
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

    /// <summary>The server's answer to c2s_pk_state: the PK state now in force.</summary>
    public class s2c_pk_state_res
    {
        public int pk_state;
    }

    /// <summary>The states (buffs) on the player and the blessings, whole.</summary>
    public class s2c_self_states
    {
        public List<RoleState> states = new List<RoleState>();
        public List<RoleState> bless = new List<RoleState>();
    }

    /// <summary>The player's pet: its id, 0 when the player has none.</summary>
    public class s2c_pet_change
    {
        public uint petid;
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
