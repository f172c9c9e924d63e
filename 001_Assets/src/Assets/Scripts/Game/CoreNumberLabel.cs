/*
 * Animates one pooled floating number label. Init records the start position with a small random
 * horizontal jitter, picks a random rise height and sets the text and colour. Each Update advances
 * the tween by frame time divided by the duration, then scales and lifts the label. When a final
 * number is given, Update also counts the shown value toward it and blends the colour. The label
 * fades over the last tenth of its life and is despawned to the "InGamePrefab" pool at the end, so
 * Init must run on every reuse.
 */
using Holoville.HOTween;
using PathologicalGames;
using UnityEngine;

public class CoreNumberLabel : MonoBehaviour
{
	private readonly TweenVar _tweenVar = new TweenVar(0, 1, 1, EaseType.EaseOutExpo);

	private Transform _tf;
	private tk2dTextMesh _text;
	private float _exposeTime;
	private float _scale;
	private float _startPosX;
	private float _startPosY;
	private float _moveY;
	private Color _color;

	private int _number;
	private int? _finalNumber;

	protected void Awake()
	{
		_tf = transform;
		_text = GetComponent<tk2dTextMesh>();
	}
	
	public void Init(float duration, float scale, Vector2 moveRange, Color color, int number, int? finalNumber = null)
	{
		_tweenVar.Update(0);
		
		_exposeTime = duration;
		_scale = scale;

		_startPosY = _tf.localPosition.y;
		// Unity's integer Random.Range excludes its upper bound, so the jitter is a whole number
		// from -15 to 14.
		_startPosX = _tf.localPosition.x + Random.Range(-15, 15);
		_moveY = Random.Range(moveRange.x, moveRange.y);  

		_text.text = number.ToString();
		// Positive values get a "+", negatives already carry "-", and zero shows as "0".
		if (number > 0)
			_text.text = "+" + _text.text;

		_color = color;
		_text.color = color;

		_number = number;
		_finalNumber = finalNumber;
	}

	protected void Update()
	{
		// a is the eased output that drives scale and rise; p is linear progress from 0 to 1 that
		// times the zoom, colour and fade phases.
		float a = _tweenVar.Update(Time.deltaTime/_exposeTime);
		float p = _tweenVar.elapsed/_tweenVar.duration;
		
		float s;
		if (_finalNumber != null)
		{
			const float zoomDuration = 0.3f;
			// The zoom and the count finish at 30% of the lifetime; for example p = 0.15 gives
			// zoomP = 0.5.
			float zoomP = Mathf.Min(p/zoomDuration, 1);
			// A falling value grows to 1.5 × scale and a rising or equal one to 0.75 × scale; with
			// scale 2 these are 3 and 1.5.
			if (_finalNumber.Value < _number)
				s = 1 + (_scale*1.5f - 1)*zoomP;
			else
				s = 1 + (_scale*.75f - 1)*zoomP;
			
			const float colorDuration = 0.6f;
			float colorP = Mathf.Min(p/colorDuration, 1);
			
			// FloorToInt rounds down, so counting from 10 to 4 at zoomP 0.5 shows 7, and -3.5
			// shows -4.
			float num = _number + (_finalNumber.Value - _number)*zoomP;
			string numberText = Mathf.FloorToInt(num).ToString();
			if (num > 0)
				numberText = "+" + numberText;

			_text.text = numberText;

			Color toColor;
			// The target colour is white when the final value is zero, yellow when it rose and red
			// otherwise, which includes equal values.
			if (_finalNumber == 0)
				toColor = Color.white;
			else if (_finalNumber > _number)
				toColor = Color.yellow;
			else
				toColor = Color.red;

			// The current alpha is kept so this blend does not undo the fade applied below.
			_text.color = new Color(_color.r + (toColor.r - _color.r)*colorP,
									_color.g + (toColor.g - _color.g)*colorP,
									_color.b + (toColor.b - _color.b)*colorP,
									_text.color.a);
		}
		else
			s = 1 + (_scale - 1)*a;

		_tf.localScale = Vector3.one*s;

		// fade out
		if (p >= 0.9f)
		{
			// p from 0.9 to 1 maps alpha from 1 to 0; p = 0.95 gives alpha 0.5.
			float p2 = (p - 0.9f) * 10;
			var color = _text.color;
			color.a = 1 - p2;
			_text.color = color;
		}

		var localPosition = _tf.localPosition;
		localPosition.y = _startPosY + _moveY*a;
		// X is rewritten to the jittered start every frame, so only Y moves.
		localPosition.x = _startPosX;

		_tf.localPosition = localPosition;

		if (p >= 1.0f)
		{
			PoolManager.Pools["InGamePrefab"].Despawn(_tf);
		}
	}
}
