// Stand-in for the NGUI UI library (not the real library): click events.
using UnityEngine;

/// <summary>Attached to an object to hear its events: NGUI's UICamera sends OnClick to the object's components.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    /// <summary>Any value the game keeps with the object.</summary>
    public object parameter;
    public VoidDelegate onClick;
    public VectorDelegate onDrag;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}

/// <summary>Sits on the camera that sees the UI and turns touches into events.</summary>
public class UICamera : MonoBehaviour
{
    /// <summary>The camera of the active UICamera, or null when there is none.</summary>
    public static Camera currentCamera
    {
        get
        {
            foreach (UICamera ui in FindObjectsOfType<UICamera>())
                if (ui.enabled && ui.GetComponent<Camera>() != null) return ui.GetComponent<Camera>();
            return null;
        }
    }

    /// <summary>Sends an event (such as "OnClick") to every component of an active object, as NGUI does for a touch; a disabled collider lets none through.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy && go.GetComponent<Collider>()?.enabled != false) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
