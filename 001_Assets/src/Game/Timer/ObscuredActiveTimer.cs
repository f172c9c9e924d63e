/*
 * Works like ActiveTimer, reading the same clock through ActiveTimer.GetTime. The start time and
 * duration are held as ObscuredFloat values, so they are not kept as plain floats in memory. It is
 * inactive once stopped, or once the elapsed time reaches the duration.
 */
using CodeStage.AntiCheat.ObscuredTypes;

// ActiveTimer that keeps its start and duration obscured from memory editors (skill cool-downs).
public class ObscuredActiveTimer
{
    readonly TimerUpdateType _updateType;
    ObscuredFloat _startTime;
    ObscuredFloat _duration;
    bool _running;

    public ObscuredActiveTimer(TimerUpdateType updateType)
    {
        _updateType = updateType;
    }

    public void Start(float duration)
    {
        _startTime = ActiveTimer.GetTime(_updateType);
        // A zero or negative duration is stored as 0, so the timer is inactive immediately after
        // Start.
        _duration = duration > 0f ? duration : 0f;
        _running = true;
    }

    public void Stop()
    {
        _running = false;
    }

    public bool Active
    {
        // Before any Start, _running is false, so the timer is inactive.
        get { return _running && ElapsedTime < _duration; }
    }

    float ElapsedTime
    {
        get { return ActiveTimer.GetTime(_updateType) - _startTime; }
    }

    public float RemainTime
    {
        // Stops at 0 instead of going negative once the duration has passed or the timer is
        // stopped.
        get { return Active ? _duration - ElapsedTime : 0f; }
    }
}
