// Stand-in for NGUI's UIButtonMessage: a click sends functionName to target (the button's own object unless set),
// with the button's object as the argument; a disabled button (its UIButton or collider off) takes no click, as in NGUI.
// The placeholder prefabs of the Unity stand-in wire their buttons with it.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    protected void OnClick()
    {
        if (enabled && System.Array.TrueForAll(GetComponents<UIButton>(), b => b.isEnabled) && !string.IsNullOrEmpty(functionName))
        {
            (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
