/*
 * Shows a short text bubble that tracks a world object on screen. Set fills it in, fades it in and
 * starts a timed hide that deactivates it. Update keeps it pinned over the target each frame.
 */
using System.Collections;
using UnityEngine;

public class TagCommentUi : MonoBehaviour
{
    public Camera Camera;
    public UILabel Label;
    public UISprite Background;
    public UIWidget Widget;
    public Transform Target;
    public Vector3 Offset;

    void Awake()
    {
        Widget.alpha = 0f;
    }

    public void Set(Transform target, string text)
    {
        gameObject.SetActive(true);
        Label.text = text;
        Target = target;

        Widget.alpha = 0f;

        TweenUtility.TweenTo(Widget, "alpha", 1f, 0.2f);

        StartCoroutine(ProcessHide());
    }

    private IEnumerator ProcessHide()
    {
        // 특정 시간이 지나면 숨긴다.
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(G.GameSettings.EndlessTagLeaderTextDuration));
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (gameObject.activeSelf && Target != null)
        {
            // Maps the target through the game camera into viewport space and back out through the
            // UI camera; local z is then zeroed and Offset added in local units.
            Vector3 world = UICamera.mainCamera.ViewportToWorldPoint(Camera.WorldToViewportPoint(Target.position));
            transform.position = world;
            Vector3 pos = transform.localPosition;
            pos.z = 0;
            transform.localPosition = pos + Offset;
        }
    }
}
