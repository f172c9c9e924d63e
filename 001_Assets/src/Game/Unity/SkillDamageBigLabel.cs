/*
 * Animates a damage number in three timed phases driven by elapsed time in Update, then despawns
 * itself into the InGamePrefab pool. In the appear phase the label rises by moveDistance while
 * shrinking and fading in. In the show phase it holds at the top and shakes the text sideways with
 * the background on. In the disappear phase it shrinks and fades out.
 */
using UnityEngine;
using Holoville.HOTween;
using PathologicalGames;

public class SkillDamageBigLabel : MonoBehaviour
{
    private Transform _tf;
    private tk2dTextMesh _text;
    private Transform _textTf;
    private GameObject _bg;

    private Vector3 _startPos;                   // 移動開始地点
    private float _appearDuration;               // 出現時間
    private float _disappearDuration;            // 消失時間
    private float _showDuration;                 // 文字の揺れ時間
    private float _moveDistance;                 // 移動距離
    private float _shakeDistance;                // 文字のブレ距離

    private float _elaspedTime;                  // 出現から失せるまでの経過時間

    private readonly TweenVar _tweenVar = new TweenVar(0.0f, 1.0f, 1.0f);

    protected void Awake()
    {
        _tf = transform;
        _text = Utility.FindChildComponent<tk2dTextMesh>(gameObject, "Text");
        _textTf = _text.transform;
        _bg = Utility.FindChild(gameObject, "Bg");
    }

    public void Init(float appearDuration, float disappearDuration, float showDuration, float moveDistance, float shakeDistance, int damage)
    {
        _tweenVar.Update(0f);

        // Init takes the current local position as the start and resets the clock, so the label
        // must be placed before Init is called.
        _startPos = _tf.localPosition;
        _appearDuration = appearDuration;
        _disappearDuration = disappearDuration;
        _showDuration = showDuration;
        _moveDistance = moveDistance;
        _shakeDistance = shakeDistance;

        _elaspedTime = 0.0f;

        _text.text = damage.ToString();
        _tweenVar.easeType = EaseType.EaseOutQuad;
        _text.color = Color.red;

        _bg.SetActive(false);
    }

    protected void Update()
    {
        _elaspedTime += Time.deltaTime;

        // Only y is driven from _startPos; x and z keep whatever the transform already has.
        Vector3 srcPos = _tf.localPosition;
        Vector3 srcTextPos = _textTf.localPosition;

        if (_elaspedTime < _appearDuration)
        {
            float t = _elaspedTime / _appearDuration;

            srcPos.y = _startPos.y + (_moveDistance * t);

            Color color = Color.red;
            color.a = 0.5f + (0.5f * t);
            _text.color = color;

            // Scale runs from 3 at t = 0 to 0.75 at t = 1; at t = 0.5 it is 1.875.
            _tf.localScale = Vector3.one * (3.0f + t * (0.75f - 3.0f));

            srcTextPos = Vector3.zero;
        }
        else if (_elaspedTime < _appearDuration + _showDuration)
        {
            float t = (_elaspedTime - _appearDuration) / _showDuration;

            // Folds t so the shake runs twice across the phase: t = 0.3 becomes 0.6 and t = 0.7
            // becomes 0.4.
            if (t >= 0.5f)
            {
                t = t * 2.0f - 1.0f;
            }
            else
            {
                t *= 2.0f;
            }

            srcPos.y = _startPos.y + _moveDistance;
            _tf.localScale = Vector3.one;
            _text.color = Color.white;

            // A triangle wave on x: 0 to -shake at 0.25, back to 0 at 0.5, +shake at 0.75 and 0
            // again at 1, so each cycle ends centered.
            if (t < 0.25f)
            {
                srcTextPos.x = -(t * 4.0f * _shakeDistance);
            }
            else if (t < 0.5f)
            {
                srcTextPos.x = -_shakeDistance + ((t * 4.0f - 1.0f) * _shakeDistance);
            }
            else if (t < 0.75f)
            {
                srcTextPos.x = ((t * 4.0f) - 2.0f) * _shakeDistance;
            }
            else
            {
                srcTextPos.x = _shakeDistance - ((t * 4.0f - 3.0f) * _shakeDistance);
            }

            _bg.SetActive(true);
        }
        else
        {
            float t = (_elaspedTime - _appearDuration - _showDuration) / _disappearDuration;

            srcPos.y = _startPos.y + _moveDistance;
            // Scale goes from 0.75 at t = 0 to 0.01 at t = 1, so it steps down from the show
            // phase's 1 when this phase begins.
            _tf.localScale = Vector3.one * (0.75f + (t * -0.74f));

            Color color = Color.white;
            color.a = 1f - t;
            _text.color = color;

            srcTextPos = Vector3.zero;

            _bg.SetActive(false);
        }

        _tf.localPosition = srcPos;
        _textTf.localPosition = srcTextPos;

        if (_elaspedTime >= _appearDuration + _showDuration + _disappearDuration)
        {
            PoolManager.Pools["InGamePrefab"].Despawn(_tf);
        }
    }
}
