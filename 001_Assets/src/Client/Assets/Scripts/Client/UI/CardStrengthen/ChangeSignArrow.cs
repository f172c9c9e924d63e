/*
 * Animates three arrow sprites in a repeating chase pattern while _isArrowActive is true. Play
 * resets the sprites and starts the loop unless one is already running. Stop or disabling the
 * object clears the flag, so the loop ends at its next check.
 */
using UnityEngine;
using System.Collections;

public class ChangeSignArrow : MonoBehaviour
{
    public UISprite Arrow1;
    public UISprite Arrow2;
    public UISprite Arrow3;
    
    private bool _isArrowActive;

    public void Initialize()
    {
        InitializeArrow();
    }
    
    public void Play()
    {
        if (_isArrowActive)
        {
            return;
        }

        InitializeArrow();
        
        StartCoroutine(ActivateArrow());
    }

    public void Stop()
    {
        _isArrowActive = false;
    }

    private void OnDisable()
    {
        // Clearing the flag lets Play start a fresh loop once the object is enabled again.
        _isArrowActive = false;
    }
    
    private void InitializeArrow()
    {
        Arrow1.spriteName = "Arrow_Step_0";
        Arrow2.spriteName = "Arrow_Step_0";
        Arrow3.spriteName = "Arrow_Step_0";
    }
    
    private IEnumerator ActivateArrow()
    {
        _isArrowActive = true;
        
        var step = 0;
        
        while (_isArrowActive)
        {
            // Each arrow lags the next by one step. Step 0 gives sprites 1, 2, 3 and step 1 gives
            // 0, 1, 2, with negative values clamped to 0. The pattern repeats every 5 steps, which
            // is 1.5 seconds.
            Arrow1.spriteName = string.Format("Arrow_Step_{0}", Mathf.Max(3 - (step + 2) % 5, 0));
            Arrow2.spriteName = string.Format("Arrow_Step_{0}", Mathf.Max(3 - (step + 1) % 5, 0));
            Arrow3.spriteName = string.Format("Arrow_Step_{0}", Mathf.Max(3 - (step + 0) % 5, 0));
            
            step = step < 4 ? step + 1 : 0;

            yield return new WaitForSeconds(0.300f);
        }

        _isArrowActive = false;
    }
}
