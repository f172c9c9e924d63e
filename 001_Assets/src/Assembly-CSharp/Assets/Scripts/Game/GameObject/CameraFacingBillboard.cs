/*
 * Each LateUpdate turns the object to the assigned camera's rotation, or the main camera's, times
 * RotationOffset, places it around its parent, adds PositionOffset locally and pulls it 2 units
 * toward the camera.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public Camera RenderCamera;
    public Vector3 PositionOffset;
    public Vector3 RotationPivot;
    public Quaternion RotationOffset = Quaternion.identity;
    private Transform _tf;


    protected void Awake()
    {
        _tf = transform;
    }

    protected void LateUpdate()
    {
        var rc = RenderCamera != null ? RenderCamera : Camera.main;

        if (rc == null)
        {
            return;
        }

        _tf.rotation = rc.transform.rotation * RotationOffset;

        var parentPosition = _tf.parent != null ? _tf.parent.position : Vector3.zero;

        // Rotates about RotationPivot; with an identity RotationOffset this term is zero and the
        // object sits on its parent's position.
        _tf.position = parentPosition + rc.transform.rotation * (RotationPivot - RotationOffset * RotationPivot);

        _tf.localPosition += PositionOffset;
        _tf.position += (rc.transform.position - _tf.position).normalized*2;
    }
}
