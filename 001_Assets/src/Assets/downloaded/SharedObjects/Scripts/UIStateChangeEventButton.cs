/*
 * A UIButton that reports each actual state change through OnStateChange, after running OnInit
 * lazily the first time SetState is called and updating its color.
 */
using UnityEngine;

public class UIStateChangeEventButton : UIButton
{
    public delegate void StateChangeEvent(UIButtonColor.State state);

    public StateChangeEvent OnStateChange;

    public override void SetState(UIButtonColor.State state, bool instant)
    {
        if (!mInitDone)
        {
            mInitDone = true;
            OnInit();
        }

        if (mState != state)
        {
            mState = state;
            UpdateColor(instant);
            if (OnStateChange != null)
                OnStateChange(state);
        }
    }
}
