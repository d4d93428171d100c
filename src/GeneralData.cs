using NetSocket.Request;

/// <summary>
/// General player settings sent to the server.
/// </summary>
public class GeneralData
{
    /// <summary>Sets the PK state (the index in the PK list).</summary>
    public void SendPKState(uint pkState, int tp)
    {
        c2s_pk_state req = new c2s_pk_state();
        req.pk_state = pkState;
        req.tp = tp;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>The server's answer: the PK state in force, shown on the HUD.</summary>
    public void OnPkState(s2c_pk_state_res msg)
    {
        PlayerManager.characterInfo.pk_state = msg.pk_state;
        GUIManager.MainGUIPanel.ChangePk(msg.pk_state);
    }
}

namespace NetSocket.Request
{
    public class c2s_pk_state : Iclient_requst
    {
        public uint pk_state;
        public int tp;
    }
}
