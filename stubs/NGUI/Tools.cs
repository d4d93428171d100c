// Stand-in for the NGUI UI library (not the real library): BetterList, NGUITools, the text layout and localization.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>NGUI's list: a buffer and the count of items used in it.</summary>
public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[8];
    public int size;

    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

    public void Add(T item)
    {
        if (size == buffer.Length) Array.Resize(ref buffer, size * 2);
        buffer[size++] = item;
    }

    public bool Remove(T item)
    {
        int i = Array.IndexOf(buffer, item, 0, size);
        if (i < 0) return false;
        Array.Copy(buffer, i + 1, buffer, i, --size - i);
        buffer[size] = default(T);
        return true;
    }

    public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

public static class NGUITools
{
    /// <summary>Takes the children off at once and destroys them, as NGUI does at play time.</summary>
    public static void DestroyChildren(Transform t)
    {
        while (t.childCount != 0)
        {
            Transform child = t.GetChild(0);
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>Activates or deactivates the object; activating one whose children are all off turns them on too.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform); else go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        foreach (Transform child in t) if (child.gameObject.activeSelf) return;
        foreach (Transform child in t) Activate(child);
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        SetChildLayer(go.transform, layer);
    }

    public static void SetChildLayer(Transform t, int layer)
    {
        foreach (Transform child in t)
        {
            child.gameObject.layer = layer;
            SetChildLayer(child, layer);
        }
    }

    /// <summary>The nearest component of a type on the object or one of its parents.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component { return go == null ? null : go.GetComponentInParent<T>(); }
}

/// <summary>
/// The text layout a label loads its settings into. The stand-in's font: a space is a fifth of the font size wide,
/// a wide (CJK) character the full size, any other character half; a line is one font size high.
/// </summary>
public static class NGUIText
{
    public static int fontSize = 16;
    public static int rectWidth = 1000000;

    static float GlyphWidth(char ch) { return ch == ' ' ? fontSize / 5f : ch >= 0x2E80 ? fontSize : fontSize / 2f; }

    /// <summary>For each printed character i, a start vertex with index i and an end vertex with index i + 1; a line break gives its start vertex only.</summary>
    public static void PrintApproximateCharacterPositions(string text, BetterList<Vector3> verts, BetterList<int> indices)
    {
        if (string.IsNullOrEmpty(text)) text = " ";
        float x = 0f, y = 0f, half = fontSize * 0.5f;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            verts.Add(new Vector3(x, -y - half));
            indices.Add(i);
            if (ch == '\n') { x = 0f; y += fontSize; continue; }
            if (ch < ' ') continue;
            float w = GlyphWidth(ch);
            if (Mathf.RoundToInt(x + w) > rectWidth)
            {
                if (x == 0f) return;
                x = w;
                y += fontSize;
            }
            else x += w;
            verts.Add(new Vector3(x, -y - half));
            indices.Add(i + 1);
        }
    }

    /// <summary>The width of the longest line and the height of all lines, wrapped at rectWidth.</summary>
    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        BetterList<Vector3> verts = new BetterList<Vector3>();
        PrintApproximateCharacterPositions(text, verts, new BetterList<int>());
        float maxX = 0f, minY = 0f;
        foreach (Vector3 v in verts)
        {
            maxX = Math.Max(maxX, v.x);
            minY = Math.Min(minY, v.y);
        }
        return new Vector2(maxX, -minY + fontSize * 0.5f);
    }
}

/// <summary>NGUI's localization: with no language table loaded, a key reads as itself, as NGUI answers a missing key.</summary>
public static class Localization
{
    public static string Get(string key) { return key; }
}
