// Stand-in for the NGUI UI library (not the real library): panels, grids, tables, scroll views and their springs.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A panel draws the widgets under it; its clip region (centre and size, zero size = the screen) is what a scroll view shows.</summary>
public class UIPanel : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] Vector2 mClipOffset;
    public Vector4 baseClipRegion;
    UIDrawCall mDrawCall;

    public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    public int depth { get { return mDepth; } set { mDepth = value; UIDrawCall.Sort(); } }

    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    /// <summary>The size the panel shows.</summary>
    internal Vector2 clipSize { get { return baseClipRegion.z > 0f && baseClipRegion.w > 0f ? new Vector2(baseClipRegion.z, baseClipRegion.w) : new Vector2(Screen.width, Screen.height); } }

    /// <summary>The centre of what the panel shows, in the panel's own space.</summary>
    internal Vector3 clipCenter { get { return new Vector3(baseClipRegion.x + mClipOffset.x, baseClipRegion.y + mClipOffset.y); } }

    /// <summary>Orders the widgets by depth for drawing; the stand-in draws nothing, so there is no order to keep.</summary>
    public void SortWidgets() { }

    /// <summary>Marks the draw calls for a rebuild; the stand-in draws nothing, so there is nothing to rebuild.</summary>
    public void SetDirty() { }

    void OnEnable() { UIDrawCall.Open(mDrawCall = new UIDrawCall(this)); }

    void OnDisable() { UIDrawCall.Close(mDrawCall); }

    /// <summary>A point given in world space, in the space of a transform (the stand-in's transforms do not rotate).</summary>
    internal static Vector3 ToLocal(Transform t, Vector3 world)
    {
        Vector3 s = t.lossyScale, d = world - t.position;
        return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
    }

    /// <summary>The rectangle the active widgets under content cover, in the space of relativeTo; false when there is none.</summary>
    internal static bool WidgetBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
    {
        min = new Vector3(float.MaxValue, float.MaxValue);
        max = new Vector3(float.MinValue, float.MinValue);
        bool any = false;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            Vector2 po = w.pivotOffset;
            Vector3 s = w.transform.lossyScale, p = w.transform.position;
            Vector3 a = ToLocal(relativeTo, p + new Vector3(-po.x * w.width * s.x, -po.y * w.height * s.y));
            Vector3 b = ToLocal(relativeTo, p + new Vector3((1f - po.x) * w.width * s.x, (1f - po.y) * w.height * s.y));
            min = new Vector3(Math.Min(min.x, a.x), Math.Min(min.y, a.y));
            max = new Vector3(Math.Max(max.x, b.x), Math.Max(max.y, b.y));
            any = true;
        }
        return any;
    }
}

/// <summary>One batch a panel draws; the render queues follow the panels' depth order from 3000.</summary>
public class UIDrawCall
{
    public static readonly BetterList<UIDrawCall> activeList = new BetterList<UIDrawCall>();

    public readonly UIPanel panel;
    public int finalRenderQueue { get; private set; }

    internal UIDrawCall(UIPanel panel) { this.panel = panel; }

    internal static void Open(UIDrawCall dc)
    {
        foreach (UIDrawCall dead in new List<UIDrawCall>(activeList)) if (dead.panel == null) activeList.Remove(dead);
        activeList.Add(dc);
        Sort();
    }

    internal static void Close(UIDrawCall dc) { activeList.Remove(dc); Sort(); }

    internal static void Sort()
    {
        List<UIDrawCall> all = new List<UIDrawCall>(activeList);
        all.Sort((a, b) => a.panel.depth.CompareTo(b.panel.depth));
        for (int i = 0; i < all.Count; i++) all[i].finalRenderQueue = 3000 + i;
    }
}

/// <summary>The common part of the grid and the table: a layout at Start, when re-enabled and when asked for.</summary>
public abstract class UILayout : MonoBehaviour
{
    bool mReposition;

    /// <summary>Asks for a layout in the next frame.</summary>
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    void OnEnable() { mReposition = true; }

    void Start() { Reposition(); enabled = false; }

    void Update()
    {
        if (mReposition) Reposition();
        enabled = false;
    }

    public virtual void Reposition() { mReposition = false; }
}

/// <summary>Lays the active children out in cells, row by row (or column by column), in their order under the grid.</summary>
public class UIGrid : UILayout
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public override void Reposition()
    {
        base.Reposition();
        int x = 0, y = 0;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf) continue;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z)
                : new Vector3(cellWidth * y, -cellHeight * x, t.localPosition.z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
        }
    }
}

/// <summary>Lays the active children out top-down (in columns, when set), each as large as the widgets it holds.</summary>
public class UITable : UILayout
{
    public int columns;
    public Vector2 padding = Vector2.zero;
    public override void Reposition()
    {
        base.Reposition();
        List<Transform> items = new List<Transform>();
        foreach (Transform t in transform) if (t.gameObject.activeSelf) items.Add(t);
        int cols = columns > 0 ? columns : 1, rows = (items.Count + cols - 1) / cols;
        Vector3[] mins = new Vector3[items.Count], maxs = new Vector3[items.Count];
        float[] colWidth = new float[cols], rowHeight = new float[rows];
        for (int i = 0; i < items.Count; i++)
        {
            if (!UIPanel.WidgetBounds(items[i], items[i], out mins[i], out maxs[i])) mins[i] = maxs[i] = Vector3.zero;
            colWidth[i % cols] = Math.Max(colWidth[i % cols], maxs[i].x - mins[i].x);
            rowHeight[i / cols] = Math.Max(rowHeight[i / cols], maxs[i].y - mins[i].y);
        }
        float yOffset = 0f;
        for (int r = 0; r < rows; r++)
        {
            float xOffset = 0f;
            for (int c = 0; c < cols && r * cols + c < items.Count; c++)
            {
                int i = r * cols + c;
                items[i].localPosition = new Vector3(xOffset + padding.x - mins[i].x, -yOffset - padding.y - maxs[i].y, items[i].localPosition.z);
                xOffset += colWidth[c] + padding.x * 2f;
            }
            yOffset += rowHeight[r] + padding.y * 2f;
        }
    }
}

/// <summary>Moves its panel over the content: the panel's position and clip offset shift against each other.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted }

    public Movement movement = Movement.Horizontal;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    internal bool canMoveHorizontally { get { return movement != Movement.Vertical; } }

    internal bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    /// <summary>Shows the part of the content at the given share of its width and height: 0 the left/top edge, 1 the right/bottom one.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel p = panel;
        if (!UIPanel.WidgetBounds(transform, transform, out Vector3 min, out Vector3 max)) return;
        Vector2 size = p.clipSize;
        Vector3 center = p.clipCenter;
        float ox = Mathf.Lerp(min.x + size.x * 0.5f, max.x - size.x * 0.5f, x);
        float oy = Mathf.Lerp(max.y - size.y * 0.5f, min.y + size.y * 0.5f, y);
        Vector3 d = new Vector3(canMoveHorizontally ? center.x - ox : 0f, canMoveVertically ? center.y - oy : 0f);
        transform.localPosition = transform.localPosition + d;
        p.clipOffset = new Vector2(p.clipOffset.x - d.x, p.clipOffset.y - d.y);
    }
}

/// <summary>Moves a panel to a target position with a spring, keeping the clip region where it is, then calls onFinished.</summary>
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target;
    public float strength = 10f;
    public OnFinished onFinished;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        int ms = Mathf.RoundToInt(Math.Min(Time.deltaTime, 1f) * 1000f);
        Vector3 after = Vector3.Lerp(before, target, 1f - (float)Math.Pow(1f - 0.001f * strength, ms));
        bool done = (after - target).magnitude < 0.1f;
        if (done)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
        UIPanel p = GetComponent<UIPanel>();
        p.clipOffset = new Vector2(p.clipOffset.x - (after.x - before.x), p.clipOffset.y - (after.y - before.y));
        if (done && onFinished != null) onFinished();
    }
}

/// <summary>Centres the scroll view on the child nearest the middle (at start), or on the one asked for, and reports it.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    public GameObject centeredObject { get; private set; }

    void Start() { Recenter(); }

    public void Recenter()
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (view == null) return;
        Vector3 center = view.transform.position + Vector3.Scale(view.transform.lossyScale, view.panel.clipCenter);
        Transform closest = null;
        float best = float.MaxValue;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeInHierarchy) continue;
            float d = Vector3.Distance(t.position, center);
            if (d < best) { best = d; closest = t; }
        }
        if (closest != null) CenterOn(closest);
    }

    public void CenterOn(Transform target)
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (view == null || target == null) return;
        Transform panelTrans = view.transform;
        Vector3 offset = UIPanel.ToLocal(panelTrans, target.position) - view.panel.clipCenter;
        offset = new Vector3(view.canMoveHorizontally ? offset.x : 0f, view.canMoveVertically ? offset.y : 0f);
        centeredObject = target.gameObject;
        SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
        if (onCenter != null) onCenter(centeredObject);
    }
}

/// <summary>A click on the object centres the scroll view on it. OnClick is public, as the game calls it.</summary>
public class UICenterOnClick : MonoBehaviour
{
    public void OnClick()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        if (center != null && center.enabled) center.CenterOn(transform);
    }
}

/// <summary>Turns the object about its vertical axis as the pointer drags across it.</summary>
public class UIDragRotation : MonoBehaviour
{
    public float speed = 0.5f;

    public void OnDragObject(Vector2 delta)
    {
        Vector3 e = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(e.x, e.y - delta.x * speed, e.z);
    }
}

/// <summary>A drop-down list: setting value picks an item and runs onChange with current set to the list.</summary>
public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public bool isLocalized;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            UIPopupList previous = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = previous;
        }
    }
}
