/*
 * Plays a sequence of Spine animations as a movie, with timed subtitles and its own music. The
 * Play coroutine first loads every model and builds its subtitle lists, then swaps the music and
 * plays each model's "Play" animation for its length while a shared subtitle clock advances.
 * Pause, Play and Stop only set flags and change time scales; the movie loop and each subtitle
 * coroutine poll those flags. The skip button pauses and asks for confirmation, then either stops
 * or resumes. At the end, the previous music is restored and the panel can fade out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween.Core;
using UnityEngine;
using Core.Utility;

public class SpineMoviePlayer : MonoBehaviour
{
	public UISpine Spine;

	public UIButton SkipButton;

	public GameObject Subtitle;

	public UILabel SubtitleText;

	public UITexture SubtitleFrame;

	/// <summary>
	/// Holds one Time-sorted subtitle array per spine path, at the same index as its model. Every
	/// array is filtered by the same type, so all of them hold the same entries.
	/// </summary>
	private List<SpineMovieSubtitle[]> _subtitlesList;

	private float _time;

	private int _currentSubtitleId;

	private int _currentIndex;

	private bool _isPlaying;

	private bool _isStopRequested;

	private bool _isPauseRequested;

	private AudioObject _sound;

	/// <summary>
	/// Index of the next subtitle to show in the current array. It is reset only at the start of
	/// Play, so it carries across clips together with the subtitle clock.
	/// </summary>
	private int _nextSubtitleIndex;

	public bool Playing => _isPlaying;

	public IEnumerator Play(SpineMovieSubtitle.SpineMovieType type, string[] spinePaths, string backgroundMusic, float fadeOutTime = 0f)
	{
		_isPlaying = true;
		_nextSubtitleIndex = 0;
		SkeletonDataAsset[] movieModels = new SkeletonDataAsset[spinePaths.Length];
		_subtitlesList = new List<SpineMovieSubtitle[]>();
		for (int j = 0; j < spinePaths.Length; j++)
		{
			ResourceRequest<SkeletonDataAsset> model = new ResourceRequest<SkeletonDataAsset>
			{
				Id = spinePaths[j]
			};
			yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModel(model));
			movieModels[j] = model.Result;
			List<SpineMovieSubtitle> subtitles = (from p in SpineMovieSubtitle.Table
				where p.Value.Type == type
				select p.Value).ToList();
			subtitles.Sort((SpineMovieSubtitle x, SpineMovieSubtitle y) => x.Time.CompareTo(y.Time));
			_subtitlesList.Add(subtitles.ToArray());
		}
		// The current music name is remembered so it can be restored after the movie.
		string bgm = ((AudioController.GetCurrentMusic() != null) ? AudioController.GetCurrentMusic().audioItem.Name : string.Empty);
		AudioController.StopMusic(0.5f);
		_sound = AudioController.Play(backgroundMusic);
		SkipButton.gameObject.SetActive(value: true);
		Utility.BindOnClick(SkipButton, OnMoviePlayerClick);
		Spine.timeScale = 1f;
		Spine.alpha = 1f;
		// The subtitle clock runs across all clips, not per clip, and stops while paused.
		float subtutitleTime = 0f;
		// Calling at time 0 shows a subtitle whose Time is 0 before the first frame.
		OnSubtitleTimeChanged(subtutitleTime);
		for (int i = 0; i < spinePaths.Length; i++)
		{
			_currentIndex = i;
			Spine.SetData(movieModels[i]);
			Spine.Initialize();
			Spine.loop = false;
			Spine.animationName = "Play";
			// The end time of track 0 is used as the clip's length in seconds.
			float duration = Spine.state.GetCurrent(0).endTime;
			// While a pause is already pending before the clip starts, the duration grows by each
			// frame's time.
			while (_isPauseRequested)
			{
				duration += Time.deltaTime;
				yield return null;
			}
			for (float time = 0f; time <= duration;)
			{
				if (!_isPauseRequested)
				{
					time += Time.deltaTime;
					subtutitleTime += Time.deltaTime;
					OnSubtitleTimeChanged(subtutitleTime);
				}
				if (_isStopRequested)
				{
					break;
				}
				yield return null;
			}
			// A stop ends the remaining clips too; the flag is cleared so the next Play call
			// starts fresh.
			if (_isStopRequested)
			{
				_isStopRequested = false;
				break;
			}
		}
		Utility.BindOnClick(SkipButton, (UIEventListener.VoidDelegate)null);
		SkipButton.gameObject.SetActive(value: false);
		if (_sound != null && _sound.IsPlaying())
		{
			_sound.Stop();
		}
		_sound = null;
		if (!string.IsNullOrEmpty(bgm))
		{
			AudioController.PlayMusic(bgm);
		}
		if (fadeOutTime > 0f)
		{
			// A time scale of 0 freezes the last frame while the panel alpha tweens to 0.
			Spine.timeScale = 0f;
			yield return StartCoroutine(TweenUtility.TweenTo(GetComponent<UIPanel>(), "alpha", 0f, fadeOutTime).WaitForCompletion());
		}
		_isPlaying = false;
	}

	private void OnSubtitleTimeChanged(float time)
	{
		// At most one subtitle advances per call, so two subtitles due in the same frame appear on
		// successive frames.
		SpineMovieSubtitle[] array = _subtitlesList[_currentIndex];
		if (array.Length > _nextSubtitleIndex)
		{
			SpineMovieSubtitle spineMovieSubtitle = array[_nextSubtitleIndex];
			if (spineMovieSubtitle.Time <= time)
			{
				_nextSubtitleIndex++;
				_currentSubtitleId = spineMovieSubtitle.Id;
				StartCoroutine(SetSubtitle(spineMovieSubtitle));
			}
		}
	}

	private IEnumerator SetSubtitle(SpineMovieSubtitle subtitle)
	{
		Subtitle.gameObject.SetActive(value: true);
		SubtitleText.text = Nls.Str(subtitle.Text);
		SpineMovieSubtitleStyle style = subtitle.Style ?? G.GameSettings.DefaultSpineMovieSubtitleStyle;
		SubtitleText.fontSize = style.FontSize;
		SubtitleText.color = style.FontColor / 255f;
		if (style.Outline != null)
		{
			SubtitleText.effectStyle = UILabel.Effect.Outline8;
			SubtitleText.effectDistance = new Vector2(style.Outline.Width, style.Outline.Width);
			SubtitleText.effectColor = style.Outline.Color / 255f;
		}
		else
		{
			SubtitleText.effectStyle = UILabel.Effect.None;
		}
		// The subtitle is shown for Duration plus 0.05 seconds on the fixed-time clock; pausing
		// pushes the end time back.
		float endTime = Time.fixedTime + subtitle.Duration + 0.05f;
		while (Time.fixedTime < endTime)
		{
			if (_isPauseRequested)
			{
				endTime += Time.deltaTime;
			}
			// A newer subtitle or a stop ends this coroutine without hiding the frame, so a newer
			// subtitle keeps it visible.
			if (_currentSubtitleId != subtitle.Id || _isStopRequested)
			{
				yield break;
			}
			yield return CoroutineUtil.WaitForFixedUpdate;
		}
		// The frame is hidden only if no newer subtitle has taken over.
		if (_currentSubtitleId == subtitle.Id)
		{
			Subtitle.gameObject.SetActive(value: false);
		}
	}

	public void Pause()
	{
		if (_sound != null && _sound.IsPlaying())
		{
			_sound.Pause();
		}
		Spine.timeScale = 0f;
		_isPauseRequested = true;
	}

	public void Play()
	{
		if (_sound != null)
		{
			_sound.Play();
		}
		Spine.timeScale = 1f;
		_isPauseRequested = false;
	}

	public void Stop()
	{
		_isStopRequested = true;
	}

	private void OnMoviePlayerClick(GameObject sender)
	{
		// Clicks are ignored while another modal dialog is open.
		if (G.UiManager.GetModalCount() <= 0)
		{
			Pause();
			UiDialogHandle uiDialogHandle = UiMessageBox.ShowQuestionBox(Nls.Str("영상을 그만 보겠습니까?"), Nls.Str("확인"), UiMessageBox.QuestionType.YesNo, delegate(UiMessageBox.QuestionResult result)
			{
				if (result == UiMessageBox.QuestionResult.Yes)
				{
					Stop();
				}
				else
				{
					Play();
				}
			});
			// The large depth makes the question dialog draw above the movie's panels.
			uiDialogHandle.Dialog.GetComponent<UIPanel>().depth = 100001;
		}
	}
}
