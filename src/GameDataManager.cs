/// <summary>
/// The game's data classes: each keeps what the server sent of one part of the game and sends its requests.
/// </summary>
public class GameDataManager
{
    public static ChatData chatData;
    public static ClanData clanData;
    public static TeamData teamData;
    public static LevelData levelData;
    public static PlayerEnterData playerEnterData;
    public static SkillData skillData;
    public static ActivityData activityData;
    public static MissionData missionData;
    public static ItemData itemData;
    public static NewActivityData newActivityData;
    public static LguiNewKfActivityData lguiNewKfActivityData;
    public static PlayerFunData playerFunData;
    public static RmissionData rmissionData;
    public static AwardData awardData;
    public static CardData cardData;
    public static VipInfoData vipInfoData;
    public static SystemData systemData;
    public static OlAwardData olAwardData;
    public static GeneralData generalData;
    public static EducationData educationData;
    public static DmissionData dmissionData;
}
