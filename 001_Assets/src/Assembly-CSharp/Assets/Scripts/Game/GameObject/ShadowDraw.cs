/*
 * Shows a shadow renderer only while the object's z is nearer than the far/mid border, and there
 * also pins the object to y = 0; in the far band the renderer is hidden. Every frame the world
 * rotation is forced back to the local rotation captured in Awake.
 */
using UnityEngine;

public class ShadowDraw : MonoBehaviour
{
    private Transform _tf;
    private Renderer _renderer;
    private Quaternion _rotation;

    protected void Awake()
    {
        _tf = transform;
        _renderer = GetComponent<Renderer>();
        _rotation = _tf.localRotation;
    }

    protected void Update()
    {
        var depth = _tf.position.z;

        if (depth < G.GameSettings.FarMidLayerBorder)
        {
            if (_renderer.enabled == false)
            {
                _renderer.enabled = true;
            }

            var pos = _tf.position;
            if (Mathf.Abs(pos.y) > Mathf.Epsilon)
            {
                pos.y = 0;
                _tf.position = pos;
            }
        }
        else
        {
            if (_renderer.enabled)
            {
                _renderer.enabled = false;
            }
        }

        if (_tf.rotation != _rotation)
        {
            _tf.rotation = _rotation;
        }           
    }
}
