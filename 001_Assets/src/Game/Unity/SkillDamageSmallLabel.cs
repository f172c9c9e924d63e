/*
 * Animates a damage number with two text meshes across three timed phases, then despawns into the
 * InGamePrefab pool once their total has elapsed. In the into phase only AppearLabel is visible,
 * rising by intoDistance on an ease-out curve while shrinking. In the show phase ShowLabel takes
 * over, rises linearly by showDistance and shakes once. The out phase eases over outDistance while
 * fading. _tweenVar serves as an easing evaluator: its easeType is set just before each Update(t).
 */
using UnityEngine;
using Holoville.HOTween;
using PathologicalGames;

public class SkillDamageSmallLabel : MonoBehaviour
{
    private Transform _tf;
    private tk2dTextMesh _appearText;
    private GameObject _appearTextGo;
    private Transform _appearTextTf;

    private tk2dTextMesh _showText;
    private GameObject _showTextGo;
    private Transform _showTextTf;

    private Vector3 _startPos;                      // 移動開始地点
    private float _intoDuration;                    // 入りの時間
    private float _showDuration;                    // 表示時間
    private float _outDuration;                     // 出の時間
    private float _intoDistance;                    // 入りの距離
    private float _showDistance;                    // 表示距離
    private float _outDistance;                     // 出の距離

    private float _elaspedTime;                     // 出現から失せるまでの経過時間

    private readonly TweenVar _tweenVar = new TweenVar(0.0f, 1.0f, 1.0f);

    protected void Awake()
    {
        _tf = transform;
        _appearText = Utility.FindChildComponent<tk2dTextMesh>(gameObject, "AppearLabel");
        _appearTextGo = _appearText.gameObject;
        _appearTextTf = _appearText.transform;

        _showText = Utility.FindChildComponent<tk2dTextMesh>(gameObject, "ShowLabel");
        _showTextGo = _showText.gameObject;
        _showTextTf = _showText.transform;
    }

    public void Init(float intoDuration,
                     float showDuration, 
                     float outDuration, 
                     float intoDistance, 
                     float showDistance, 
                     float outDistance, 
                     int damage)
    {
        _tweenVar.Update(0f);

        // The current local position becomes the base for all three rises, so the label must be
        // placed before Init.
        _startPos = _tf.localPosition;

        _intoDuration = intoDuration;
        _showDuration = showDuration;
        _outDuration = outDuration;

        _intoDistance = intoDistance;
        _showDistance = showDistance;
        _outDistance = outDistance;

        _appearText.text = damage.ToString();
        _showText.text = damage.ToString();

        _appearTextGo.SetActive(true);
        _showTextGo.SetActive(false);

        _elaspedTime = 0.0f;
    }

    protected void Update()
    {
        _elaspedTime += Time.deltaTime;

        Vector3 srcPos = _tf.localPosition;
        // Read from the show text so the into phase, which never touches it, leaves it as it was.
        Vector3 srcTextPos = _showTextTf.localPosition;

        if (_elaspedTime < _intoDuration)
        {
            float t = _elaspedTime / _intoDuration;

            _tweenVar.easeType = EaseType.EaseOutSine;
            float easeT = _tweenVar.Update(t);

            srcPos.y = _startPos.y + (_intoDistance * easeT);
            // Only AppearLabel scales: 2 at easeT = 0 down to 0.75 at easeT = 1.
            _appearTextTf.localScale = Vector3.one * (2f + easeT * (0.75f - 2f));
        }
        else if (_elaspedTime < _intoDuration + _showDuration)
        {
            float t = (_elaspedTime - _intoDuration) / _showDuration;

            srcPos.y = _startPos.y + _intoDistance + (_showDistance * t);
            // Set to white each frame because the out phase of an earlier use left its alpha
            // faded, and Init does not restore it.
            _showText.color = Color.white;

            // A fixed 5-unit shake in the first 30% of the phase: -5 at t = 0.1, +5 at t = 0.2, 0
            // at t = 0.3, then still.
            if (t <= 0.1f)
            {
                srcTextPos.x = -((t * 10.0f) * 5.0f);
            }
            else if (t <= 0.2f)
            {
                srcTextPos.x = -5.0f + (((t * 10.0f) - 1.0f) * 2.0f * 5.0f);
            }
            else if (t <= 0.3f)
            {
                srcTextPos.x = (3.0f - t * 10.0f) * 5.0f;
            }
            else
            {
                srcTextPos.x = 0f;
            }

            _appearTextGo.SetActive(false);
            _showTextGo.SetActive(true);
        }
        else
        {
            float t = (_elaspedTime - _intoDuration - _showDuration) / _outDuration;

            _tweenVar.easeType = EaseType.EaseInSine;
            float easeT = _tweenVar.Update(t);

            srcPos.y = _startPos.y + _intoDistance + _showDistance + (_outDistance * easeT);

            Color color = Color.white;
            color.a = 1f - easeT;
            _showText.color = color;

            srcTextPos = Vector3.zero;

            // The labels are swapped here as well in case a long frame skipped the show phase
            // entirely.
            _appearTextGo.SetActive(false);
            _showTextGo.SetActive(true);
        }

        _tf.localPosition = srcPos;
        _showTextTf.localPosition = srcTextPos;

        if (_elaspedTime >= _intoDuration + _showDuration + _outDuration)
        {
            PoolManager.Pools["InGamePrefab"].Despawn(_tf);
        }
    }
}
