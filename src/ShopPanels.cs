using UnityEngine;

/// <summary>
/// The shop, opened on one of its tabs.
/// </summary>
public class PadShop : TabPad
{
    public void SetCurrentToggle(int index)
    {
        SelectTab(index);
    }
}

/// <summary>
/// The players' market, with the page of the player's own sales.
/// </summary>
public class PlayerShopPanel : PadBase
{
    public GameObject mySale;

    public void OnClickShowMySaleOperate()
    {
        mySale.SetActive(true);
    }
}

public enum trade_panel_type
{
    Trade,
    SeeTip,
}

/// <summary>
/// Dealing with another player: trading, or the tip to see them; TradePid is that player.
/// </summary>
public class TradPanel : PadBase
{
    public GameObject tradePage;
    public GameObject seeTip;

    public uint TradePid;

    public void ShowPanel(bool show, trade_panel_type type)
    {
        tradePage.SetActive(type == trade_panel_type.Trade);
        seeTip.SetActive(type == trade_panel_type.SeeTip);
        ShowPad(show);
    }
}
