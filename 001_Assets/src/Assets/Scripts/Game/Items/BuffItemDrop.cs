/*
 * Pooled buff pickup: it bounces up along z, then falls while drifting sideways, and is taken on
 * contact by a party character. Spawn takes an instance from the InGameObject pool, binds the
 * controller and calls Init. Init rebuilds four TweenVar curves (bounce, base fall, extra fall,
 * sideways) and replays the scale pulse built in OnAwakeEvent. Each fixed step,
 * ItemDrop.FixedUpdate calls ProcessNormalMovement, which advances only the tweens of the current
 * phase and applies the change since the previous step. On pickup, OnTaken plays the acquire sound
 * and queues the item's own Sound after it.
 */
using System;
using System.Linq;
using GameCommon.Data;
using Holoville.HOTween;
using UnityEngine;

public class BuffItemDrop : ItemDrop
{
    /// <summary>
    /// Scale sequence built once per object in OnAwakeEvent and restarted on every Init, so pooled
    /// reuse needs no rebuild.
    /// </summary>
    private IHOTweenComponent _scaleTweener;

    /// <summary>
    /// Each TweenVar gives a running total offset from 0, and the matching _prev field holds the
    /// part already applied, so a step moves by the difference only. Init must reset both fields of
    /// each pair for a reused pooled instance.
    /// </summary>
    private TweenVar _xTweenVar;
    private float _prevXVar;

    private TweenVar _bzTweenVar;
    private float _prevBzVar;

    private TweenVar _uzTweenVar;
    private float _prevUzVar;

    private TweenVar _fzTweenVar;
    private float _prevFzVar;

    public static BuffItemDrop Spawn(GameController controller, string prefabName, Vector3 pos, float spreadX = 0, bool isbounceBack = false)
    {
        var spawnPool = PathologicalGames.PoolManager.Pools["InGameObject"];
        var prefab = spawnPool.prefabs[prefabName];
        // The prefab's own local position is added to pos, so the prefab's authored offset is
        // kept.
        var item = spawnPool.Spawn(prefab, pos + prefab.localPosition, prefab.localRotation);
        var drop = item.GetComponent<BuffItemDrop>();

        drop.SetController(controller);
        drop.Init(spreadX, isbounceBack);
        return drop;
    }

    public void Init(float spreadX, bool isBounceBack)
    {
        // 아이템 트윈 리셋
        _xTweenVar = null;
        _prevXVar = 0;
        _bzTweenVar = null;
        _prevBzVar = 0;
        _uzTweenVar = null;
        _prevUzVar = 0;
        _fzTweenVar = null;
        _prevFzVar = 0;

        // 코인의 z축 트윈
        // 튀어오르는 정도, 지속 시간
        var uzVar = isBounceBack ? CommonUtil.RandomRange(G.GameSettings.OnHitItemDropBounceZRange) : CommonUtil.RandomRange(G.GameSettings.BuffDropBounceZRange);
        var uzDuration = isBounceBack ? CommonUtil.RandomRange(G.GameSettings.OnHitItemDropBounceDuration) : CommonUtil.RandomRange(G.GameSettings.BuffDropBounceDuration);
        // Bounce height and time come from the on-hit ranges when bouncing back, otherwise from
        // the buff ranges.
        _uzTweenVar = new TweenVar(0, uzVar, uzDuration, EaseType.EaseOutQuart);

        // The sequence is 0.3 s + 0.7 s = 1 s long, so a timeScale of 1 / uzDuration stretches it
        // to the bounce time; for example, uzDuration 0.5 gives timeScale 2.
        _scaleTweener.timeScale = 1f / uzDuration;
        _scaleTweener.Restart();

        // 떨어지는 정도,  지속시간
        _bzTweenVar = new TweenVar(0, -600, 600 / G.GameSettings.BuffDropFallBaseSpeed, EaseType.Linear);

        // The extra fall and the base fall run together, so their combined speed covers targetZ
        // (from the bounce peak down to BuffDropFallPosZ). Example: z 100, uzVar 20, FallPosZ 0
        // gives targetZ 120; fzSpeed 100 and base 300 give 0.3 s, with the extra fall covering 30
        // and the base fall covering 90.
        var targetZ = Tf.position.z + uzVar - G.GameSettings.BuffDropFallPosZ;
        var fzSpeed = CommonUtil.RandomRange(G.GameSettings.BuffDropFallSpeedRange);
        var fzDuration = targetZ / (fzSpeed + G.GameSettings.BuffDropFallBaseSpeed);
        var targetFzf = fzDuration * fzSpeed;
        _fzTweenVar = new TweenVar(0, -targetFzf, fzDuration, EaseType.EaseInOutQuad);


        //적진에 가까우면 가까울 수록 많이
        var xRatio = isBounceBack ? 1f : Tf.position.z / 225f;
        // A spreadX within 0.001 of zero selects the BuffDropSpreadX setting instead.
        var targetX = Math.Abs(spreadX) >= 0.001f
            ? UnityEngine.Random.Range(-spreadX * xRatio, spreadX * xRatio)
            : UnityEngine.Random.Range(-G.GameSettings.BuffDropSpreadX * xRatio, G.GameSettings.BuffDropSpreadX * xRatio);

        // The sideways drift outlasts the extra fall by the time the base fall needs to cover
        // FallPosZ + 20.
        _xTweenVar = new TweenVar(0, targetX, uzDuration + fzDuration + (G.GameSettings.BuffDropFallPosZ + 20) / G.GameSettings.BuffDropFallBaseSpeed, EaseType.EaseOutQuint);

        AudioController.Play("ItemDrop_BuffAppearance");
    }

    protected override void ProcessNormalMovement()
    {
        // The work is done on a copy of the position, which is written back once at the end of the
        // step.
        var prevPosition = Tf.position;

        // 튀어오른 후에 떨어지던가, 떨어지게 만들던가
        if (_uzTweenVar.elapsed >= _uzTweenVar.duration)
        {
            // Fall.
            if (_fzTweenVar.elapsed < _fzTweenVar.duration)
            {
                var totalFzVar = _fzTweenVar.Update(Time.fixedDeltaTime, true);
                var fzHop = totalFzVar - _prevFzVar;
                _prevFzVar = totalFzVar;
                prevPosition.z += fzHop;
            }

            if (_bzTweenVar != null)
            {
                if (_bzTweenVar.elapsed < _bzTweenVar.duration)
                {
                    var totalBzVar = _bzTweenVar.Update(Time.fixedDeltaTime, true);
                    var bzHop = totalBzVar - _prevBzVar;
                    _prevBzVar = totalBzVar;
                    prevPosition.z += bzHop;
                }
            }
        }
        else
        {
            // Bounce.
            var totalUzVar = _uzTweenVar.Update(Time.fixedDeltaTime, true);
            var uzHop = totalUzVar - _prevUzVar;
            _prevUzVar = totalUzVar;
            prevPosition.z += uzHop;

            // OnSpawned leaves collision disabled, so the drop can only be taken from the step the
            // bounce finishes.
            if (_uzTweenVar.elapsed >= _uzTweenVar.duration)
            {
                Collision.SetEnable(true);
            }
        }


        // 좌우 이동
        if (_xTweenVar.elapsed < _xTweenVar.duration)
        {
            var totalXVar = _xTweenVar.Update(Time.fixedDeltaTime, true);
            var xDelta = totalXVar - _prevXVar;
            _prevXVar = totalXVar;
            prevPosition.x += xDelta;
            // x stays within [-55, 55] no matter how far the tween drifts.
            prevPosition.x = Mathf.Clamp(prevPosition.x, -55, 55);
        }

        Tf.position = prevPosition;
        // The collision box is moved with the transform so pickup queries see the new spot.
        CollisionManager.SetPosition(Collision, prevPosition);
    }

    protected override void OnAwakeEvent()
    {
        // Scale is reset first so the sequence tweens from 1 to 1.5 and back.
        Tf.localScale = Vector3.one;

        // AutoKill(false) keeps the sequence after it completes so Init can Restart it on each
        // spawn.
        var seq = new Sequence(new SequenceParms().AutoKill(false));
        seq.Append(TweenUtility.TweenTo(Tf, "localScale", Vector3.one * 1.5f, 0.3f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInOutCirc));
        seq.Append(TweenUtility.TweenTo(Tf, "localScale", Vector3.one, 0.7f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInQuad));
        _scaleTweener = seq;
    }

    protected override void OnDespawnedEvent()
    {
        // Pausing on despawn stops the pulse on the pooled object until the next Init restarts it.
        _scaleTweener.Pause();
    }

    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);

        var acquireAudio = AudioController.Play("ItemDrop_BuffGet");
        // The item Sound plays only when set and valid. It is queued after the acquire sound if
        // that started, otherwise it plays at once.
        if (string.IsNullOrEmpty(Sound) == false && AudioController.IsValidAudioID(Sound))
        {
            if (acquireAudio != null)
                AudioController.PlayAfter(Sound, acquireAudio);
            else
                AudioController.Play(Sound);
        }
    }
}
