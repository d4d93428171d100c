using NetSocket.Request;

namespace Nordarix
{
    /// <summary>
    /// The health of the boss the player fights, as the server sends it, shown on the main HUD.
    /// </summary>
    public static class Health
    {
        public static uint CurrentBossBloodGuid;

        static s2c_boss_hp _last;

        public static void OnBossHp(s2c_boss_hp msg)
        {
            if (msg.hp <= 0 && msg.guid != CurrentBossBloodGuid)
            {
                return;
            }
            _last = msg;
            CurrentBossBloodGuid = msg.guid;
            UpdateBossBlood(msg.guid, msg.hp > 0);
            GUIManager.MainGUIPanel.OnBossHpInfoChanged(msg.mid, msg.hp <= 0);
        }

        /// <summary>Shows (or hides) the health bar of the boss with that guid.</summary>
        public static void UpdateBossBlood(uint guid, bool show)
        {
            if (_last != null && _last.guid == guid)
            {
                GUIManager.MainGUIPanel.ShowBossHp(guid, show, _last.name, _last.head, _last.hp, _last.max_hp);
            }
        }
    }
}

namespace NetSocket.Request
{
    /// <summary>A boss's health.</summary>
    public class s2c_boss_hp
    {
        public uint guid;
        /// <summary>The boss's monster id.</summary>
        public uint mid;
        public string name;
        public string head;
        public int hp;
        public int max_hp;
    }
}
