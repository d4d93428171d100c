using Cross;

/// <summary>
/// The condition checks of the configs.
/// </summary>
public static class checks
{
    /// <summary>Turns a check entry {name, min, max} into an object keyed by the check's name.</summary>
    public static Variant ChkToObj(Variant chk)
    {
        Variant obj = new Variant();
        obj.setToDct();
        obj[chk["name"]._str] = chk;
        return obj;
    }
}
