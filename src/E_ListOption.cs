/// <summary>
/// The arena ladder requests and replies (c2s_olarena_ladder.tp, s2c_olarena_ladder.tp).
/// </summary>
public enum E_ListOption
{
    E_HighInfo,
    E_OwnInfo,
    E_ReWard,
    E_ClearInfo,
    E_GetLogInfo,
    E_GetAward,
}
