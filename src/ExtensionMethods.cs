using UnityEngine;

/// <summary>
/// Small helpers on engine and UI types.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>Greys a sprite out, or gives it back its colour.</summary>
    public static void SetGray(this UISprite sprite, bool isGray)
    {
        sprite.color = isGray ? Color.gray : Color.white;
    }

    public static string[] split(this string str, string separator)
    {
        return str.Split(new string[] { separator }, System.StringSplitOptions.None);
    }
}
