using NetSocket.Request;

/// <summary>
/// Education (the training equipment): its request.
/// </summary>
public class EducationData
{
    public void GetEducationData()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_edu());
    }
}

namespace NetSocket.Request
{
    public class c2s_get_edu : Iclient_requst
    {
    }
}
