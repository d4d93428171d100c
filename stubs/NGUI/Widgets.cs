// Stand-in for the NGUI UI library (not the real library): widgets, global namespace as NGUI has it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] int mDepth;
    [SerializeField] Pivot mPivot = Pivot.Center;

    public Color color { get { return mColor; } set { mColor = value; } }

    public float alpha { get { return mColor.a; } set { mColor.a = value; } }

    public virtual int width { get { return mWidth; } set { mWidth = Math.Max(value, 2); } }

    public virtual int height { get { return mHeight; } set { mHeight = Math.Max(value, 2); } }

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    public GameObject cachedGameObject { get { return gameObject; } }

    /// <summary>The share of the size that lies left of and below the position, from the pivot.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            return new Vector2(p % 3 * 0.5f, 1f - p / 3 * 0.5f);
        }
    }

    /// <summary>Sizes the widget to its art; without art the size stays.</summary>
    public virtual void MakePixelPerfect() { }

    /// <summary>Fits the object's box collider to the widget's rectangle.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector2 po = pivotOffset;
        box.size = new Vector3(width, height, 0f);
        box.center = new Vector3((0.5f - po.x) * width, (0.5f - po.y) * height, 0f);
    }

    /// <summary>Takes the widget out of its panel's draw call; the panel adds it again when it draws next.</summary>
    public void RemoveFromPanel() { }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] int mFontSize = 16;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

    /// <summary>Setting it lays the text out at once; a label that resizes takes the printed size.</summary>
    public string text { get { return mText; } set { mText = value ?? ""; ProcessText(); } }

    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

    public int fontSize { get { return mFontSize; } set { mFontSize = value; ProcessText(); } }

    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; ProcessText(); } }

    public override int width { get { return mWidth; } set { base.width = value; ProcessText(); } }

    /// <summary>Loads this label's settings into NGUIText, where the layout reads them.</summary>
    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.rectWidth = mOverflow == Overflow.ResizeFreely ? 1000000 : mWidth;
    }

    void ProcessText()
    {
        if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
        UpdateNGUIText();
        Vector2 size = NGUIText.CalculatePrintedSize(mText);
        if (mOverflow == Overflow.ResizeFreely) mWidth = Math.Max(2, Mathf.RoundToInt(size.x));
        mHeight = Math.Max(2, Mathf.RoundToInt(size.y));
    }
}

public class UISprite : UIWidget
{
    [SerializeField] string mSpriteName = "";
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] float mFillAmount = 1f;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

    /// <summary>Takes the size of the sprite's art in its atlas, when the atlas has it.</summary>
    public override void MakePixelPerfect()
    {
        Vector2 size;
        if (mAtlas != null && mAtlas.spriteSizes.TryGetValue(mSpriteName, out size))
        {
            width = (int)size.x;
            height = (int)size.y;
        }
    }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

/// <summary>A sprite sheet; the stand-in has no art, only the names of the sprites it holds and the sizes of some.</summary>
public class UIAtlas : MonoBehaviour
{
    public List<string> spriteNames = new List<string>();

    public Dictionary<string, Vector2> spriteSizes = new Dictionary<string, Vector2>();

    public List<string> GetListOfSprites() { return spriteNames; }
}

public class UIFont : MonoBehaviour { }

public class UIProgressBar : UIWidget
{
    [SerializeField] float mValue = 1f;

    public float value { get { return mValue; } set { mValue = value < 0f ? 0f : value > 1f ? 1f : value; } }
}

public class UISlider : UIProgressBar { }
