using UnityEngine;

/// <summary>
/// The class the engine creates first: creates the game's services and sets them going.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static AudioManager audioManager;

    void Awake()
    {
        SystemManager.database = new DataBase();
        LoadConfigManager.Load();
        gameObject.AddComponent<APP>();
        NetworkManager.Connect(new Server.GameServer());
        PlayerManager.characterInfo = new RoleInfo();
        GameDataManager.chatData = new ChatData();
        GameDataManager.clanData = new ClanData();
        GameDataManager.teamData = new TeamData();
        GameDataManager.levelData = new LevelData();
        GameDataManager.playerEnterData = new PlayerEnterData();
        GameDataManager.skillData = new SkillData();
        audioManager = new AudioManager();
        Object.Instantiate(Resources.Load<GameObject>("GUIManager")).name = "GUIManager";
        Object.Instantiate(Resources.Load<GameObject>("GuiBagItemTools")).name = "GuiBagItemTools";
        Object.Instantiate(Resources.Load<GameObject>("UIToolTipManager")).name = "UIToolTipManager";
    }
}
