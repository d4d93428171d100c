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
        gameObject.AddComponent<APP>();
        NetworkManager.Connect(new Server.GameServer());
        PlayerManager.characterInfo = new RoleInfo();
        GameDataManager.chatData = new ChatData();
        GameDataManager.clanData = new ClanData();
        audioManager = new AudioManager();
        Object.Instantiate(Resources.Load<GameObject>("UIToolTipManager")).name = "UIToolTipManager";
    }
}
