/*
 * Builds a horizontal row of page indicators from a template under a placeholder, then marks one
 * as current and dims or restores single ones. SetSize must run first: until it does, SetCurrent
 * returns at once and SetEnable has no list to index.
 */
using System.Collections.Generic;
using Core.Utility;
using UnityEngine;

/// <summary>
/// 分页的装定器
/// </summary>
public class PageIndicatorControl : MonoBehaviour
{
	public GameObject IndicatorPlaceholder;
	public GameObject IndicatorTemplate;
	public float IndicatorMargin;
	
	private List<GameObject> _indicators;
	
	public void SetSize(int size)
	{
		if (IndicatorTemplate != null)
		{
			// Rebuilds only when the count changes, so calling again with the same size keeps the
			// existing indicators and their sprite and alpha state.
			if (_indicators == null || _indicators.Count != size)
			{
				// Clear
				Utility.DestroyChildAll(IndicatorPlaceholder);
				
				// Create
				_indicators = new List<GameObject>();
				// Centres the row on zero: with size 3 and margin 20 the positions are -20, 0 and
				// 20.
				float x = -IndicatorMargin * .5f * (size - 1);
				for (int i = 0; i < size; ++ i)
				{
					GameObject g = NGUITools.AddChild(IndicatorPlaceholder, IndicatorTemplate);
					g.SetActive(true);
					g.transform.localPosition = new Vector3(x, 0, 0);
					
					UISprite sprite = g.GetComponent<UISprite>();
					UILabel label = sprite.FindChildComponent<UILabel>("Label");
					if (label != null)
					{
						// Labels are one-based, so index 0 shows "1".
						label.text = (i + 1).ToInvariantString();
					}
					_indicators.Add(g);
					
					x += IndicatorMargin;
				}
			}
		}
	}
	
	public void SetCurrent(int indicatorIndex)
	{
		if (_indicators == null)
			return;
		
		for (int i = 0; i < _indicators.Count; ++ i)
		{
			UISprite sprite = _indicators[i].GetComponent<UISprite>();
			UILabel label = _indicators[i].FindChildComponent<UILabel>("Label");
			if (i == indicatorIndex)
			{
				sprite.spriteName = "PagingDot_Select";
				if (label != null)
					label.gameObject.SetActive(true);
			}
			else
			{
				sprite.spriteName = "PagingDot_Normal";
				if (label != null)
					label.gameObject.SetActive(false);
			}
		}
	}
	
	public void SetEnable(int indicatorIndex, bool isActive)
	{
		// Disabled indicators stay visible at alpha 0.39 instead of being hidden.
		_indicators[indicatorIndex].GetComponent<UISprite>().alpha = isActive ? 1.0f : 0.39f;
	}
}
