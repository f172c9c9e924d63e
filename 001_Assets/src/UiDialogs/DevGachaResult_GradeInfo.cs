/*
 * Shows one grade's stars and that grade's share of the total, as a percentage plus a count/total
 * line. Each count setter refreshes the label, so the final text is correct whichever setter runs
 * last.
 */
using UnityEngine;

public class DevGachaResult_GradeInfo : MonoBehaviour
{
	public GameObject[] Stars;
	public UILabel PercentageLabel;
	private int _characterCount = 0;
	private int _totalCharacterCount = 1;

	public int Grade
	{
		set
		{
			for (int i = 0; i < Stars.Length; ++i)
			{
				Stars[i].SetActive(i < value);
			}
		}
	}

	public int TotalCharacterCount
	{
		set
		{
			// The total is clamped to at least 1 so the division never divides by zero. For
			// example, 2 of 8 gives 0.25, which P formats as 25.00 percent.
			_totalCharacterCount = Mathf.Max(1, value);
			UpdatePercentage();
		}
	}

	public int CharacterCount
	{
		set
		{
			_characterCount = Mathf.Max(0, value);
			UpdatePercentage();
		}
	}

	private void UpdatePercentage()
	{
		PercentageLabel.text = string.Format("[000000]{0:P}[-]\n[555555]{1}/{2}[-]",
			(float)_characterCount / _totalCharacterCount,
			_characterCount,
			_totalCharacterCount);
	}
}
