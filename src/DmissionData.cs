using NetSocket.Request;

/// <summary>
/// The daily tasks of the welfare panel: their request.
/// </summary>
public class DmissionData
{
    public void GetDmis()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_dmis());
    }
}

namespace NetSocket.Request
{
    public class c2s_get_dmis : Iclient_requst
    {
    }
}
