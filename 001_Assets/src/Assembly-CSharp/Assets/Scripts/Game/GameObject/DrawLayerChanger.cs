/*
 * Moves an object and its children between the Far, Mid and Near layers according to world z,
 * which is compared every frame against the two borders in G.GameSettings.
 */
using UnityEngine;

public class DrawLayerChanger : MonoBehaviour
{
    public bool UseNearLayer;
    private GameObject _go;
    private Transform _tf;
    private int _farLayer, _midLayer, _nearLayer;

    protected void Awake()
    {
        _go = gameObject;
        _tf = transform;
        _farLayer = LayerMask.NameToLayer("Far");
        _midLayer = LayerMask.NameToLayer("Mid");
        _nearLayer = LayerMask.NameToLayer("Near");
    }

    protected void Update()
    {
        var depth = _tf.position.z;

        // In the far band the height is also rewritten every frame and drops with depth: with a
        // border of 10 and a z of 14, y becomes -2.
        if (depth >= G.GameSettings.FarMidLayerBorder)
        {
            if (_go.layer != _farLayer)
            {
                CommonUtil.SetLayerInChildren(_go, _farLayer);
            }
            
            var pos = _tf.position;
            pos.y = (G.GameSettings.FarMidLayerBorder - depth) * 0.5f;
            _tf.position = pos;
        }
        else if (UseNearLayer && depth < G.GameSettings.MidNearLayerBorder)
        {
            // The near band applies only when UseNearLayer is set; otherwise nearer objects stay
            // on Mid. Only the root object's layer is checked.
            if (_go.layer != _nearLayer)
            {
                CommonUtil.SetLayerInChildren(_go, _nearLayer);
                
                var pos = _tf.position;
                pos.y = 0;
                _tf.position = pos;
            }
        }
        else
        {
            if (_go.layer != _midLayer)
            {
                CommonUtil.SetLayerInChildren(_go, _midLayer);

                // y is reset to 0 only on the frame the layer changes, which undoes the far-band
                // height offset.
                var pos = _tf.position;
                pos.y = 0;
                _tf.position = pos;
            }
        }
    }
}
