using NetSocket.Request;

/// <summary>
/// Charge cards: the yb charged and the first-charge reward, as the server sends them.
/// </summary>
public class CardData
{
    uint _tcyb;
    bool _firstChargeGot;

    public void OnItmCards(s2c_itmcards_res msg)
    {
        _tcyb = msg.tcyb;
        _firstChargeGot = msg.fcharge_got;
    }

    /// <summary>The total yb charged.</summary>
    public uint getTcyb()
    {
        return _tcyb;
    }

    /// <summary>The first-charge reward was fetched.</summary>
    public bool IsFirstChargeGet()
    {
        return _firstChargeGot;
    }

    public void get_itmcards()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_itmcards());
    }
}

namespace NetSocket.Request
{
    public class c2s_get_itmcards : Iclient_requst
    {
    }

    public class s2c_itmcards_res
    {
        public uint tcyb;
        public bool fcharge_got;
    }
}
