using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GameCommon.Data;
using UnityEngine;
using ShootingSkill = GameCommon.Data.ShootingSkill;

/// <summary>
///     스킬의 기본 부모 클래스. 
///     쿨타임관리, 초기화, UI처리(사용버튼누를시)
/// </summary>
public partial class SkillBase : MonoBehaviour
{
    /// <summary>
    ///     스킬 시전 범위가 있으면 여기에 이펙트 설정
    /// </summary>
    public ParticleSystem AreaEffect;

    /// <summary>
    ///     스킬 시전 범위의 위치
    /// </summary>
    public Vector3 AreaPosition;

    public float AreaScale = 1f;
    
    public int SkillDamageLabelType;

    /// <summary>
    /// Both timers tick on FixedUpdate, so cooldowns advance with the physics step.
    /// </summary>
    private readonly ObscuredActiveTimer _coolDownTimer = new ObscuredActiveTimer(TimerUpdateType.FixedUpdate);

    private readonly ObscuredActiveTimer _coolDownReduceTimer = new ObscuredActiveTimer(TimerUpdateType.FixedUpdate);

    /// <summary>
    /// 스킬의 사용 횟수
    /// </summary>
    public int Count;

    /// <summary>
    ///     스킬의 사운드 이벤트명
    /// </summary>
    public string UseSound;

    /// <summary>
    ///     스킬의 사용 이펙트
    /// </summary>
    public ParticleSystem UseEffect;
    
    /// <summary>
    /// Cooldown seconds removed per second while _coolDownReduceTimer runs. For example, 6 s
    /// removed over 3 s gives a rate of 2.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat _reduceMultiplier;
    
    /// <summary>
    ///     캐릭터 태그변경시 쓰는 쿨타임
    /// </summary>
    private float _coolDownSave;

    /// <summary>
    ///     초기화된 스킬의 사용 횟수(힘참 기능 사용시 초기화)
    /// </summary>
    private int _initialCount;

    /// <summary>
    ///     토글 스킬로 등록할 것인가?(힘참스킬 등)
    /// </summary>
    private bool _useToggleAction;

    /// <summary>
    ///     토글 스킬 활성화 여부
    /// </summary>
    private bool _toggled;

    /// <summary>
    ///     기본 쿨타임
    /// </summary>
    private float _baseCoolDown;

    /// <summary>
    ///     캐릭터 점등 공격/스킬 쿨타임 감소 적용된 쿨타임.
    /// </summary>
    public float CoolDown { get { return UnityEngine.Mathf.Max(_baseCoolDown * (1f - Character.SkillCooldownModifier) * (1f - G.GameContext.Tank.GetSkillCoolTimeReduce(G.GameContext.TankLevel)), 0f); } }

    /// <summary>
    /// 남은 쿨타임
    /// </summary>
    public float RemainCoolTime { get { return _coolDownTimer.RemainTime; } }
    
    /// <summary>
    ///     스킬 소유한 게임컨트롤러.
    /// </summary>
    public GameController Controller { get; private set; }

    /// <summary>
    ///     스킬 사용하는 캐릭터
    /// </summary>
    public GameCharacter Character { get; private set; }

    /// <summary>
    ///     스킬 파라미터 테이블
    /// </summary>
    public float[] Parameters { get; private set; }

    /// <summary>
    ///     남은 스킬 사용횟수
    /// </summary>
    public int RemainCount { get; private set; }

    /// <summary>
    ///     초기화 Actor의 Start에서 함.
    /// </summary>
    public virtual void Init(GameController controller, GameCharacter character, float[] parameters, bool useToggleAction, float baseCoolDown)
    {
        Controller = controller;
        Character = character;
        // Null becomes an empty array, so the subclasses' Length checks work. Other input is
        // copied, so later changes by the caller do not reach the skill.
        Parameters = parameters == null ? new float[0] : parameters.ToArray();
        _coolDownTimer.Stop();
        // Count is both the starting use count and the value Reinit restores.
        RemainCount = _initialCount = Count;
        _useToggleAction = useToggleAction;
        _baseCoolDown = baseCoolDown;
        
        // Runs last, so subclasses see Controller, Character and Parameters already set.
        OnInit();
    }

    /// <summary>
    ///     스킬 다시 초기화(방해받았을시)
    /// </summary>
    public void Reinit(bool uiSync = true)
    {
        // Clears the cooldown and restores the uses. It does not change the toggle state.
        _coolDownTimer.Stop();
        RemainCount = _initialCount;
        Controller.OnSkillCoolDown(Character.Index, 0f);
        if (uiSync)
        {
            Controller.OnSkillActive(Character.Index, true);
        }
    }
    
    public virtual System.Collections.Generic.IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        yield break;
    }
    
    /// <summary>
    ///     회피 임시 처리용(타임라인 창에 표시 못함)
    /// </summary>
    public void TaggedIn()
    {
        // Resumes the cooldown saved at tag-out and then clears the save, so a second TaggedIn
        // restarts from 0.
        _coolDownTimer.Start(_coolDownSave);
        
        Controller.OnSkillInit(Character.Index, Use, false, _coolDownSave, CoolDown);
        _coolDownSave = 0;
        
        OnTaggedIn();
    }

    /// <summary>
    ///     회피 임시 처리용(타임라인 창에 표시 못함)
    /// </summary>
    public void TaggedOut()
    {
        // While a gradual reduction runs, the reduce timer's remaining time is taken off at once,
        // with a floor of 0. For example, 10 s of cooldown with 3 s left on the reduce timer saves
        // 7 s.
        _coolDownSave = _coolDownTimer.RemainTime;
        if (_coolDownReduceTimer.Active)
        {
            var reduceDuration = UnityEngine.Mathf.Max(_coolDownTimer.RemainTime - _coolDownReduceTimer.RemainTime, 0f);
            _coolDownReduceTimer.Stop();
            
            _coolDownTimer.Start(reduceDuration);
            _coolDownSave = reduceDuration;
        }
        
        // Runs after the save, so the cooldown that toggling off starts is replaced when TaggedIn
        // restarts the timer from the saved value.
        if (_useToggleAction && _toggled == true)
        {
            // 회피했을 때 해제 : 힘참
            ToggleInternal();
        }

        OnTaggedOut();
    }

    /// <summary>
    ///     자식 클래스 초기화
    /// </summary>
    protected virtual void OnInit()
    {
    }

    protected virtual void OnTaggedIn()
    {
    }

    protected virtual void OnTaggedOut()
    {
    }
    
    /// <summary>
    ///     본인의 스킬 쿨타임 활성 함수
    /// </summary>
    public void ActivateCoolDown()
    {
        // The own cooldown is set before the global one. Because SetCoolDown only lengthens a
        // cooldown, the shorter global value cannot cut it.
        SetCoolDown(GetCoolDown());
        ActivateGlobalCoolDown();
    }

    /// <summary>
    ///     캐릭터 전체의 스킬 쿨타임 활성 함수.
    /// </summary>
    public void ActivateGlobalCoolDown()
    {
        foreach (var p in Controller.Party.GetCharacters().Where(gc => gc.ActiveSkill != null))
        {
            // This also reaches this skill itself, which only matters if the global cooldown is
            // the longer one.
            p.ActiveSkill.SetCoolDown(G.GameSettings.SkillGlobalCoolDown);
        }
    }

    public void SetCoolDown(float time)
    {
        // A cooldown can only be lengthened here. An equal or shorter time leaves the timer and
        // the UI unchanged.
        if (_coolDownTimer.RemainTime >= time)
        {
            return;
        }
        
        //스킬 쿨타임을 time만큼 설정.
        _coolDownTimer.Start(time);
        
        Controller.OnSkillCoolDown(Character.Index, time);
    }
    
    /// <summary>
    /// 남은 쿨타임에서 주어진 시간만큼 감축
    /// </summary>
    public void SetCoolDownReduce(float reduceTime)
    {
        // The time is removed at once, with a floor of 0.
        var reduceDuration = UnityEngine.Mathf.Max(_coolDownTimer.RemainTime - reduceTime, 0f);
        _coolDownTimer.Start(reduceDuration);
        
        Controller.OnSkillCoolDown(Character.Index, reduceDuration);
    }

    /// <summary>
    /// A duration above 0 spreads reduceTime over that duration. For example, 4 s over 2 s removes
    /// 2 s of cooldown per second. A call during a running reduction restarts its timer and
    /// replaces the rate but starts no second coroutine. A duration of 0 or less cancels any
    /// reduction and applies the time at once.
    /// </summary>
    public void SetCoolDownReduce(float duration, float reduceTime)
    {
        if (duration <= 0)
        {
            _coolDownReduceTimer.Stop();
            var reduceDuration = UnityEngine.Mathf.Max(_coolDownTimer.RemainTime - reduceTime, 0f);
            _coolDownTimer.Start(reduceDuration);
        
            Controller.OnSkillCoolDown(Character.Index, reduceDuration);
            return;
        }
        
        _reduceMultiplier = (ObscuredFloat)(reduceTime / duration);
        var wasActive = _coolDownReduceTimer.Active;
        _coolDownReduceTimer.Start(duration);
        
        if (wasActive == false)
        {
            StartCoroutine(ProcessCoolDownReduce());
        }
    }

    /// <summary>
    /// During a running reduction, the extra time is spread over what is left of it: 2 s with 4 s
    /// remaining raises the rate by 0.5. Otherwise the time is removed at once, but only if a
    /// cooldown is running.
    /// </summary>
    public void SetCoolDownReducePlus(float reduceTime)
    {
        if (_coolDownReduceTimer.Active == false)
        {
            if (_coolDownTimer.Active == true)
            {
                var reduceDuration = UnityEngine.Mathf.Max(_coolDownTimer.RemainTime - reduceTime, 0f);
                _coolDownTimer.Start(reduceDuration);
        
                Controller.OnSkillCoolDown(Character.Index, reduceDuration);    
            }
            return;
        }

        _reduceMultiplier = (ObscuredFloat) ((float)_reduceMultiplier + reduceTime / _coolDownReduceTimer.RemainTime);
    }

    /// <summary>
    ///     스킬 사용(UI에 바인드 됨)
    /// </summary>
    public void Use(UnityEngine.GameObject sender)
    {
        // A toggled-on skill can still be used at 0 uses, so it can be switched off. A running
        // cooldown blocks both cases.
        if (RemainCount == 0 && _toggled == false)
        {
            return;
        }
    
        if (_coolDownTimer.Active == true)
        {
            return;
        }

        if (_useToggleAction)
        {
            ToggleInternal();
        }
        else
        {
            --RemainCount;
            // The cooldown starts before Executed, so subclass code sees it already running.
            ActivateCoolDown();
        
            Executed();
            TriggerSkillUsed();
        
            if (RemainCount <= 0)
            {
                Controller.OnSkillActive(Character.Index, false);
            }

            if (AreaEffect != null)
            {
                var eff = ParticleUtil.Spawn(ParticleCategory.Skill, AreaEffect, AreaPosition,
                    UnityEngine.Quaternion.identity, "Mid", true);
                
                ParticleUtil.SetSizeScale(eff, AreaEffect, AreaScale);
            }
        }
        
        CommonUtil.PlayAudio(UseSound, 1f, 0);
    }

    private void ToggleInternal()
    {
        // Toggling on uses up one use and starts only the global cooldown. The skill's own
        // cooldown starts when it is toggled off.
        _toggled = !_toggled;
        Controller.OnSkillToggled(Character.Index, _toggled);
        if (_toggled)
        {
            --RemainCount;
            ActivateGlobalCoolDown();
            
            ToggledOn();
            TriggerSkillUsed();
            
            if (AreaEffect != null)
            {
                var eff = ParticleUtil.Spawn(ParticleCategory.Skill, AreaEffect, AreaPosition,
                    UnityEngine.Quaternion.identity, "Mid", true);
                
                ParticleUtil.SetSizeScale(eff, AreaEffect, AreaScale);
            }
        }
        else
        {
            ActivateCoolDown();
            
            ToggledOff();
            if (RemainCount <= 0)
            {
                Controller.OnSkillActive(Character.Index, false);
            }
        }
    }

    /// <summary>
    ///     인풋 없이 강제로 사용(힘참)
    /// </summary>
    public void ForcedUse()
    {
        // Does not use up a use, start a cooldown or notify other skills.
        Executed();
        
        if (AreaEffect != null)
        {
            var eff = ParticleUtil.Spawn(ParticleCategory.Skill, AreaEffect, AreaPosition,
                UnityEngine.Quaternion.identity, "Mid", true);
            
            ParticleUtil.SetSizeScale(eff, AreaEffect, AreaScale);
        }
        
        CommonUtil.PlayAudio(UseSound, 1f, 0);
    }

    /// <summary>
    /// 다른 스킬이 사용됨을 트리거.
    /// </summary>
    private void TriggerSkillUsed()
    {
        Controller.OnSkillUsed(Character.Index);
        
        // 같은 ID 액티브 스킬 보유한 캐릭터 이벤트 처리함.
        foreach (var p in Controller.Party.GetCharacters().Where(gc => gc.ActiveSkill != null))
        {
            if (p == Character)
            {
                // 자기 자신은 처리 안함.
                continue;
            }
            
            // Only other party members with the same active skill id are notified. The user is
            // skipped.
            if (p.ActiveSkillId == Character.ActiveSkillId)
            {
                p.ActiveSkill.OnSameIdSkillUsed(this);
            }
        }
    }

    /// <summary>
    ///     다른 세명의 캐릭터 중에 사용이 되었을시 처리. base에는 안불림.
    /// </summary>
    protected virtual void OnSameIdSkillUsed(SkillBase skillBase)
    {
    }

    /// <summary>
    ///     스킬 발동 처리. 오버라이디해서 처리하기.
    /// </summary>
    protected virtual void Executed()
    {
    }

    /// <summary>
    ///     토글 스킬 활성화
    /// </summary>
    protected virtual void ToggledOn()
    {
    }

    /// <summary>
    ///     토글 스킬 비활성화
    /// </summary>
    protected virtual void ToggledOff()
    {
    }

    public virtual float GetCoolDown()
    {
        return CoolDown;
    }

    /// <summary>
    /// 스킬 피해력 계산(캐릭터 공격력 + 파티 전체 공격력) * (1 + 스킬피해력 증가량)
    /// </summary>
    protected float GetAttackPower()
    {
        // Attack power is cut to an int before the party power is added. 150.7 plus 50, with a
        // skill damage bonus of 0.2, gives (150 + 50) × 1.2 = 240.
        return ((int) Character.AttackPower + Controller.Party.PartyAttackPower) * (1f + G.GameContext.Tank.GetSkillDamageMultiplier(G.GameContext.TankLevel));
    }

    private System.Collections.IEnumerator ProcessCoolDownReduce()
    {
        while (_coolDownReduceTimer.Active)
        {
            if (_coolDownTimer.Active)
            {
                // Each fixed step removes fixedDeltaTime × rate, with a floor of 0. A 0.02 s step
                // at rate 2 removes 0.04 s.
                var reduceDuration = UnityEngine.Mathf.Max(_coolDownTimer.RemainTime - UnityEngine.Time.fixedDeltaTime * (float)_reduceMultiplier, 0f);
                _coolDownTimer.Start(reduceDuration);
                
                Controller.OnSkillCoolDown(Character.Index, reduceDuration);
            }
            yield return CoroutineUtil.WaitForFixedUpdate;
        }
    }
}
