/*
 * Builds the game's global services in a fixed order when its object wakes. The database and
 * config come first so everything after can read them. Then come the APP and LuaPanelManager
 * components, the server link, the player, remote-player and monster managers, and every
 * GameDataManager store. The interface prefabs, the player object and the cameras follow, and the
 * heads display is fetched last through GUIManager, which instantiates it.
 */
using UnityEngine;

/// <summary>
/// The class the engine creates first: creates the game's services and sets them going.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Created here once per Awake and shared through the static field.
    /// </summary>
    public static AudioManager audioManager;

    void Awake()
    {
        SystemManager.database = new DataBase();
        LoadConfigManager.Load();
        gameObject.AddComponent<APP>();
        gameObject.AddComponent<LuaPanelManager>();
        // The handlers registered here read the PlayerManager and GameDataManager fields only when
        // a message arrives. Those fields are assigned below, so they must be set before the
        // server sends anything.
        NetworkManager.Connect(new Server.GameServer());
        PlayerManager.characterInfo = new RoleInfo();
        PlayerManager.Instance = new PlayerManager();
        PlayerManager.bagPacks = new BagPacks();
        RemotePlayerManager.Instance = new RemotePlayerManager();
        MonsterManager.Instance = new MonsterManager();
        GameDataManager.chatData = new ChatData();
        GameDataManager.clanData = new ClanData();
        GameDataManager.teamData = new TeamData();
        GameDataManager.levelData = new LevelData();
        GameDataManager.playerEnterData = new PlayerEnterData();
        GameDataManager.skillData = new SkillData();
        GameDataManager.activityData = new ActivityData();
        GameDataManager.missionData = new MissionData();
        GameDataManager.itemData = new ItemData();
        GameDataManager.newActivityData = new NewActivityData();
        GameDataManager.lguiNewKfActivityData = new LguiNewKfActivityData();
        GameDataManager.playerFunData = new PlayerFunData();
        GameDataManager.rmissionData = new RmissionData();
        GameDataManager.awardData = new AwardData();
        GameDataManager.cardData = new CardData();
        GameDataManager.vipInfoData = new VipInfoData();
        GameDataManager.systemData = new SystemData();
        GameDataManager.olAwardData = new OlAwardData();
        GameDataManager.generalData = new GeneralData();
        GameDataManager.educationData = new EducationData();
        GameDataManager.dmissionData = new DmissionData();
        audioManager = new AudioManager();
        // Renaming the instances drops Unity's "(Clone)" suffix.
        Object.Instantiate(Resources.Load<GameObject>("GUIManager")).name = "GUIManager";
        Object.Instantiate(Resources.Load<GameObject>("GuiBagItemTools")).name = "GuiBagItemTools";
        Object.Instantiate(Resources.Load<GameObject>("UIToolTipManager")).name = "UIToolTipManager";
        new GameObject("Player").AddComponent<PlayController>();
        if (Camera.main == null)
        {
            Camera.main = new GameObject("Main Camera").AddComponent<Camera>();
        }
        // The UI camera is a separate object from the main camera and carries the UICamera
        // component.
        new GameObject("UI Camera").AddComponent<Camera>().gameObject.AddComponent<UICamera>();
        // The first read of headsDisplay loads and instantiates its prefab through GUIManager's
        // panel cache.
        HeadsDisplay heads = GUIManager.headsDisplay;
        // The pet's speech label is made from cloneEffName on first use.
        heads.EffSpeak = null;
        heads.InitialHeadInfos();
        // The main HUD opens on the server's first s2c_self_info, once the player is known.
    }
}
