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
}
