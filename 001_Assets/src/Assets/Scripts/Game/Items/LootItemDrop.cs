/*
 * Coin-style pickup that bounces up along z, falls and drifts sideways; when the bounce ends it
 * starts homing to the nearest party character. Init picks the boss or the normal tuning set and
 * rebuilds four TweenVar curves plus the homing speed. ItemDrop calls ProcessNormalMovement each
 * fixed step until a target is set; it advances the current phase's tweens and applies only the
 * change since the previous step. Taking the drop plays its Sound.
 */
using System;
using System.Linq;
using GameCommon.Data;
using Holoville.HOTween;
using UnityEngine;

public class LootItemDrop : ItemDrop
{
    private TweenVar _xTweenVar;
    private float _prevXVar;

    private TweenVar _bzTweenVar;
    private float _prevBzVar;

    private TweenVar _uzTweenVar;
    private float _prevUzVar;

    private TweenVar _fzTweenVar;
    private float _prevFzVar;

    /// <summary>
    /// Speed handed to SetTarget when the bounce finishes.
    /// </summary>
    private float _defaultTargetSpeed;

    public void Init(bool isBoss, float targetSpeed = 1f)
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
        _defaultTargetSpeed = targetSpeed;

        if (isBoss)
        {
            // 코인의 z축 트윈
            // 튀어오르는 정도, 지속 시간
            var uzVar = CommonUtil.RandomRange(G.GameSettings.CoinBossDropBounceZRange);
            var uzDuration = CommonUtil.RandomRange(G.GameSettings.CoinBossDropBounceDuration);
            _uzTweenVar = new TweenVar(0, uzVar, uzDuration, EaseType.EaseOutCirc);

            // 떨어지는 정도, 지속시간
            var targetZ = Tf.position.z + uzVar + 20;
            var fzSpeed = CommonUtil.RandomRange(G.GameSettings.CoinBossDropFallSpeedRange);
            var fzDuration = targetZ / fzSpeed;
            var targetFzf = fzDuration * fzSpeed;
            _fzTweenVar = new TweenVar(0, -targetFzf, fzDuration, EaseType.EaseInQuad);

            // The base fall also runs in the fall phase, adding its linear 500-unit drop on top of
            // the extra fall.
            _bzTweenVar = new TweenVar(0, -500, 500 / G.GameSettings.CoinNormalDropFallBaseSpeed, EaseType.Linear);

            //x축의 트윈 , 진영에 가까우면 가까울수록 , 범위가 넓어짐.
            var xRatio = Tf.position.z / 225f;
            var targetX = UnityEngine.Random.Range(-G.GameSettings.CoinBossDropSpreadX * xRatio, G.GameSettings.CoinBossDropSpreadX * xRatio);
            // In the boss set, the drift lasts exactly bounce plus extra fall.
            _xTweenVar = new TweenVar(0, targetX, uzDuration + fzDuration, EaseType.EaseOutCubic);
        }
        else
        {
            // 코인의 z축 트윈
            // 튀어오르는 정도, 지속 시간
            var uzVar = CommonUtil.RandomRange(G.GameSettings.CoinNormalDropBounceZRange);
            var uzDuration = CommonUtil.RandomRange(G.GameSettings.CoinNormalDropBounceDuration);
            _uzTweenVar = new TweenVar(0, uzVar, uzDuration, EaseType.EaseOutQuart);

            _bzTweenVar = new TweenVar(0, -500, 500 / G.GameSettings.CoinNormalDropFallBaseSpeed, EaseType.Linear);

            // 떨어지는 정도, 지속시간
            var targetZ = Tf.position.z + uzVar - G.GameSettings.CoinNormalDropFallPosZ;
            var fzSpeed = CommonUtil.RandomRange(G.GameSettings.CoinNormalDropFallSpeedRange);
            // As in the buff drop, the extra fall and base fall share targetZ. Example: targetZ
            // 120, fzSpeed 100 and base 300 give 0.3 s, with the extra fall covering 30.
            var fzDuration = targetZ / (fzSpeed + G.GameSettings.CoinNormalDropFallBaseSpeed);
            var targetFzf = fzDuration * fzSpeed;
            _fzTweenVar = new TweenVar(0, -targetFzf, fzDuration, EaseType.EaseInOutQuad);

            //x축의 트윈 , 진영에 가까우면 가까울수록 , 범위가 넓어짐.
            var xRatio = Tf.position.z / 225f;
            var targetX = UnityEngine.Random.Range(-G.GameSettings.CoinNormalDropSpreadX * xRatio, G.GameSettings.CoinNormalDropSpreadX * xRatio);
            // The drift outlasts the extra fall by the base-fall time for CoinNormalDropFallPosZ +
            // 20.
            _xTweenVar = new TweenVar(0, targetX, uzDuration + fzDuration + (G.GameSettings.CoinNormalDropFallPosZ + 20) / G.GameSettings.CoinNormalDropFallBaseSpeed, EaseType.EaseOutQuint);
        }
    }

    protected override void ProcessNormalMovement()
    {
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

            // Once the bounce ends, SetTarget sets _target, so FixedUpdate switches to homing and
            // the fall tweens no longer advance. With no party character, the drop keeps falling.
            if (_uzTweenVar.elapsed >= _uzTweenVar.duration)
            {
                Collision.SetEnable(true);

                // Characters with disabled collision carry a 500 penalty, so enabled characters
                // within that margin are preferred.
                var target = Controller.Party.GetCharacters().OrderBy(c => Vector3.Distance(c.transform.position, Tf.position) + (c.Collision.IsEnable() ? 0f : 500f)).FirstOrDefault();
                if (target != null)
                    SetTarget(target.transform, _defaultTargetSpeed);
            }
        }


        // 좌우 이동
        if (_xTweenVar.elapsed < _xTweenVar.duration)
        {
            var totalXVar = _xTweenVar.Update(Time.fixedDeltaTime, true);
            var xDelta = totalXVar - _prevXVar;
            _prevXVar = totalXVar;
            prevPosition.x += xDelta;
            prevPosition.x = Mathf.Clamp(prevPosition.x, -55, 55);
        }

        Tf.position = prevPosition;
        CollisionManager.SetPosition(Collision, prevPosition);
    }

    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);

        CommonUtil.PlayAudio(Sound, 1f);
    }
}
