/*
 * Drives the display of one skill button: its icon textures, optional friend profile photo, a
 * pulsing highlight while usable, and a cooldown gauge with a seconds label. Init fills the
 * texture set and resets the visuals, SetButtonActive switches usability, and SetCoolDown starts
 * the shared timer plus a per-frame coroutine. The coroutine reads the timer each frame until it
 * stops, then restores the normal look and spawns a recharge particle. OnEnable restarts that
 * coroutine when the object comes back while a cooldown is still running.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using GameCommon.Message;
using PathologicalGames;

public class SkillButton : MonoBehaviour
{
    /// <summary>
    /// Indexes 0/1 are the normal pair and 2/3 the toggle pair; SetIconTexture picks a pair into
    /// _normalTexture/_darkTexture.
    /// </summary>
    private readonly Texture2D[] _textures = new Texture2D[4];      // 通常／押下不能／通常（トグル）／押下不能（トグル）

    private bool _active = true;                                    // ボタンが有効か無効か

    private SkillButtonAccessor _accessor;
    private UIEventSound _eventSound;

    private Texture2D _normalTexture;                               // 現在のテクスチャ
    private Texture2D _darkTexture;                                 // 現在のテクスチャ（暗い方）

    private ActiveTimer _coolDownTimer;
    private float _totalCoolDownTime;                               // スキルリストの再生成が起こらない場合(進化・撤退・無双など)に、
                                                                    // 再生成が起こらないため、総延長時間を記憶できない問題を防ぐため
    private IHOTweenComponent _activeTweener;

    protected void Awake()
    {
        _accessor = GetComponent<SkillButtonAccessor>();
        _eventSound = GetComponent<UIEventSound>();
        _coolDownTimer = new ActiveTimer(TimerUpdateType.Update);

        // Alpha starts at 0 so the yoyo tween fades the highlight in from invisible.
        _accessor.Active.alpha = 0.0f;
        _activeTweener = TweenUtility.TweenTo(_accessor.Active, "alpha", 1.0f, 0.3f, false, 1.0f, 32, LoopType.Yoyo, false, EaseType.Linear, true, false, false, false, null,
                                             () =>
                                             {
                                                 _accessor.Active.gameObject.SetActive(false);
                                             });
    }

    public void Init(int friendUid, string skillName, Texture2D[] textures)
    {
        // フレンド紹介でもらうスキルかどうか
        bool isFriendSkill = (friendUid != 0);

        // Only as many slots as supplied are copied; any remaining slots keep their earlier value.
        if (textures.Length > 0) _textures[0] = textures[0];
        if (textures.Length > 1) _textures[1] = textures[1];
        if (textures.Length > 2) _textures[2] = textures[2];
        if (textures.Length > 3) _textures[3] = textures[3];

        _normalTexture = _textures[0];
        _darkTexture = _textures[1];

        _accessor.Icon.mainTexture = _normalTexture;
        _accessor.Name.text = skillName;
        _accessor.CoolDownGauge.gameObject.SetActive(false);
        _accessor.CoolDownLabelBg.gameObject.SetActive(false);
        _accessor.CoolDownLabel.gameObject.SetActive(false);

        _accessor.Active.gameObject.SetActive(false);
        _accessor.Active.transform.localScale = isFriendSkill ? Vector3.one * 1.1f : Vector3.one;                       // アクティブエフェクトは少し大きくしておく

        // フレンド紹介でもらった場合は、アイコンにプロフィール写真を表示する
        _accessor.Profile.gameObject.SetActive(isFriendSkill);
        _accessor.Border.gameObject.SetActive(isFriendSkill);

        if (isFriendSkill)
        {
            var digest = G.UserDigestCache.Get(friendUid);
            _accessor.Profile.GetComponent<WebTexture>().Url = (digest != null) ? digest.PhotoUrl : string.Empty;
        }
    }

    public void SetButtonActive(bool enable)
    {
        _active = enable;

        // The highlight pulses only when usable and not cooling down; otherwise it is hidden and
        // its tween paused.
        if (enable && (!_coolDownTimer.Active))
        {
            _accessor.Active.gameObject.SetActive(true);
            _activeTweener.Restart();
        }
        else
        {
            _accessor.Active.gameObject.SetActive(false);
            _activeTweener.Pause();
        }

        _accessor.Disable.gameObject.SetActive(!enable);

        _eventSound.enabled = enable;
    }

    public void SetCoolDown(float duration, float totalDuration = 0)
    {
        // Cooldown requests are ignored while the button is disabled, so the timer does not start.
        if (!_active)
        {
            return;
        }

        // A coroutine is started only when the timer goes from idle to running; a call during a
        // running cooldown just restarts the timer, which the existing loop picks up on its next
        // frame.
        var prevActive = _coolDownTimer.Active;
        _coolDownTimer.Start(duration);

        // SetCoolDown(5) stores 5, while SetCoolDown(3, 10) stores 10, so the gauge then starts
        // near 0.3 full instead of full.
        _totalCoolDownTime = (totalDuration > 0) ? totalDuration : duration;

        // When the object is inactive no coroutine starts here; OnEnable starts it later.
        if ((!prevActive) && gameObject.activeInHierarchy)
        {
            StartCoroutine(ProcessCoolDown());
        }
    }

    public void SetEffectRenderQueue(ParticleSystem eff)
    {
        var modifier = eff.GetComponent<RenderQueueModifier>();
        if (modifier != null)
        {
            modifier.Target = _accessor.Name;
        }
    }

    public void SetIconTexture(bool useToggleTexture)
    {
        _normalTexture = useToggleTexture ? _textures[2] : _textures[0];
        _darkTexture = useToggleTexture ? _textures[3] : _textures[1];

        // Keeps the icon dark if the new pair is chosen mid-cooldown.
        _accessor.Icon.mainTexture = _coolDownTimer.Active ? _darkTexture : _normalTexture;
    }

    protected void OnEnable()
    {
        // Unity stops coroutines when the object is deactivated, so a running cooldown must be
        // resumed here.
        if (_active && _coolDownTimer.Active)
        {
            StartCoroutine(ProcessCoolDown());
        }
        else
        {
            SetCoolDownUiVisible(false);
        }
    }

    private IEnumerator ProcessCoolDown()
    {
        SetCoolDownUiVisible(true);

        var totalDuration = _totalCoolDownTime;
        // Rounding up makes 2.3 seconds show as "3"; the label is rewritten only when this whole
        // number changes.
        var prevRemainTime = Mathf.CeilToInt(_coolDownTimer.RemainTime);

        _accessor.CoolDownLabel.text = prevRemainTime.ToString();

        while (_coolDownTimer.Active)
        {
            // Widens the denominator when the timer reports a longer duration than the stored
            // total.
            if (_coolDownTimer.DurationTime > totalDuration)
            {
                totalDuration = _coolDownTimer.DurationTime;
            }

            var currentRemainTime = Mathf.CeilToInt(_coolDownTimer.RemainTime);
            if (prevRemainTime != currentRemainTime)
            {
                _accessor.CoolDownLabel.text = currentRemainTime.ToString();
                prevRemainTime = currentRemainTime;
            }

            // With 2.5 seconds left of a 10 second total, fillAmount becomes 0.25.
            _accessor.CoolDownGauge.fillAmount = _coolDownTimer.RemainTime / totalDuration;

            yield return null;
        }

        SetCoolDownUiVisible(false);

        // 回復エフェクト再生
        Transform prefab = PoolManager.Pools["Particle"].prefabs["Square_UI_SKill_Charge"];
        ParticleSystem eff = ParticleUtil.Spawn(ParticleCategory.Skill, prefab.GetComponent<ParticleSystem>(), Vector3.zero, Quaternion.identity, "NGUI", true);
        if (eff != null)
        {
            // Parented under the button and given the prefab's local position so the effect sits
            // on this button in the UI.
            eff.transform.parent = transform;
            eff.transform.localPosition = prefab.transform.localPosition;
            eff.transform.rotation = Quaternion.identity;
            eff.transform.localScale = Vector3.one;

            // Ties the effect's render order to the Name label.
            SetEffectRenderQueue(eff);
        }
    }

    private void SetCoolDownUiVisible(bool visible)
    {
        if (visible)
        {
            _accessor.Icon.mainTexture = _darkTexture;
            _accessor.CoolDownGauge.gameObject.SetActive(true);
            _accessor.CoolDownLabelBg.gameObject.SetActive(true);
            _accessor.CoolDownLabel.gameObject.SetActive(true);
            _accessor.Active.gameObject.SetActive(false);

            _activeTweener.Pause();

            _eventSound.enabled = false;
        }
        else
        {
            _accessor.Icon.mainTexture = _normalTexture;
            _accessor.CoolDownGauge.gameObject.SetActive(false);
            _accessor.CoolDownLabelBg.gameObject.SetActive(false);
            _accessor.CoolDownLabel.gameObject.SetActive(false);
            // Highlight, tween and click sound come back only if the button is still enabled.
            _accessor.Active.gameObject.SetActive(_active);

            if (_active) _activeTweener.Restart();

            _eventSound.enabled = _active;
        }
    }
}
