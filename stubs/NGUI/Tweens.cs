// Stand-in for the NGUI UI library (not the real library): tweens and sprite animation, advanced by the frame loop.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves a value from its start to its end over the duration, once; then it stops at the end and runs onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    bool mStarted;
    float mStartTime, mFactor, mAmountPerDelta = 1f;

    float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta); } }

    void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Time.time + delay;
        }
        if (Time.time < mStartTime) return;
        mFactor += amountPerDelta * Time.deltaTime;
        if (duration == 0f || mFactor > 1f || mFactor < 0f)
        {
            mFactor = Mathf.Clamp01(mFactor);
            OnUpdate(mFactor);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else OnUpdate(mFactor);
    }

    /// <summary>Back to the start value; the next frames play it again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mAmountPerDelta < 0f ? 1f : 0f;
        OnUpdate(mFactor);
    }

    public void PlayForward()
    {
        mAmountPerDelta = 1f;
        enabled = true;
        Update();
    }

    protected abstract void OnUpdate(float factor);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = 1f;
        comp.enabled = true;
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }

    /// <summary>Moves the object from where it is to pos over the duration.</summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.OnUpdate(1f);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Shows the atlas's sprites one after another on the sprite, at framesPerSecond, looping.</summary>
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 30;
    readonly List<string> mSpriteNames = new List<string>();
    bool mActive = true;
    int mIndex;
    float mDelta;

    void Start() { RebuildSpriteList(); }

    void Update()
    {
        if (!mActive || mSpriteNames.Count < 2 || framesPerSecond <= 0) return;
        mDelta += Time.deltaTime;
        float rate = 1f / framesPerSecond;
        while (rate < mDelta)
        {
            mDelta -= rate;
            if (++mIndex >= mSpriteNames.Count) mIndex = 0;
            GetComponent<UISprite>().spriteName = mSpriteNames[mIndex];
        }
    }

    /// <summary>Takes the frames from the sprite's atlas, in name order.</summary>
    public void RebuildSpriteList()
    {
        mSpriteNames.Clear();
        UIAtlas atlas = GetComponent<UISprite>().atlas;
        if (atlas != null) mSpriteNames.AddRange(atlas.GetListOfSprites());
        mSpriteNames.Sort(string.CompareOrdinal);
    }

    public void ResetToBeginning()
    {
        mActive = true;
        mIndex = 0;
        mDelta = 0f;
        if (mSpriteNames.Count > 0) GetComponent<UISprite>().spriteName = mSpriteNames[0];
    }

    public void Play() { mActive = true; }
}
