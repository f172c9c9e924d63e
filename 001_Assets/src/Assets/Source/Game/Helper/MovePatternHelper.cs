using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public static class MovePatternHelper
{
    public static void StartMovePattern(MonoBehaviour owner, string pattern, System.Action<Vector3> updateAction)
    {
        if (string.IsNullOrEmpty(pattern))
            return;

        var movePatternSequence = MonsterMovePatternDescriptor.GetDescriptor(pattern);
        if (movePatternSequence == null)
            return;

        owner.StartCoroutine(ProcessMovePattern(owner, movePatternSequence, updateAction));
    }

    static IEnumerator ProcessMovePattern(MonoBehaviour owner, MonsterMovePatternStyleDesc movePatternSequence, 
        System.Action<Vector3> updateAction)
    {
        var loops = movePatternSequence.Loops;
        while (loops != 0)
        {
            for (var patternIndex = 0; patternIndex < movePatternSequence.Sequence.Length; ++patternIndex)
            {
                var detail = movePatternSequence.Sequence[patternIndex];
                if (!string.IsNullOrEmpty(detail.Pattern))
                {
                    var desc = MonsterMovePatternDescriptor.GetDescriptor(detail.Pattern);
                    yield return owner.StartCoroutine(ProcessMovePattern(owner, desc, updateAction));
                }
                else
                {
                    yield return owner.StartCoroutine(ProcessMoveDetailPattern(detail, updateAction));
                }
            }

            if (loops > 0)
                --loops;
        }
    }

    static IEnumerator ProcessMoveDetailPattern(MonsterMovePatternDetailDesc desc, System.Action<Vector3> updateAction)
    {
        if (desc == null || desc.Path == null || desc.Path.Length == 0)
            yield break;

        var totalDistance = 0.0f;
        var lastPath = Vector3.zero;
        for (var pathIndex = 0; pathIndex < desc.Path.Length; ++pathIndex)
        {
            var p = desc.Path[pathIndex];
            totalDistance += Vector3.Distance(p, lastPath);
            lastPath = p;
        }

        var loops = desc.Loops;
        while (loops != 0)
        {
            var currentMoveVector = desc.Path[0];
            var accumDistance = desc.Path[0].magnitude;
            var pathIndex = 0;

            var progressTime = 0.0f;
            var unitTime = (totalDistance > 0) ? desc.Time * currentMoveVector.magnitude / totalDistance : 0.0f;
            var nextTime = (totalDistance > 0) ? desc.Time * accumDistance / totalDistance : 0.0f;

            while (pathIndex < desc.Path.Length && progressTime < desc.Time)
            {
                yield return CoroutineUtil.WaitForFixedUpdate;

                // 다음으로..
                if (nextTime <= progressTime && pathIndex + 1 < desc.Path.Length)
                {
                    currentMoveVector = desc.Path[pathIndex + 1] - desc.Path[pathIndex];
                    accumDistance += currentMoveVector.magnitude;
                    unitTime = (totalDistance > 0) ? desc.Time * currentMoveVector.magnitude / totalDistance : 0.0f;
                    nextTime = (totalDistance > 0) ? desc.Time * accumDistance / totalDistance : 0.0f;
                    ++pathIndex;
                }
					
                var deltaTime = Time.fixedDeltaTime;
                if (unitTime > 0.0f)
                {
                    updateAction(currentMoveVector * deltaTime / unitTime);
                }
                progressTime += deltaTime;
            }

            if (loops > 0)
                --loops;
        }
    }
}
