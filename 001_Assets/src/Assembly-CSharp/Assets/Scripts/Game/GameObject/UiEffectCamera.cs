/*
 * Sizes an orthographic camera by the ratio of the parent UIRoot's manual height to the UI
 * manager's height; GetTranslatedPos scales positions by that same ratio.
 */
using UnityEngine;

public class UiEffectCamera : MonoBehaviour
{
    private Camera _cam;
    private float _ratio;

    protected void Awake()
    {
        _cam = GetComponent<Camera>();
    }

    protected void Start()
    {
        _ratio = GetComponentInParent<UIRoot>().manualHeight / G.UiManager.Height;
        _cam.orthographicSize = _ratio;
    }

    public Vector3 GetTranslatedPos(Vector3 pos)
    {
        return pos*_ratio;
    }
}
