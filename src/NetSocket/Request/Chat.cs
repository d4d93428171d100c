/*
 * Fields of a chat request, sent through NetworkManager.Send.
 */
namespace NetSocket.Request
{
    public class c2s_chat_msg : Iclient_requst
    {
        public int tp;
        public string msg;
        public uint tcid;
    }
}
