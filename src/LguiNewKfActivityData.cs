using System.Collections.Generic;
using NetSocket.Request;

/// <summary>
/// The new-server activity window: the rewards just fetched, the charge-back tips and the server time.
/// </summary>
public class LguiNewKfActivityData
{
    /// <summary>The claimable charge-back rewards of each charge-back tab.</summary>
    public int[] ChargeBackRedTips = new int[5];

    List<msg_itm> _items = new List<msg_itm>();

    /// <summary>The rewards an activity just gave.</summary>
    public void OnActAwdItems(s2c_act_awd_items msg)
    {
        _items = msg.itms;
    }

    /// <summary>The rewards just fetched as text: "tpid:cnt" entries separated by commas.</summary>
    public string GetItemStr()
    {
        return string.Join(",", _items.ConvertAll(i => i.id + ":" + i.cnt));
    }

    public void OnChargeBack(s2c_charge_back_res msg)
    {
        ChargeBackRedTips[msg.idx] = msg.cnt;
    }

    /// <summary>An event of the window; "onRadio" opens charge-back tab idx and asks for its state.</summary>
    public void evtCallBack(string evt, int idx)
    {
        if (evt == "onRadio")
        {
            c2s_charge_back_info req = new c2s_charge_back_info();
            req.idx = idx;
            NetworkManager.ClientHandle.Send(req);
        }
    }

    /// <summary>Asks for the title tips of an activity type.</summary>
    public void SendTitleMessage(int tp, string act, int par, int par2, bool show)
    {
        c2s_act_title req = new c2s_act_title();
        req.tp = tp;
        req.act = act;
        req.par = par;
        req.par2 = par2;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>The server time in milliseconds.</summary>
    public long getServerTime()
    {
        return NetSocket.Connection.cur_server_tm;
    }
}

namespace NetSocket.Request
{
    public class s2c_act_awd_items
    {
        public List<msg_itm> itms = new List<msg_itm>();
    }

    public class c2s_charge_back_info : Iclient_requst
    {
        public int idx;
    }

    /// <summary>The claimable rewards (cnt) of charge-back tab idx.</summary>
    public class s2c_charge_back_res
    {
        public int idx;
        public int cnt;
    }

    public class c2s_act_title : Iclient_requst
    {
        public int tp;
        public string act;
        public int par;
        public int par2;
    }
}
