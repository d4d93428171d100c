using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The base of every panel: shows and hides the panel's object.
/// </summary>
public class PadBase : MonoBehaviour
{
    /// <summary>The panel to return to, and what to run then, when the panel opened from it closes.</summary>
    public static PadBase cachePb;
    public static Action callback;
    /// <summary>Set before opening a panel that should hand back to the one that opened it.</summary>
    public static bool needCallBack;

    protected bool isOne = true;

    public virtual void ShowPad(bool isShow)
    {
        gameObject.SetActive(isShow);
    }

    public virtual void ShowPad(bool isShow, int index)
    {
        ShowPad(isShow);
    }

    public bool IsShow()
    {
        return gameObject.activeSelf;
    }

    public virtual bool CheckRedPoint()
    {
        return false;
    }

    /// <summary>Runs the action after the given number of seconds.</summary>
    public void DelayAction(int delay, Action action)
    {
        StartCoroutine(_delay(delay, action));
    }

    IEnumerator _delay(int delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }
}
