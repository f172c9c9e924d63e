/*
 * Wait coroutines on three clocks: scaled frame time, fixed-step time that advances per physics
 * update, and real time that ignores Time.timeScale. In the overloads that take a condition, the
 * condition is a keep-waiting test checked only after each yield, and the wait ends early as soon
 * as it returns false.
 */
using System.Collections;
using UnityEngine;
using System;

public static class CoroutineUtil
{
    /// <summary>
    /// Every fixed-update wait yields this one shared instance, so no new object is allocated per
    /// step.
    /// </summary>
    public static WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();

    public static IEnumerator WaitForSeconds(float seconds, Func<bool> cancelCondition)
    {
        var endTime = Time.time + seconds;
        while (Time.time < endTime)
        {
            yield return null;
            if (!cancelCondition())
            {
                yield break;
            }
        }
    }

    public static IEnumerator WaitForSecondsOnFixedUpdate(float seconds)
    {
        // For example, seconds = 0.1 with a 0.02 fixed step waits about five fixed updates.
        var endTime = Time.fixedTime + seconds;
        while (Time.fixedTime < endTime)
        {
            yield return WaitForFixedUpdate;
        }
    }

    public static IEnumerator WaitForSecondsOnFixedUpdate(float seconds, Func<bool> cancelCondition)
    {
        var endTime = Time.fixedTime + seconds;
        while (Time.fixedTime < endTime)
        {
            yield return WaitForFixedUpdate;
            if (!cancelCondition())
            {
                yield break;
            }
        }
    }

    public static IEnumerator WaitForSecondsOnIndependentTimeScale(float seconds)
    {
        var endtime = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < endtime)
        {
            yield return null;
        }
    }

    public static IEnumerator WaitForSecondsOnIndependentTimeScale(float seconds, Func<bool> cancleCondition)
    {
        var endtime = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < endtime)
        {
            yield return null;
            if (!cancleCondition())
            {
                yield break;
            }
        }
    }
}
