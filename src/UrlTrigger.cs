/// <summary>
/// Follows the links in texts ("[url=target]"): the target names what to do and its values, separated by "_".
/// </summary>
public static class UrlTrigger
{
    public static void Linkfun(string url)
    {
        string[] parts = url.split("_");
        switch (parts[0])
        {
            case "gotomap":
                // gotomap_{map}_{x}_{z}: go to the place on that map.
                AImgr.goto_map(parts[1].ToUint(), parts[2].ToUint(), parts[3].ToUint(), true, null);
                break;
            case "AutoMis":
                // AutoMis_{misid}: run the quest.
                PlayerManager.Instance.mission.AutoMis(parts[1].ToUint());
                break;
            case "fly":
                // fly_{npcid}_{misid}: go to the NPC of the quest.
                UIUtility.GotoNpc(parts[1].ToUint(), parts[2].ToUint());
                break;
            case "ApplyTeam":
                // ApplyTeam_{tid}_{direct join}_{members}_{difficulty}: ask to join the team.
                GameDataManager.teamData.join_team_req(parts[1].ToUint(), 0, 0, parts[4].ToUint());
                break;
        }
    }
}
