/*
 * Shows a stack counter, a progress bar and a power bonus, with two timed highlight states. Each
 * Refresh call rewrites the texts and progress. After the first call, a tier change starts a
 * 2-second tier-up banner; otherwise a count change starts a 0.6-second emphasised style. Update
 * counts both timers down and restores the normal look when a timer reaches zero. The -1 sentinels
 * make the first Refresh record the tier without animating.
 */
using UnityEngine;
using Holoville.HOTween;
using Core.Utility;

public class EndlessPowerUpBar : MonoBehaviour
{
    public EndlessPowerUpBarAccessor Accessor;

    /// <summary>
    /// Null means no effect is running; a number is the seconds left.
    /// </summary>
    private float? _powerUpTime = null;
    private float? _tierUpTime = null;
    
    /// <summary>
    /// -1 until the first Refresh, which suppresses the effects on that call.
    /// </summary>
    private int _currentTier = -1;
    private int _currentCount = -1;

    private void Update()
    {
        if (_powerUpTime != null && _powerUpTime > 0f)
        {
            // Each frame subtracts Time.fixedDeltaTime. The check below then fires in the same
            // frame that the value reaches zero or less.
            _powerUpTime -= Time.fixedDeltaTime;
        }

        if (_powerUpTime != null && _powerUpTime <= 0f)
        {
            // Setting the timer to null makes this restore block run once per effect.
            _powerUpTime = null;
            
			// Restores the values that Refresh's count-change branch set.
			Accessor.StackProgress_StackLabelCurrent.fontSize = 28;
			Accessor.StackProgress_StackLabelCurrent.color = new Color(1f, 1f, 1f);
			Accessor.StackProgress_StackLabelCurrent.effectDistance = new Vector2(1f, 1f);
			Accessor.StackProgress_StackLabelCurrent.effectColor = new Color(0.227f, 0.035f, 0.035f, 0.6f);

			Accessor.StackProgress_StackLabelMax.effectStyle = UILabel.Effect.None;
			Accessor.StackProgress_StackLabelMax.color = new Color(1f, 1f, 1f);
			
			Accessor.StackProgress_Foreground.spriteName = "ProgressBar_Star_02";
			Accessor.StarImage.spriteName = "Icon_Star_01";
        }
        
        if (_tierUpTime != null && _tierUpTime > 0f)
        {
            _tierUpTime -= Time.fixedDeltaTime;
        }

        if (_tierUpTime != null && _tierUpTime <= 0f)
        {
            _tierUpTime = null;
            
            // Undoes the tier-up layout. The banner label takes the current power text.
            Accessor.Background.width = 277;
        	Accessor.Background.spriteName = "Bg_StarPoint_01";
			Accessor.StarImage.spriteName = "Icon_Star_01";
			Accessor.TierUp_Label.text = Accessor.PowerLabel.text;
			
			Accessor.TierUp.SetActive(false);
			Accessor.StarEffect.gameObject.SetActive(false);
			Accessor.PowerLabel.gameObject.SetActive(true);
			Accessor.PowerDesc.gameObject.SetActive(true);

			// Scales the star effect back from the 1.45 that a tier-up set.
			TweenUtility.TweenTo(Accessor.StarEffect.transform, "localScale", new Vector3(1f, 1f));
		}
    }

	public void Refresh(int tier, float power, int count, int countMax)
	{
		Accessor.StackProgress_StackLabelCurrent.text = string.Format("{0}", count);
		Accessor.StackProgress_StackLabelMax.text = string.Format("/            {0}", countMax);
		
		// For example, count 3 with countMax 10 gives 0.3.
		Accessor.StackProgress.value = (float)count / (float)countMax;
		Accessor.PowerLabel.text = string.Format("+ {0}", power);

		if(_currentTier != -1)
		{
		    // In a single call, a tier change takes priority over a count change.
		    if (_currentTier != tier)
		    {
                // Update hides the banner after 2 seconds.
                _tierUpTime = 2f;
        		        		
        		Accessor.Background.width = 638;
        		Accessor.Background.spriteName = "Bg_StarPoint_02";
				Accessor.StarImage.spriteName = "Icon_Star_03";
                Accessor.TierUp_Label.text = Nls.Format("공격력 + {0}", power);
				
				Accessor.TierUp.SetActive(true);
				Accessor.StarEffect.gameObject.SetActive(true);
				Accessor.PowerLabel.gameObject.SetActive(false);
				Accessor.PowerDesc.gameObject.SetActive(false);
				
				TweenUtility.TweenTo(Accessor.StarEffect.transform, "localScale", new Vector3(1.45f, 1.45f));
		    }
		    else if (_currentCount != count)
		    {
		        _currentCount = count;
        		
                // Update restores the normal style after 0.6 seconds.
                _powerUpTime = 0.6f;
        		
				Accessor.StackProgress_StackLabelCurrent.fontSize = 38;
				Accessor.StackProgress_StackLabelCurrent.color = new Color(0.45f, 0f, 0f);
				Accessor.StackProgress_StackLabelCurrent.effectDistance = new Vector2(2f, 2f);
				Accessor.StackProgress_StackLabelCurrent.effectColor = new Color(1f, 0.82f, 0.0666f, 0.392f);

				Accessor.StackProgress_StackLabelMax.effectStyle = UILabel.Effect.Outline8;
				Accessor.StackProgress_StackLabelMax.color = new Color(0.45f, 0f, 0f);

				Accessor.StackProgress_Foreground.spriteName = "ProgressBar_Star_03";
				Accessor.StarImage.spriteName = "Icon_Star_02";
		    }
		}
		
		// The tier is stored on every call, including the first.
		_currentTier = tier;
	}
}
