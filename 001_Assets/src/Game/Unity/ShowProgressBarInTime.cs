/*
 * Shows a pooled progress bar that follows this object on screen for a limited time and reads its
 * value from a delegate each frame. ShowProgressBar restarts the shared timer and starts
 * ProcessShow only when the timer was not already running. Repeated calls therefore extend one bar
 * rather than spawning more, and that bar keeps the delegate and cameras from the call that
 * started it.
 */
using UnityEngine;
using System;
using System.Collections;
using PathologicalGames;

public class ShowProgressBarInTime : MonoBehaviour
{
    public string PrefabName;
    public Color Color;
    public Vector3 UiOffset;

    private Transform _tf;
    private tk2dUIProgressBar _progressBar;

    private readonly ActiveTimer _activeTimer = new ActiveTimer(TimerUpdateType.Update);

    protected void Awake()
    {
        _tf = transform;
    }

    protected void OnSpawned()
    {
        // Stopping the timer lets the first ShowProgressBar on a reused instance see it as
        // inactive and start a coroutine.
        _activeTimer.Stop();
    }

    protected void OnDespawned()
    {
        TryDespawnBar();
    }

    public void TryDespawnBar()
    {
        if (_progressBar == null)
        {
            return;
        }

        SpawnPoolUtil.Despawn("InGamePrefab", _progressBar.transform);
        _progressBar = null;
    }

    public void ShowProgressBar(Camera mainCamera, Camera uiCamera, Func<float> getRateFunc, float duration)
    {
        var prevActive = _activeTimer.Active;
        _activeTimer.Start(duration);

        if (!prevActive)
        {
            StartCoroutine(ProcessShow(mainCamera, uiCamera, getRateFunc));
        }
    }

    private IEnumerator ProcessShow(Camera mainCamera, Camera uiCamera, Func<float> getRateFunc)
    {
        TryDespawnBar();

        var pool = PoolManager.Pools["InGamePrefab"];
        var prefab = pool.prefabs[PrefabName];
        _progressBar = pool.Spawn(prefab).GetComponent<tk2dUIProgressBar>();
        _progressBar.GetComponent<GameHpBar>().ProgressBarHighlight.color = Color;

        var uiPosition = _progressBar.GetComponent<UpdateUiPosition>();
        uiPosition.MainCamera = mainCamera;
        uiPosition.UiCamera = uiCamera;
        uiPosition.Target = _tf;
        uiPosition.UiOffset = UiOffset;

        // The loop also ends once TryDespawnBar has cleared _progressBar, for example when this
        // object is despawned.
        while ((_progressBar != null) && _activeTimer.Active)
        {
            _progressBar.Value = getRateFunc();
            yield return null;
        }

        TryDespawnBar();
    }
}
