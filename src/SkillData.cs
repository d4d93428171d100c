using System.Collections.Generic;
using NetSocket.Request;

/// <summary>
/// Skills: the skills the player learned, as the server sends them, and the upgrade request.
/// </summary>
public class SkillData
{
    /// <summary>Opens the way for one upgrade request; sending closes it.</summary>
    public bool isCanSendMsg;

    readonly Dictionary<uint, skillsInfo> _skills = new Dictionary<uint, skillsInfo>();

    public void OnSkills(s2c_skills_res msg)
    {
        foreach (skillsInfo s in msg.skills)
        {
            _skills[s.skid] = s;
        }
    }

    /// <summary>A learned skill, or null when the player has not learned it.</summary>
    public skillsInfo GetSkillData(uint skid)
    {
        skillsInfo s;
        _skills.TryGetValue(skid, out s);
        return s;
    }

    public void SendSkillUpMsg(uint skid, int tp)
    {
        if (!isCanSendMsg)
        {
            return;
        }
        isCanSendMsg = false;
        c2s_skill_up req = new c2s_skill_up();
        req.skid = skid;
        req.tp = tp;
        NetworkManager.ClientHandle.Send(req);
    }
}

/// <summary>A learned skill and its level.</summary>
public class skillsInfo
{
    public uint skid;
    public uint lvl;
}

namespace NetSocket.Request
{
    /// <summary>Skills learned or upgraded.</summary>
    public class s2c_skills_res
    {
        public List<skillsInfo> skills = new List<skillsInfo>();
    }
}
