/// <summary>
/// The player's VIP level and state.
/// </summary>
public class VipInfoData
{
    public uint GetVIPlvl()
    {
        return PlayerManager.characterInfo.vip;
    }

    public bool isVip()
    {
        return PlayerManager.characterInfo.isVip;
    }
}
