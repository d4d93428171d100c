// Stand-in for the NGUI UI library (not the real library): buttons, toggles and event delegates.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept as a target and method name, as NGUI's inspector keeps it.</summary>
[Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;
    /// <summary>The object handed to a method that takes one, as the inspector sets it.</summary>
    public UnityEngine.Object parameter;
    [NonSerialized] Callback mCallback;

    public delegate void Callback();

    public EventDelegate(Callback call)
    {
        mCallback = call;
        target = call.Target as MonoBehaviour;
        methodName = call.Method.Name;
    }

    EventDelegate() { }

    internal EventDelegate(MonoBehaviour target, string methodName, UnityEngine.Object parameter)
    {
        this.target = target;
        this.methodName = methodName;
        this.parameter = parameter;
    }

    public void Execute()
    {
        if (mCallback != null && (target == null || ReferenceEquals(mCallback.Target, target))) mCallback();
        else if (target != null) Engine.Call(target, methodName, parameter);
    }

    public static void Add(List<EventDelegate> list, Callback call) { list.Add(new EventDelegate(call)); }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}

public class UIButton : MonoBehaviour
{
    [SerializeField] bool mIsEnabled = true;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled { get { return mIsEnabled; } set { mIsEnabled = value; } }

    void OnClick()
    {
        if (isEnabled && enabled) EventDelegate.Execute(onClick);
    }
}

/// <summary>A toggle: a click switches it on (or off, where no group holds it); toggles of one group exclude each other.</summary>
public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose onChange runs now.</summary>
    public static UIToggle current;

    public int group;
    [SerializeField] bool mIsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>
    /// The state the prefab gives it: the toggle takes it when it starts, running onChange, as NGUI does; a state set
    /// before then replaces it.
    /// </summary>
    public bool startsActive;
    bool mStarted;

    public bool value { get { return mIsActive; } set { Set(value); } }

    void Start()
    {
        mStarted = true;
        if (startsActive && !mIsActive) Set(true);
    }

    public void Set(bool state)
    {
        if (!mStarted) startsActive = state;
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (UIToggle other in FindObjectsOfType<UIToggle>())
                if (other != this && other.group == group) other.Set(false);
        mIsActive = state;
        UIToggle previous = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = previous;
    }

    void OnClick()
    {
        if (enabled && (!mIsActive || group == 0)) value = !mIsActive;
    }
}
