/// <summary>
/// Produces a ping-pong value between 0 and 1. Update adds the elapsed time, flips Phase once more
/// than phaseTime has accumulated and resets the time to 0, dropping any overshoot. Location rises
/// in phase 0 and falls in phase 1, and Update returns true only on a call that flips the phase.
/// </summary>
public class BlinkTimer
{
    private readonly float _phaseTime;
    private readonly float _phaseTimeInv;
    private int _phase;
    private float _time;
    private float _location;

    public BlinkTimer(float phaseTime)
    {
        this._phaseTime = phaseTime;
        this._phaseTimeInv = 1.0f/phaseTime;
    }

    public int Phase
    {
        get { return this._phase; }
    }

    public float Location
    {
        get { return this._location; }
    }

    public bool Update(float time)
    {
        this._time += time;
        bool changePhase;
        if (this._time > this._phaseTime)
        {
            this._phase = 1 - this._phase;
            this._time = 0;
            changePhase = true;
        }
        else
            changePhase = false;

        this._location = this._phase == 0 ? this._time * this._phaseTimeInv : 1 - this._time * this._phaseTimeInv;
        return changePhase;
    }
}
