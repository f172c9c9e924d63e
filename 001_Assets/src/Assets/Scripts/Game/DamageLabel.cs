/*
 * Animates one pooled damage number. Init picks a random direction whose spread depends on the
 * label's starting height. Each Update moves the label along that direction by the eased tween
 * value, fades it over the last quarter of its life, caps its height and despawns it to
 * "InGamePrefab" when done.
 */
using Holoville.HOTween;
using PathologicalGames;
using UnityEngine;

public class DamageLabel : MonoBehaviour
{
	private readonly TweenVar _tweenVar = new TweenVar(0, 1, 1, EaseType.EaseOutQuart);

	private Transform _tf;
	private tk2dTextMesh _text;
	private float _duration;
	private float _startPosX;
	private float _startPosY;
	private float _moveX;
	private float _moveY;

	protected void Awake()
	{
		_tf = transform;
		_text = GetComponent<tk2dTextMesh>();
	}

	public void Init(float duration, Vector2 moveRange, Color color, int number)
	{
		_tweenVar.Update(0);
		_duration = duration;
		
		_startPosX = _tf.localPosition.x;
		_startPosY = _tf.localPosition.y;

		// Start Y of -300 gives 0 and 420 gives 1; the ratio is clamped to 0.2. For example, a
		// start Y of 60 gives 0.5.
		float heightRatio = (_startPosY + 300f) / 720f;
		if (heightRatio < 0.2f)
			heightRatio = 0.2f;

		_moveY = Random.Range(moveRange.x, moveRange.y);
		// Lower labels get a wider range; a rise of 50 at ratio 0.5 gives a limit of 100.
		float limitMoveX = _moveY / heightRatio;
		_moveX = Random.Range(-limitMoveX * 0.8f, limitMoveX * 0.8f);
		// Y is recomputed so (x, y/1.5) lies on a circle of radius limit; with limit 100 and x 60,
		// y = 80 × 1.5 = 120.
		_moveY = Mathf.Pow(limitMoveX*limitMoveX- _moveX* _moveX, 0.5f) * 1.5f;
		_text.text = number.ToString();
		if (number > 0)
			_text.text = "+" + _text.text;
		_text.color = color;
	}

	public void Update()
	{
		float a = _tweenVar.Update(Time.deltaTime / _duration);
		float p = _tweenVar.elapsed / _tweenVar.duration;
		// fade out
		if (p >= 0.75f)
		{
			// p from 0.75 to 1 maps alpha from 1 to 0.
			float p2 = (p - 0.75f) *4;
			var color = _text.color;
			color.a = 1 - p2;
			_text.color = color;
		}

		var localPosition = _tf.localPosition;
		
		localPosition.x = _startPosX + _moveX * a;

		localPosition.y = _startPosY + _moveY * a;


		// The height is capped at 345 even while the tween is still rising.
		if (localPosition.y > 345)
		{
			localPosition.y = 345;
		}

		_tf.localPosition = localPosition;

		if (p >= 1f)
		{
			PoolManager.Pools["InGamePrefab"].Despawn(_tf);
		}
	}
}
