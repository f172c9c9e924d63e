/*
 * Builds and plays a skill cut-in. ProcessInit loads the character's front model and fills the
 * comment text from the character table. It places the character, comment and background on the
 * side opposite their direction of travel, prepares six reusable tweens, then hides the object
 * again. Play restarts all six, so ProcessInit must finish first. isLeft sets travel toward +x
 * when true and -x otherwise, and mirrors the background.
 */
using UnityEngine;
using System.Collections;
using GameCommon.Data;

using Holoville.HOTween;

public class SkillUseCutScene : MonoBehaviour
{
	public SkillUseAccessor Accessor;

	bool _isLeft;

	IHOTweenComponent _characterSeq;
	IHOTweenComponent _characterAlphaTween;
	IHOTweenComponent _bgSeq;
	IHOTweenComponent _bgAlphaTween;
	IHOTweenComponent _commentSeq;
	IHOTweenComponent _commentAlphaTween;

	public IEnumerator ProcessInit(int id, string skillName, bool isLeft)
	{
		_isLeft = isLeft;

		// Unity's == treats a destroyed object as null, so this check, and the one after the model
		// load, stops the coroutine if the object was destroyed.
		if (gameObject == null)
			yield break;

		Utility.SetLocalPositionY(transform, -720f);

        // UI fit
        var uiFit = UiUtility.GetUiFitInfo();
        // Scale is BaseHeight / AffectedHeight; e.g. 720 / 900 gives 0.8.
        Vector3 uiFitScale = Vector3.one * (uiFit.BaseHeight / (float)uiFit.AffectedHeight);
        transform.localScale = uiFitScale;

		gameObject.SetActive(true);

		var charRequest = new ResourceRequest<SkeletonDataAsset>() { Id = id };
		yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(charRequest));
		
		if (gameObject == null)
			yield break;

		float moveDir = _isLeft ? 1 : -1;

		Character cd = Character.Table[id];

		// Character
		Accessor.Character.SetData(charRequest.Result);
		Accessor.Comment.text = string.IsNullOrEmpty(cd.SkillCutSceneComment) ? skillName : cd.SkillCutSceneComment;
		Accessor.Bg.transform.localRotation = _isLeft ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;

		Bounds bound = Accessor.Character.GetBounds();
		// The max corner of the model bounds is used as its size, and is scaled by
		// SkillCutSceneScale only when that value is positive.
		Vector3 scale = bound.max;
		if (cd.SkillCutSceneScale > 0)
		{
			Accessor.Character.transform.localScale = cd.SkillCutSceneScale * Vector3.one;
			scale = scale * cd.SkillCutSceneScale;
		}

		float commentTopPosY = Accessor.Comment.transform.localPosition.y + Accessor.Comment_Bg.height * 0.5f;
		// Centers the character half its height below the comment's top edge. E.g. comment y 0
		// with background height 100 gives a top of 50, and a height of 400 puts the character at
		// -150 plus SkillCutScenePosDelta.
		float characterPosY = commentTopPosY - scale.y * 0.5f + cd.SkillCutScenePosDelta;
		Utility.SetLocalPositionXY(Accessor.Character.transform, scale.x * -moveDir, characterPosY);
		Accessor.Character.alpha = 1;
		
		// Comment
		Utility.SetLocalPositionX(Accessor.Comment.transform, Accessor.Comment_Bg.width * 0.5f * -moveDir);
		Accessor.Comment.alpha = 1;

		// Bg
		Utility.SetLocalPositionX(Accessor.Bg.transform, Accessor.Bg.width * 0.5f * -moveDir);
		Accessor.Bg.alpha = 1;

		// Character
		UISpine character = Accessor.Character;
		// Example: scale.x 200 and comment background width 600 give (200 + 300) / 400 = 1.25, so
		// the first move's offset is 400 * 1.25 = 500 along moveDir.
		float charMoveRate = (scale.x + Accessor.Comment_Bg.width * 0.5f) / (scale.x * 2f);
		_characterSeq = MakeAnimationTween(character.transform, scale.x * 2f, 0, charMoveRate, 0.4f, 1f, 0.8f, moveDir);
		_characterAlphaTween = MakeAlphaTween(character, 0.5f);

		// Bg
		UISprite bg = Accessor.Bg;
		// Start delays of 0, 0.05 and 0.08 seconds stagger the character, background and comment.
		_bgSeq = MakeAnimationTween(bg.transform, Accessor.Bg.width, 0.05f, 0.9f, 0.3f, 0.1f, 0.6f, moveDir);
		_bgAlphaTween = MakeAlphaTween(bg, 0.4f);

		// Comment
		UILabel label = Accessor.Comment;
		_commentSeq = MakeAnimationTween(label.transform, Accessor.Comment_Bg.width, 0.08f, 1, 0.4f, 1, 0.8f, moveDir);
		_commentAlphaTween = MakeAlphaTween(label, 0.5f);

		gameObject.SetActive(false);
	}

	static Sequence MakeAnimationTween(Transform tf, float width, float interval, float moveRate1, float duration1, 
		float moveRate2, float duration2, float moveDir)
	{
		// AutoKill(false) keeps the sequence alive after it finishes so Play can restart it, and
		// the update type keeps it running whatever Time.timeScale is.
		Sequence seq = new Sequence(new SequenceParms()
			.AutoKill(false)
			.UpdateType(UpdateType.TimeScaleIndependentUpdate));

		seq.AppendInterval(interval);
		// An ease-out move comes first, then an ease-in move, each along x with an offset of
		// moveDir * width * rate.
		seq.Append(TweenUtility.TweenTo(tf, "localPosition", Vector3.right * moveDir * width * moveRate1, duration1, true, 0, 1, LoopType.Restart, true, EaseType.EaseOutExpo, false));
		seq.Append(TweenUtility.TweenTo(tf, "localPosition", Vector3.right * moveDir * width * moveRate2, duration2, true, 0, 1, LoopType.Restart, true, EaseType.EaseInExpo, false));

		return seq;
	}

	static Tweener MakeAlphaTween(UIWidget widget, float duration)
	{
		// Fades the widget's alpha to 0 over duration.
		return TweenUtility.TweenTo(widget, "alpha", 0f, duration, false, 0.5f);
	}

	public void Play()
	{
		_characterSeq.Restart();
		_characterAlphaTween.Restart();
		_bgSeq.Restart();
		_bgAlphaTween.Restart();
		_commentSeq.Restart();
		_commentAlphaTween.Restart();
	}
}
