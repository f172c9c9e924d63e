/*
 * Represents a playable character in battle. Awake caches components and registers a Targetable
 * whose hits feed OnDamaged, and Init must follow to create the collision entry that FixedUpdate
 * keeps in sync with the transform. Shooting forms are built once per skill by LoadShootingSkill,
 * keyed by skill id plus a main or sub suffix. SetShootingSkill switches which form is active and
 * moves class-based damage and cooldown factors into and out of the modifier properties. Status
 * conditions gate attacking and movement, and the faint and invincible coroutines share the
 * collision switch and tint, each deferring to the other when both overlap.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Core.Utility;
using GameCommon.Data;
using PathologicalGames;
using System.Collections;
using System.Linq;
using UnityEngine;

public class GameCharacter : GameControlObject
{
    private GameObject _go;
    private Transform _tf;
    private Targetable _targetable;

    /// <summary>
    /// Per-type status conditions, indexed by the CharacterCondition value; the gating properties
    /// and both multipliers read through GetCondition into this set.
    /// </summary>
    private readonly ConditionItemSet<CharacterCondition> _condition = new ConditionItemSet<CharacterCondition>();
    /// <summary>
    /// Forms created by LoadShootingSkill, keyed as skill id plus "_Main" or "_Sub", for example
    /// "12_Main"; nothing in this class removes entries.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<string, ShootingFormBase> _shootingForms = new System.Collections.Generic.Dictionary<string, ShootingFormBase>();
    /// <summary>
    /// The basic and detect forms start this timer on each volley and wait while it is active; it
    /// ticks on FixedUpdate.
    /// </summary>
    private readonly ActiveTimer _attackCoolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    public bool CanAttack
    {
        get
        {
            // Attacking is blocked while fainted, silenced, spear throwing, tagging or skipping a
            // wave, or when HoldAttack is set while auto play applies; the result state blocks it
            // regardless of the rest.
            return !(IsFaint || (CharacterController.HoldAttack && CanAutoPlay) ||
                     GetCondition(CharacterCondition.Silence).Active || 
                     GetCondition(CharacterCondition.SpearThrowSkill).Active || 
                     Controller.Party.IsTagging || 
                     Controller.WaveManager.IsSkipWave) && !Controller.ResultState;
        }
    }

    public bool HoldMove
    {
        get
        {
            return GetCondition(CharacterCondition.SiegeModeSkill).Active || GetCondition(CharacterCondition.SpearThrowSkill).Active || Controller.Party.IsTagging;
        }
    }

    public bool CanAutoPlay
    {
        // Adventurer characters auto play even when the controller's auto play mode is off, and
        // the result state turns it off for everyone.
        get { return (Controller.AutoPlayModeEnabled || IsAdventurer) && !Controller.ResultState; }
    }

    public ActiveTimer AttackCoolDownTimer { get { return _attackCoolDownTimer; } }

    public Transform SpawnPoint { get; private set; }
    public GameCharacterController CharacterController { get; private set; }
    public bool IsFaint { get; private set; }

    public ObscuredFloat AttackDamageModifier { get; set; }
    public ObscuredFloat AttackCooldownModifier { get; set; }
    public ObscuredInt AttackPower { get; set; }
    public ObscuredFloat SkillCooldownModifier { get; set; }
    public ObscuredFloat PartyAttackDamageModifier { get; set; }

    public CharacterElement Element { get { return Descriptor.Element; } }
    public CollisionInstance Collision { get; private set; }

    public Character Descriptor { get; private set; }

    public CharacterAnimator Animator { get; private set; }

    public int Index { get; private set; }
    public int TeamIndex { get; private set; }
    public bool IsAdventurer { get; private set; }

    public int CurrentShootingSkillId { get; private set; }
    public ShootingFormBase CurrentShootingForm { get; private set; }

    public int ActiveSkillId { get; set; }
    public SkillBase ActiveSkill { get; set; }
    public SkillBase TagSkill { get; set; }

    public int TotalShootCount { get; set; }
    public int ValidHitCount { get; set; }
    public float ValidDamageCount { get; set; }

    /// <summary>
    /// Flattens every loaded form's entries, so forms must be loaded first; the LINQ query is
    /// deferred and reads the dictionary when enumerated.
    /// </summary>
    public System.Collections.Generic.IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        return _shootingForms.Values.SelectMany(shootingForm => shootingForm.GetPreloadEntries());
    }

    /// <summary>
    /// Must follow Awake, which creates _targetable and caches _go and _tf. The collision entry is
    /// placed at the current position with size.x as width and size.y as height, then OnInit is
    /// sent to this GameObject's components without requiring a receiver.
    /// </summary>
    public void Init(GameCharacterController characterController, Vector2 size, Transform spawnPoint, Character desc, int index, int teamIndex, bool isAdventurer = false)
    {
        CharacterController = characterController;
        SpawnPoint = spawnPoint;
        Descriptor = desc;
        Index = index;
        TeamIndex = teamIndex;
        IsAdventurer = isAdventurer;
        _targetable.CollisionSize = size;
        Collision = CollisionManager.CreateInstance(CollisionLayer.Player, _go, _tf.position.x, _tf.position.z, size.x, size.y, _targetable);
        SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
    }

    public void LoadShootingSkill(ShootingSkill shootingSkill, bool subForm = false)
    {
        // A sub form is used only when requested and present; otherwise the main form is loaded
        // under the _Main key, so asking for a missing sub form never adds a _Sub entry.
        var subShootingForm = subForm && shootingSkill.SubShootingForm != null;
        var name = shootingSkill.Id + (subShootingForm ? "_Sub" : "_Main");

        // Repeat loads of the same key are ignored, so each form object is created once.
        if (_shootingForms.ContainsKey(name)) return;

        var shootingForm = subShootingForm ? shootingSkill.SubShootingForm : shootingSkill.MainShootingForm;
        if (shootingForm == null) return;

        // The form is created inactive under this character and stays inactive until
        // SetShootingSkill selects it.
        var shootingFormBehaviour = ShootingFormBase.Create(shootingForm, name, this);
        _shootingForms[name] = shootingFormBehaviour;
    }

    public void SetShootingSkill(int shootingSkillId, bool subForm = false)
    {
        // Clearing first removes the previous class factors and deactivates the old form, so a
        // failed lookup below leaves no form active; OnShootingFormChanged therefore fires twice
        // when a form is found.
        SetShootingSkillInternal(0, null);

        ShootingFormBase shootingForm;
        // A sub request falls back to the main form when no _Sub entry was loaded.
        if (subForm && _shootingForms.TryGetValue(shootingSkillId + "_Sub", out shootingForm))
        {
            SetShootingSkillInternal(shootingSkillId, shootingForm);
            return;
        }

        if (!_shootingForms.TryGetValue(shootingSkillId + "_Main", out shootingForm)) return;

        SetShootingSkillInternal(shootingSkillId, shootingForm);
    }

    private void SetShootingSkillInternal(int id, ShootingFormBase form)
    {
        // The previous class factors must be undone before the new ones are applied, so the
        // modifiers return to their base between forms: with a damage factor of 0.2, a modifier of
        // 1.0 becomes 1.2 on entry and 1.2 / 1.2 = 1.0 on exit.
        if (CurrentShootingSkillId > 0)
        {
            // The class is the integer quotient by 10 of the value GetData returns for the skill
            // id, so 34 gives class 3.
            var prevCharacterClass = (CharacterClass)(CurrentShootingSkillId.GetData() / 10);
            AttackDamageModifier /= (1.0f + GameRule.Data.GetAttackDamageBaseFactor(prevCharacterClass));
            // Cooldown moves opposite to damage: it is divided by the speed factor on entry and
            // multiplied back here, so a 0.25 factor turns 1.0 into 0.8 and back.
            AttackCooldownModifier *= (1.0f + GameRule.Data.GetAttackSpeedBaseFactor(prevCharacterClass));
            PartyAttackDamageModifier /= (1.0f + GameRule.Data.GetAttackDamageBaseFactor(prevCharacterClass));

            if (CurrentShootingForm != null)
            {
                CurrentShootingForm.gameObject.SetActive(false);
                Controller.Party.OnShiftShootingMemberLeave(this, (int)prevCharacterClass);                
            }
        }

        CurrentShootingSkillId = id;        
        CurrentShootingForm = form;

        if (id > 0)
        {
            var nextCharacterClass = (CharacterClass)(id.GetData() / 10);
            AttackDamageModifier *= (1.0f + GameRule.Data.GetAttackDamageBaseFactor(nextCharacterClass));
            AttackCooldownModifier /= (1.0f + GameRule.Data.GetAttackSpeedBaseFactor(nextCharacterClass));
            PartyAttackDamageModifier *= (1.0f + GameRule.Data.GetAttackDamageBaseFactor(nextCharacterClass));

            if (form != null)
            {
                form.gameObject.SetActive(true);
                Controller.Party.OnShiftShootingMemberEnter(this, (int)nextCharacterClass);
            }
        }

        // Runs on every call, including the clearing call with id 0.
        CharacterController.OnShootingFormChanged();
    }

    public void SetColor(Color color)
    {
        Animator.SetColor(color);
    }

    public ConditionItem<CharacterCondition> GetCondition(CharacterCondition type)
    {
        return _condition.GetItem((int) type);
    }

    /// <summary>
    /// The coroutine starts only when the condition was inactive before this call, so repeated
    /// calls during invincibility start no second watcher.
    /// </summary>
    public void SetInvincible(float duration)
    {
        var condition = GetCondition(CharacterCondition.Invincible);
        var prevActive = condition.Active;
        condition.SetIfLongerThan(duration);
        if (!prevActive) StartCoroutine(ProcessInvincible());
    }

    public float GetDamageMultiplier()
    {
        // Own and party damage modifiers are added before the AttackPower condition scales them,
        // using 1 when it has no value: 1.2 + 0.1 with a power-up of 1.5 gives 1.95.
        return (AttackDamageModifier + PartyAttackDamageModifier) * GetCondition(CharacterCondition.AttackPower).GetValueOrDefault(1.0f);
    }

    public float GetCooldownMultiplier()
    {
        // Dividing by the AttackSpeed value shortens cooldowns: a modifier of 0.8 with a speed
        // value of 2 gives 0.4.
        return AttackCooldownModifier / GetCondition(CharacterCondition.AttackSpeed).GetValueOrDefault(1.0f);
    }

    /// <summary>
    /// Only status effects are read from the hit. Hits are ignored in the result state, for
    /// characters outside the current party team, and while fainted or invincible; invincibility is
    /// handed to the party rather than set on this character.
    /// </summary>
    public void OnDamaged(GameObject source, HitInfo info)
    {
        if (Controller.ResultState) return;
        if (TeamIndex != Controller.Party.CurrentTeamIndex) return;
        if (IsFaint || GetCondition(CharacterCondition.Invincible).Active) return;

        if (info.SilenceDuration > 0f)
        {
            GetCondition(CharacterCondition.Silence).Set(info.SilenceDuration);
        }

        if (info.FaintDuration > 0f)
        {
            StartCoroutine(ProcessFaint(info.FaintDuration));
        }

        if (info.InvincibleDuration > 0f)
        {
            Controller.Party.OnCharacterInvincible(info.InvincibleDuration);
        }
    }

    protected void Awake()
    {
        _go = gameObject;
        _tf = transform;
        Animator = GetComponent<CharacterAnimator>();
        _go.SetLayerInChildren(LayerMask.NameToLayer("Near"));
        // The Targetable is added at runtime with its hit event routed to OnDamaged, which is why
        // Init can set its collision size.
        _targetable = _go.AddComponent<Targetable>();
        _targetable.OnHitEvent += OnDamaged;
    }

    protected void FixedUpdate()
    {
        // Keeps the collision entry at the transform position every physics step; Collision is
        // null until Init runs.
        CollisionManager.SetPosition(Collision, _tf.position);
    }

    /// <summary>
    /// OnDamaged returns early while IsFaint, so one faint runs at a time. Collision is switched
    /// off, the character is tinted red and flattened to half height, tracking is paused and the
    /// party is told the same duration.
    /// </summary>
    private IEnumerator ProcessFaint(float faintDuration)
    {
        IsFaint = true;
        Collision.SetEnable(false);
        SetColor(new Color(1.0f, 0.0f, 0.0f, 0.5f));
        _tf.localScale = new Vector3(1.0f, 0.5f, 1.0f);
        CharacterController.SetTrackerEnable(false);
        Controller.Party.OnCharacterFaint(faintDuration);
        AudioController.Play("Character_Mezz");

        var stunEffprefab = PoolManager.Pools["Particle"].prefabs["Character_Stun"].GetComponent<ParticleSystem>();
        // The factory passed here spawns a stun effect under the character, 15 units above it.
        StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(stunEffprefab, faintDuration, () =>
        {
            var stunEff = ParticleUtil.Spawn(ParticleCategory.Default, stunEffprefab, transform, "Near", true, true);
            stunEff.SetSizeScale(stunEffprefab, 1.0f);
            stunEff.transform.localPosition = Vector3.up * 15.0f;
            return stunEff;
        }));

        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(faintDuration));

        IsFaint = false;

        // If invincibility outlasts the faint, collision stays off and the invincible tint is
        // shown; ProcessInvincible re-enables collision when that ends.
        if (!GetCondition(CharacterCondition.Invincible).Active)
        {
            Collision.SetEnable(true);
            SetColor(Color.clear);
        }
        else
        {
            SetColor(new Color(1.0f, 0.8745098f, 0.8745098f, 0.5f));      
        }

        _tf.localScale = Vector3.one;
        CharacterController.SetTrackerEnable(true);
    }

    /// <summary>
    /// Mirrors ProcessFaint: while fainted it leaves the faint visuals and disabled collision
    /// alone, and on ending it restores the red tint instead, leaving ProcessFaint to re-enable
    /// collision.
    /// </summary>
    private IEnumerator ProcessInvincible()
    {
        if (!IsFaint)
        {
            Collision.SetEnable(false);
            SetColor(new Color(1.0f, 0.8745098f, 0.8745098f, 0.5f));         
        }

        var condition = GetCondition(CharacterCondition.Invincible);
        // Polls each fixed update until the condition is no longer active.
        while (condition.Active)
        {
            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        if (!IsFaint)
        {
            Collision.SetEnable(true);
            SetColor(Color.clear);
        }
        else
        {
            SetColor(new Color(1.0f, 0.0f, 0.0f, 0.5f));
        }
    }
}
