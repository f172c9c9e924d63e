/*
 * Calls an optional callback at a fixed interval for a set duration, then calls an end callback
 * once; nothing runs until Init creates both timers.
 */
using System;
using UnityEngine;

public class TimerCallbackComponent : MonoBehaviour
{
    private ActiveTimer _timer;
    private Action _updateFunc;
    private ActiveTimer _updateTimer;
    private float _updateInterval;
    private Action _endFunc;

    public void Init(float duration, Action updateFunc, float updateInterval, Action endFunc)
    {
        _timer = new ActiveTimer(TimerUpdateType.Update, duration);
        _updateFunc = updateFunc;
        _updateTimer = new ActiveTimer(TimerUpdateType.Update);
        _updateInterval = updateInterval;
        _endFunc = endFunc;
    }

    protected void Update()
    {
        if (_timer == null)
        {
            return ;
        }

        if (_updateFunc != null && !_updateTimer.Active)
        {
            // This fires on the first Update after Init, then each time the interval timer is no
            // longer active.
            _updateFunc();
            _updateTimer.Start(_updateInterval);
        }

        if (!_timer.Active)
        {
            // The fields are cleared before endFunc runs, so a call to Init from inside endFunc is
            // kept.
            var endFunc = _endFunc;

            _timer = null;
            _updateFunc = null;
            _endFunc = null;

            if (endFunc != null)
                endFunc();
        }
    }
}
