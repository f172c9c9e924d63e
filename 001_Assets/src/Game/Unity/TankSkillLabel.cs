/*
 * Builds one alpha fade per widget in Awake while alpha is 1, completes it at once and zeroes
 * alpha so both start hidden. Show sets the text and restarts both tweens to flash them again.
 */
using UnityEngine;
using Holoville.HOTween;

public class TankSkillLabel : MonoBehaviour
{
	public UISprite Sprite;
	public UILabel Label;

	private IHOTweenComponent _spriteTweener;
	private IHOTweenComponent _labelTweener;

    public void Awake()
	{
		Sprite.alpha = 1.0f;
		_spriteTweener = TweenUtility.TweenTo(Sprite, "alpha", 0.0f, 0.5f, false, 2.5f, 1, LoopType.Restart, false, EaseType.Linear, false, false, false, false, null, null);
		_spriteTweener.Complete();
		Sprite.alpha = 0.0f;
		
		Label.alpha = 1.0f;
		_labelTweener = TweenUtility.TweenTo(Label, "alpha", 0.0f, 0.5f, false, 2.5f, 1, LoopType.Restart, false, EaseType.Linear, false, false, false, false, null, null);
		_labelTweener.Complete();
		Label.alpha = 0.0f;
	}

	public void Show(string text)
	{
		_spriteTweener.Restart();
		
		Label.text = text;
		_labelTweener.Restart();
	}
}
