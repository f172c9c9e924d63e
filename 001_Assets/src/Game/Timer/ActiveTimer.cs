using UnityEngine;

// Which clock a timer reads: frame time, fixed-step time (both follow Time.timeScale) or real time.
public enum TimerUpdateType
{
    Update,
    FixedUpdate,
    IndependentUpdate,
}

// A timer that is Active for DurationTime seconds after Start, on the clock of its update type.
public class ActiveTimer
{
    readonly TimerUpdateType _updateType;
    float _startTime;
    float _duration;
    bool _running;

    public ActiveTimer(TimerUpdateType updateType)
    {
        _updateType = updateType;
    }

    public ActiveTimer(TimerUpdateType updateType, float duration)
        : this(updateType)
    {
        Start(duration);
    }

    internal static float GetTime(TimerUpdateType updateType)
    {
        switch (updateType)
        {
            case TimerUpdateType.FixedUpdate: return Time.fixedTime;
            case TimerUpdateType.IndependentUpdate: return Time.realtimeSinceStartup;
            default: return Time.time;
        }
    }

    public void Start(float duration)
    {
        _startTime = GetTime(_updateType);
        _duration = Mathf.Max(0f, duration);
        _running = true;
    }

    public void Stop()
    {
        _running = false;
    }

    public bool Active
    {
        get { return _running && ElapsedTime < _duration; }
    }

    public float DurationTime
    {
        get { return _duration; }
    }

    // Time since Start; it goes on past DurationTime.
    public float ElapsedTime
    {
        get { return GetTime(_updateType) - _startTime; }
    }

    public float RemainTime
    {
        get { return Active ? _duration - ElapsedTime : 0f; }
    }
}
