// Stand-in for NGUI's UIButtonMessage: a click sends functionName to target (the button's own object unless set),
// with the button's object as the argument. The placeholder prefabs of the Unity stand-in wire their buttons with it.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    protected void OnClick()
    {
        if (!string.IsNullOrEmpty(functionName))
        {
            (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
