/*
 * On Start, notifies a ScreenVeil on its parent so that the veil's queued old blocks get
 * destroyed.
 */
using UnityEngine;


public class ScreenVeilBlock : MonoBehaviour
{
    protected void Start()
    {
        var root = transform.parent.GetComponent<ScreenVeil>();
        if (root != null)
        {
            root.OnBlockStart(this);
        }
    }
}
