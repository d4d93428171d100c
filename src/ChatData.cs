using NetSocket.Request;

/// <summary>
/// Chat: sends the player's messages to a channel.
/// </summary>
public class ChatData
{
    /// <summary>Sends a chat message on channel tp (3 team, 7 recruitment); tcid is the receiver of a private message.</summary>
    public void chat_msg(int tp, string msg, uint tcid = 0, bool isVoice = false, int voiceTm = 0, byte[] voice = null)
    {
        c2s_chat_msg req = new c2s_chat_msg();
        req.tp = tp;
        req.msg = msg;
        req.tcid = tcid;
        NetworkManager.ClientHandle.Send(req);
    }
}
