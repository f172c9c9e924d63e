/*
 * Plays a short pop-up image. On spawn the sprite fades from opaque white to transparent while
 * rising Height units from its local origin. A Duration timer, not the tweens, decides when Update
 * returns the object to the InGamePrefab pool. The fade and the rise are independent tweens with
 * their own durations.
 */
using UnityEngine;
using Holoville.HOTween;

public class GameImageEffect : MonoBehaviour
{
    public float Duration;      // 総表示時間
    
    public tk2dSprite Sprite;
    public float Height;        // 出現する高さ（オブジェクトの底を基準）
    
    public float AlphaDuration; // フェードインにかかる秒数
    public EaseType AlphaEase;  // フェードインのイージング

    public float MoveDuration;  // 上に上がるのにかかる秒数
    public EaseType MoveEase;   // 上にあがるときのイージング

    private readonly ActiveTimer _timer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    protected void OnSpawned()
    {
        _timer.Start(Duration);

        // The sprite is reset first because a pooled instance keeps the faded, raised state its
        // last tweens left behind.
        Sprite.color = Color.white;
        Sprite.transform.localPosition = Vector3.zero;

        TweenUtility.TweenTo(Sprite, "color", new Color(1.0f, 1.0f, 1.0f, 0.0f), AlphaDuration, false, 0.0f, 1, LoopType.Restart, true, AlphaEase, false, false, false, false, null, null);
        TweenUtility.TweenTo(Sprite.transform, "localPosition", new Vector3(0.0f, Height), MoveDuration, true, 0.0f, 1, LoopType.Restart, true, MoveEase, false, false, false, false, null, null);
    }

    public void SetSprite(string spriteName, float scale)
    {
        Sprite.SetSprite(spriteName);
        Sprite.MakePixelPerfect();
        Sprite.scale = new Vector3(scale, scale, 1.0f);
    }

    protected void Update()
    {
        if (!_timer.Active)
        {
            SpawnPoolUtil.Despawn("InGamePrefab", transform);
        }
    }
}
