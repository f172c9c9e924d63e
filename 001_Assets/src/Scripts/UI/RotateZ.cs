/*
 * Spins the object about Z once per duration. When step is set, the angle jumps in equal ticks
 * instead: step 8 gives 45° ticks.
 */
using UnityEngine;

public class RotateZ : MonoBehaviour
{
    public float duration = 1f;
    public int step;
    public bool inverse;

    private float _t;
    
    protected void Update()
    {
        _t = (_t + Time.deltaTime) % duration;
        
        float angle;
        if (step == 0)
        {
            angle = _t / duration * 360;
        }
        else
        {
            angle = Mathf.Floor(_t * step / duration) / step * 360;
        }
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, inverse ? -angle : angle));
    }
}
