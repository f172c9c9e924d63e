/*
 * Pins this UI object over Target each frame. It projects Target's position plus TargetOffset
 * through MainCamera into viewport space and back out through UiCamera, keeps its own z and adds
 * UiOffset. OnDespawned clears Target so a pooled instance stays still until it is reassigned.
 */
using UnityEngine;

public class UpdateUiPosition : MonoBehaviour
{
    public Transform Target;
    public Vector3 TargetOffset;
    public Vector3 UiOffset;
    public Camera MainCamera;
    public Camera UiCamera;

    private Transform _tf;

    protected void Awake()
    {
        _tf = transform;
    }

    protected void OnDespawned()
    {
        Target = null;
        TargetOffset = Vector3.zero;
    }

    protected void Update()
    {
        if (Target == null)
        {
            return;
        }

        var targetPos = Target.position + TargetOffset;
        var pos = UiCamera.ViewportToWorldPoint(MainCamera.WorldToViewportPoint(targetPos));
        pos.z = _tf.localPosition.z;
        pos += UiOffset;

        _tf.localPosition = pos;
    }
}
