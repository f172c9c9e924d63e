/*
 * Measures frame rate from real time, averaging per-frame FPS over one-second windows for the main
 * label and over ten-second windows for the average label. The min label shows the lowest
 * one-second average seen within each ten-second window, and that minimum is then reset. Awake
 * shows the labels only when G.DeveloperMode is true, but the counting in Update runs either way.
 */
using UnityEngine;

public class Fps : MonoBehaviour 
{
    public UILabel FpsLabel;
    public UILabel FpsAvgLabel;
    public UILabel FpsMinLabel;

    private float _startTime;
    private float _lastUpdateTime;

    private float _fpsAccum;
    private float? _fpsMinAccum;
    private int _framesAccum;
    private float _fpsUpdateTimeleft;

    private float _fpsAvgAccum;
    private int _framesAvgAccum;
    private float _fpsAvgUpdateTimeleft;
    private float _fpsMin;

    private int _frameCount;

    public float LastFps { get; private set; }
    public float LastFpsMin { get; private set; }

    public float WholeFps
    {
        get
        {
            // Frames counted since Awake divided by real seconds elapsed, e.g. 600 frames over 10
            // s gives 60.
            return _frameCount / (Time.realtimeSinceStartup - _startTime);
        }
    }

    // Use this for initialization
    protected void Awake () 
    {
        _startTime = Time.realtimeSinceStartup;
        _lastUpdateTime = Time.realtimeSinceStartup;

        _fpsAccum = 0.0f;
        _fpsMinAccum = null;
        _framesAccum = 0;

        _fpsAvgAccum = 0.0f;
        _framesAvgAccum = 0;

        _fpsMin = 0;

        _frameCount = 0;

        FpsLabel.gameObject.SetActive(G.DeveloperMode);
        FpsAvgLabel.gameObject.SetActive(G.DeveloperMode);
        FpsMinLabel.gameObject.SetActive(G.DeveloperMode);
    }

    // Use this for initialization
    protected void Start () 
    {
        // Reset again so the time between Awake and the first frame is not counted as the first
        // frame's delta.
        _lastUpdateTime = Time.realtimeSinceStartup;

        _fpsUpdateTimeleft = 1.0f;
        _fpsAvgUpdateTimeleft = 10.0f;
    }
	
    // Update is called once per frame
    protected void Update () 
    {
        // 경과 시간
        var deltaTime = Time.realtimeSinceStartup - _lastUpdateTime;
        _lastUpdateTime = Time.realtimeSinceStartup;

        // 현재 압축 구간에서 경과 시간
        _fpsUpdateTimeleft -= deltaTime;
        // Averaging these per-frame values weights each frame equally, so two frames at 20 and 60
        // fps average to 40.
        var fps = 1 / deltaTime;

        // 현재 압축 구간의 frame visits
        _fpsAccum += fps;
        _fpsMinAccum = _fpsMinAccum.HasValue ? Mathf.Min(fps, _fpsMinAccum.Value) : fps;
        ++_framesAccum;


        _fpsAvgUpdateTimeleft -= deltaTime;
        _fpsAvgAccum += (1 / deltaTime);
        ++_framesAvgAccum;

        // 압축 완료 
        if (_fpsUpdateTimeleft <= 0.0f)
        {
            LastFps = _fpsAccum / _framesAccum;
            FpsLabel.text = string.Format("{0:F2}", LastFps);

            // The slowest single frame of the window; the fallback of 0 applies only if no frames
            // were counted.
            LastFpsMin = _fpsMinAccum ?? 0;

            // Below 10 is red, 10 up to under 30 is yellow, 30 and above is green; 29.9 is yellow.
            if (LastFps < 10.0f)
            {
                FpsLabel.color = Color.red;
            }
            else if (LastFps < 30.0f)
            {
                FpsLabel.color = Color.yellow;
            }
            else
            {
                FpsLabel.color = Color.green;
            }

            _fpsUpdateTimeleft = 1.0f;
            _fpsAccum = 0.0f;
            _fpsMinAccum = null;
            _framesAccum = 0;

            // 0 means no value yet, so the first window always sets the minimum.
            if(LastFps < _fpsMin || _fpsMin == 0)
                _fpsMin = LastFps;
        }


        if(_fpsAvgUpdateTimeleft <= 0.0f)
        {
            var fpsAvg = _fpsAvgAccum / _framesAvgAccum;
            FpsAvgLabel.text = string.Format("{0:F2}", fpsAvg);
            FpsMinLabel.text = string.Format("{0:F2}", _fpsMin);

            _fpsAvgUpdateTimeleft = 10.0f;
            _fpsAvgAccum = 0.0f;
            _framesAvgAccum = 0;
            // Cleared so each ten-second report's minimum covers only its own window.
            _fpsMin = 0;
        }

        ++_frameCount;
    }
}
