// Stand-in for NGUI's UICamera and UIEventListener: no raycasts; UICamera.Notify delivers an event by SendMessage to an
// active object (its OnClick/OnPress... methods, which include UIEventListener's and UIButton's), as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
    }

    private static readonly List<UICamera> list = new List<UICamera>();

    public static UICamera current;
    public static MouseOrTouch currentTouch;
    public static GameObject hoveredObject;
    public static GameObject selectedObject;
    public static bool isDragging;
    public static RaycastHit lastHit;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static Vector3 lastWorldPosition = Vector3.zero;

    public static Camera mainCamera
    {
        get
        {
            var cam = list.Count > 0 ? list[0].GetComponent<Camera>() : null;
            // When no UICamera is enabled, or the first one has no Camera, this stub falls back to
            // Camera.main; NGUI's mainCamera gives null when it has no event camera.
            return cam != null ? cam : Camera.main;
        }
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return;
        }
        // An event delivered outside a touch gets a touch of its own, as NGUI's input loop would have set.
        var saved = currentTouch;
        if (currentTouch == null)
        {
            currentTouch = new MouseOrTouch { current = go, pressed = go };
        }
        try
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            currentTouch = saved;
        }
    }

    protected void OnEnable()
    {
        list.Add(this);
    }

    protected void OnDisable()
    {
        list.Remove(this);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public object parameter;
    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public BoolDelegate onHover;
    public BoolDelegate onSelect;
    public VectorDelegate onDrag;

    // A collider, or else a UIButton on this object, says whether the object takes input (see UIButton.isEnabled).
    private bool isColliderEnabled
    {
        get
        {
            var col = GetComponent<Collider>();
            if (col != null)
            {
                return col.enabled;
            }
            var button = GetComponent<UIButton>();
            // With no Collider this stub answers from the UIButton, or true when there is none;
            // NGUI also looks for an enabled Collider2D and otherwise answers false, so such an
            // object takes no events there.
            return button == null || button.isEnabled;
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        var listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    private void OnClick()
    {
        if (isColliderEnabled && onClick != null)
        {
            onClick(gameObject);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (isColliderEnabled && onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    private void OnHover(bool isOver)
    {
        if (isColliderEnabled && onHover != null)
        {
            onHover(gameObject, isOver);
        }
    }

    private void OnSelect(bool selected)
    {
        if (isColliderEnabled && onSelect != null)
        {
            onSelect(gameObject, selected);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }
}
