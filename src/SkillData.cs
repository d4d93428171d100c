using NetSocket.Request;

/// <summary>
/// Skills: the upgrade request.
/// </summary>
public class SkillData
{
    /// <summary>Opens the way for one upgrade request; sending closes it.</summary>
    public bool isCanSendMsg;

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
