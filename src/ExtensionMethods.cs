using System.Collections.Generic;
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

    /// <summary>The number in a text; 0 when it is not one.</summary>
    public static int ToInt(this string str)
    {
        int value;
        int.TryParse(str, out value);
        return value;
    }

    /// <summary>The unsigned number in a text; 0 when it is not one.</summary>
    public static uint ToUint(this string str)
    {
        uint value;
        uint.TryParse(str, out value);
        return value;
    }

    public static bool IsNullOrEmpty(this string str)
    {
        return string.IsNullOrEmpty(str);
    }

    /// <summary>The first descendant of that name, searched depth first, or null.</summary>
    public static Transform FindByTrans(this GameObject go, string name)
    {
        foreach (Transform child in go.transform)
        {
            Transform found = child.name == name ? child : child.gameObject.FindByTrans(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void Push<T>(this List<T> list, T item)
    {
        list.Add(item);
    }

    /// <summary>Removes and returns the last item.</summary>
    public static T Pop<T>(this List<T> list)
    {
        T item = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return item;
    }

    /// <summary>Removes and returns the first item.</summary>
    public static T Shift<T>(this List<T> list)
    {
        T item = list[0];
        list.RemoveAt(0);
        return item;
    }
}
