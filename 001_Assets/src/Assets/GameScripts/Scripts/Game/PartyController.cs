/*
 * Builds and drives the player's party: ProcessInit creates every team's characters, models and
 * skills, then SetTeam activates one team and fills the live lists _characters and
 * _characterControllers that every other method reads. Touch and mouse input flows through
 * UpdateInput into OnInputPressed, OnInputPressing and OnInputReleased, which gather the party
 * toward the touched floor x and then scatter it into the formation built by BuildPartyPositions.
 * In arena tower stages, ProcessTagStart swaps in another team through a timed sequence of
 * coroutines; IsTagging blocks overlapping swaps and dragging while it runs. The same stage type
 * also gates party power-up tiers, and a hit-point counter spawns heal drops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GameCommon.Data;
using Holoville.HOTween;
using PathologicalGames;
using UnityEngine;

[AddComponentMenu("Scripts/Game/PartyController")]
public class PartyController : MonoBehaviour
{
    /// <summary>
    /// Owning game controller; it is set only by Create, so components added any other way have no
    /// controller to call back into.
    /// </summary>
    private GameController _controller;
    /// <summary>
    /// Set at the very end of ProcessInit; Update and FixedUpdate do nothing until then, so input
    /// cannot reach half-built teams.
    /// </summary>
    private bool _initialized;
    private bool _isBlockInput;
    /// <summary>
    /// Accumulated hit points toward the next heal drop; DropHealItemOnHit subtracts the threshold
    /// and keeps the remainder.
    /// </summary>
    private int _healDropPoint;
    /// <summary>
    /// Characters of the current team only, in member order with empty slots skipped;
    /// SetTeamInternal appends to it, so it must be cleared before a team is re-applied.
    /// </summary>
    private readonly List<GameCharacter> _characters = new List<GameCharacter>();
    /// <summary>
    /// Controllers matching _characters index for index; ProcessMoveCenter and OnInputReleased rely
    /// on that alignment.
    /// </summary>
    private readonly List<GameCharacterController> _characterControllers = new List<GameCharacterController>();
    private readonly ConditionItemSet<PartyCondition> _condition = new ConditionItemSet<PartyCondition>();
    private readonly List<GameObject> _teams = new List<GameObject>();
    /// <summary>
    /// One five-slot array per team, indexed by member slot; empty slots stay null, which is why
    /// loops over it check for null.
    /// </summary>
    private readonly List<GameCharacter[]> _teamCharacters = new List<GameCharacter[]>();
    /// <summary>
    /// Formation offset per compacted character index, so _partyPositions[i] belongs to
    /// _characterControllers[i]; only x and z are written by BuildPartyPositions, and y stays 0.
    /// </summary>
    private readonly Vector3[] _partyPositions = new Vector3[5]
    {
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 0.0f),
    };
    /// <summary>
    /// Shift-shooting groups keyed by group id, created lazily on the first member to enter and
    /// fired every FixedUpdate while the party is gathering.
    /// </summary>
    private readonly Dictionary<int, ShiftShootingGroup> _shiftShootingGroups = new Dictionary<int, ShiftShootingGroup>();

    /// <summary>
    /// Finger ids whose press began over the UI; their moves and release are ignored until that
    /// finger ends. The mouse uses -1 as its id here.
    /// </summary>
    private readonly HashSet<int> _suppressedTouches = new HashSet<int>();

    /// <summary>
    /// Random order of controller indexes used to split characters between two fingers; it starts
    /// as 0..4 and is reshuffled on each press and each tag.
    /// </summary>
    private List<int> _idxList = new List<int>(Enumerable.Range(0, 5));

    /// <summary>
    /// Item count and the percentage it unlocks are stored in obscured types and only change
    /// through IncreasePartyPowerUpCount or a reset in ProcessInit.
    /// </summary>
    private ObscuredInt _partyPowerUpItemCount;
    private ObscuredFloat _partyAttackPower;

    public ConditionItem<PartyCondition> GetCondition(PartyCondition type)
    {
        return _condition.GetItem((int)type);
    }

    // Events

    public delegate void CharacterFaintDelegate(float duration);
    public event CharacterFaintDelegate OnCharacterFaintEvent;

    public int PartyPowerUpItemCount
    {
        get { return _partyPowerUpItemCount; }
    }

    public float PartyAttackPower
    {
        get { return _partyAttackPower; }
    }

    public bool IsGathering { get; private set; }
    public int CurrentTeamIndex { get; private set; }

    public bool IsTagging { get; private set; }

    /// <summary>
    /// Adds the component to an existing object and moves that object and its children onto the
    /// "Near" layer; ProcessInit must still run before the party exists.
    /// </summary>
    public static PartyController Create(GameObject go, GameController controller)
    {
        var component = go.AddComponent<PartyController>();
        component._controller = controller;

        CommonUtil.SetLayerInChildren(go, LayerMask.NameToLayer("Near"));

        return component;
    }
    public IEnumerable<GameCharacter> GetCharacters()
    {
        return _characters;
    }
    public IEnumerable<GameCharacter> GetTeam(int teamIndex)
    {
        return _teamCharacters[teamIndex];
    }

    public void SetAutoEvasion(bool isActive)
    {
        foreach (var cc in _characterControllers)
            cc.SetAutoEvasion(isActive);
    }

    public void StopMove()
    {
        foreach (var cc in _characterControllers)
            cc.StopMove();
    }

    public void SetBlockInput(bool enable)
    {
        _isBlockInput = enable;
    }

    /// <summary>
    /// Forwards a faint to any subscribers; with no subscribers the call does nothing.
    /// </summary>
    public void OnCharacterFaint(float duration)
    {
        if (OnCharacterFaintEvent != null)
            OnCharacterFaintEvent(duration);
    }

    public void OnCharacterInvincible(float duration)
    {
        StartCoroutine(ProcessInvincible(duration));
    }

    /// <summary>
    /// Waits one fixed step before applying, so the invincibility lands on the characters present
    /// after the current physics frame.
    /// </summary>
    private IEnumerator ProcessInvincible(float duration)
    {
        yield return CoroutineUtil.WaitForFixedUpdate;

        foreach (var character in _characters)
            character.SetInvincible(duration);
    }

    /// <summary>
    /// Only counts in arena tower stages. The attack bonus is rewritten only when the tier changes
    /// and is above 0, yet the controller is notified of every pickup in that stage type.
    /// </summary>
    public void IncreasePartyPowerUpCount(int count)
    {
        if (G.GameContext.StageDesc.Type != RegionType.ARENATOWER)
            return;

        int before = GetPartyPowerUpTier();
        _partyPowerUpItemCount += count;
        int afterCount = GetPartyPowerUpTier();
        if (afterCount > 0 && afterCount != before)
        {
            // Tier t uses table entry t-1, because tier 0 means below the first threshold and has
            // no bonus.
            _partyAttackPower = GameRule.Data.EndlessPartyPowerUpIncreaseAmounts[afterCount - 1];
            foreach (var team in _teamCharacters)
            {
                foreach (var character in team)
                {
                    if (character == null)
                        continue;
                    
                    // The table value is a percentage: a bonus of 20 gives a modifier of 0.2,
                    // which is then scaled by the class factor of the shooting skill in use.
                    float attackPowerModifier = _partyAttackPower * 0.01f;
                    if (character.CurrentShootingSkillId > 0)
                    {
                        // Dividing the skill data by 10 drops its last digit, the same class*10 +
                        // level layout that TransformShooterClass builds.
                        var cc = (CharacterClass)(EidHelper.GetData(character.CurrentShootingSkillId) / 10);
                        attackPowerModifier *= (1.0f + GameRule.Data.GetAttackDamageBaseFactor(cc));
                    }
                    
                    character.PartyAttackDamageModifier = attackPowerModifier;
                }
            }
        }

        _controller.OnTakenPartyPowerUpItem();
    }

    /// <summary>
    /// Returns how many thresholds the count has reached. With thresholds {3, 6, 10}, a count of 2
    /// gives 0, 4 gives 1, and 10 or more gives 3.
    /// </summary>
    public int GetPartyPowerUpTier()
    {
        var counts = GameRule.Data.EndlessPartyPowerUpCounts;
        for (int i = 0; i < counts.Length; ++i)
        {
            if (_partyPowerUpItemCount < counts[i])
                return i;
        }
        return counts.Length;
    }

    /// <summary>
    /// Characters whose siege-mode skill is active keep their own shooting skill. The id packs the
    /// class in the tens and the character's shooting level in the units: class 3 with level 2
    /// gives 32.
    /// </summary>
    public void TransformShooterClass(CharacterClass transformClass, float duration)
    {
        foreach (var character in GetCharacters())
        {
            if (character.GetCondition(CharacterCondition.SiegeModeSkill).Active)
                continue;

            int id = (int)transformClass * 10 + character.Descriptor.ShootingLevel; 
            int eid = EidHelper.MakeId(EidHelper.Category.Shooter, id);
            character.SetShootingSkill(eid, true);
        }

        // Setting the condition again only extends its duration; the restore coroutine starts only
        // on the inactive-to-active edge, so repeated transforms never stack restores.
        var item = GetCondition(PartyCondition.TransformClass);
        bool wasActive = item.Active;
        item.Set(duration);

        if (wasActive == false)
            StartCoroutine(ProcessTransformShooterClass());
    }

    /// <summary>
    /// Polls every fixed step until the condition expires, then gives each character back its
    /// descriptor's shooting skill, again skipping siege mode.
    /// </summary>
    private IEnumerator ProcessTransformShooterClass()
    {
        var item = GetCondition(PartyCondition.TransformClass);
        while (item.Active)
            yield return CoroutineUtil.WaitForFixedUpdate;

        foreach (var character in GetCharacters())
        {
            if (character.GetCondition(CharacterCondition.SiegeModeSkill).Active)
                continue;
            
            character.SetShootingSkill(character.Descriptor.ShootingSkillId, false);
        }
    }
    
    /// <summary>
    /// A negative drain rate turns drops off. The threshold shrinks as drain grows: with a maximum
    /// of 100 and a drain of 0.25 it is 75. A drain of 1 or more makes the threshold 0, so every
    /// call spawns a drop.
    /// </summary>
    public void DropHealItemOnHit(int point, Vector3 pos)
    {
        float drainRate = G.GameContext.Tank.GetHpDrain(G.GameContext.TankLevel);
        if (drainRate < 0)
            return;
        
        _healDropPoint += point;
        float rate = Mathf.Max(1.0f - drainRate, 0);
        int maxPoint = Mathf.CeilToInt(G.GameSettings.HealDropPointMax * rate);
        _controller.OnHealDropPointChanged(_healDropPoint, maxPoint);
        if (_healDropPoint < maxPoint)
            return;
        
        // Subtracting instead of zeroing carries any overshoot toward the next drop.
        _healDropPoint -= maxPoint;
        BuffItemDrop.Spawn(_controller, "CoreHealDrop", pos, G.GameSettings.OnHitItemSpreadRangeX, true);
    }
    
    /// <summary>
    /// A tag is allowed only when no current character is fainted, no tag is running and the target
    /// differs from the current team.
    /// </summary>
    public bool IsTaggable(int teamIndex)
    {
        return _characters.All(p => p.IsFaint == false) &&
               IsTagging == false &&
               CurrentTeamIndex != teamIndex;
    }

    /// <summary>
    /// Outside arena tower the single team is index 0; inside, the stored team number is 1-based
    /// and becomes a 0-based index.
    /// </summary>
    public void SetTeam()
    {
        CurrentTeamIndex = G.GameContext.StageDesc.Type != RegionType.ARENATOWER ?
            0 : GameRule.Data.GetTeamNumber(G.MainContext.EndlessTeamId) - 1;

        SetTeamInternal();
        
        // Trackers and collisions were switched off in InitCharacter; they come on here only for
        // the team just applied.
        foreach (var character in _characters)
        {                    
            character.CharacterController.SetTrackerEnable(true);
            character.CharacterController.Collision.SetEnable(true);
            character.Collision.SetEnable(true);
        }
    }

    /// <summary>
    /// Shows only the current team's root in arena tower stages and appends its occupied members to
    /// the live lists, re-arming each shooting skill and notifying active skills of the tag-in. The
    /// formation is rebuilt at the end because team makeup changes the layout.
    /// </summary>
    private void SetTeamInternal()
    {
        GameContext.Member[] members;
        if (G.GameContext.StageDesc.Type == RegionType.ARENATOWER)
        {
            var teams = G.GameContext.EndlessModeTeams;

            // set party for rendering
            for (int i = 0; i < teams.Count; ++i)
                _teams[i].SetActive(i == CurrentTeamIndex);

            members = teams[CurrentTeamIndex].Members;
        }
        else
        {
            _teams[0].gameObject.SetActive(true);
            members = G.GameContext.Members;
        }

        // apply current team
        for (int i = 0; i < members.Length; ++i)
        {
            if (members[i].CharacterId == 0)
                continue;

            var desc = members[i].CharacterDesc;
            // Slot i in the team array matches member i, so members beyond five would fall outside
            // the fixed array size.
            var cc = _teamCharacters[CurrentTeamIndex][i];
            _characters.Add(cc);
            _characterControllers.Add(cc.CharacterController);
            cc.SetShootingSkill(desc.ShootingSkillId, false);
            cc.CharacterController.SetEnable(true);

            if (cc.ActiveSkill != null)
                cc.ActiveSkill.TaggedIn();
        }

        BuildPartyPositions();
    }

    public void OnTagStart(int index)
    {
        StartCoroutine(ProcessTagStart(index));
    }

    /// <summary>
    /// The check is repeated inside the coroutine, and IsTagging stays true for the whole swap, so
    /// a second tag request during it is dropped.
    /// </summary>
    private IEnumerator ProcessTagStart(int index)
    {
        if (IsTaggable(index) == false)
            yield break;

        IsTagging = true;
        _controller.OnTagButtonUsed(index);
        yield return StartCoroutine(ProcessTagTeam(index));
        IsTagging = false;
    }

    /// <summary>
    /// Sets the new team index first, but the live lists still hold the old team until they are
    /// cleared below. The old team loses collision, active-skill state and control before it slides
    /// to the centre.
    /// </summary>
    private IEnumerator ProcessTagTeam(int teamIndex)
    {
        CurrentTeamIndex = teamIndex;

        foreach (var character in _characters)
        {
            character.Collision.SetEnable(false);
            if (character.ActiveSkill != null)
                character.ActiveSkill.TaggedOut();
            
            character.CharacterController.SetTrackerEnable(false);
            character.CharacterController.Collision.SetEnable(false);
            character.CharacterController.SetEnable(false);
        }

        // Runs in parallel and reads _characters[0] only after its delay, so it fires the tag
        // skill of whichever team is listed at that moment.
        StartCoroutine(ProcessExcuteTagSkill());

        float duration = G.GameSettings.EndlessTagMoveCenterDuration;
        StartCoroutine(ProcessMoveCenter(_characterControllers, duration, false));

        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(duration));

        foreach (var cc in _characterControllers)
        {
            // After reaching the centre, the outgoing team is tweened 35 units back along z while
            // the incoming team is prepared.
            TweenUtility.TweenTo(cc.transform, "localPosition", cc.transform.localPosition + new Vector3(0.0f, 0.0f, -35.0f),
                G.GameSettings.EndlessTagMoveBackDuration, false, 0.0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, true);
        }

        // Finished re-gathering
        ShowCoreEffect("EndlessTagMoveCenterEffect");

        foreach (var character in _characters)
        {
            // prevent animation overwriting while its playing move back motion.
            character.Animator.ResetAnimation();
            character.SetShootingSkill(0, false);
        }

        // The old team's lists are cleared before SetTeamInternal, which appends and would
        // otherwise mix both teams.
        _characters.Clear();
        _characterControllers.Clear();
        SetTeamInternal();
        foreach (var character in _characters)
            character.CharacterController.SetTrackerEnable(true);

        _controller.OnTeamTaggedReady(CurrentTeamIndex);
        StartCoroutine(ProcessGatherItems());

        // Reshuffles the finger split for the new team, because its member count can differ from
        // the old one.
        _idxList.Clear();
        for (int i = 0; i < _characterControllers.Count; ++i)
        {
            _characterControllers[i].StopMove();
            _idxList.Insert(UnityEngine.Random.Range(0, _idxList.Count), i);
        }

        // Assumes the rush start table has at least as many entries as the new team has
        // characters.
        for (int i = 0; i < _characterControllers.Count; ++i)
            _characterControllers[i].transform.position = G.GameSettings.EndlessTagRushStartPositions[i];

        // move with members
        StartCoroutine(ProcessMoveCenter(_characterControllers, G.GameSettings.EndlessTagRushDuration, true));

        // enlarge instantly
        foreach (var character in _characters)
        {
            // Starts each character at the rush scale and tweens it back to normal size over the
            // centre-move duration, not the rush duration.
            character.transform.localScale = new Vector3(G.GameSettings.EndlessTagRushScale, G.GameSettings.EndlessTagRushScale);
            TweenUtility.TweenTo(character.transform, "localScale", Vector3.one, duration);
        }

        // Enable character collision so that it can act vs enemy attack
        StartCoroutine(ProcessEnableCharacterCollision(true, G.GameSettings.EndlessTagRushInvincibleDuration));

        // stop moving after tag completed.
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(duration));
        foreach (var cc in _characterControllers)
            cc.StopMove();
        ShowCoreEffect("EndlessTagCoreEffect");
        ShowCharacterEffect("EndlessTagCharacterEffect");

        _controller.OnTeamTaggedFinish(CurrentTeamIndex);
    }

    /// <summary>
    /// Delays, then collects every dropped item for the controller; the delay counts fixed steps so
    /// it still ends correctly when time scale is 0.
    /// </summary>
    public IEnumerator ProcessGatherItems()
    {
        // timeScale이 0인동안에는 0초간 대기해울때(FixedFrame2개만큼) 제대로 안 되는 버그가 있어서 FixedUpdate로 변경함
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(G.GameSettings.EndlessTagGatherItemsDelay));
        ItemDropProcedure.GatherAllItem(_controller);
    }

    /// <summary>
    /// Each character moves by its own offset toward its entry in the centre table, whose x and y
    /// are applied to x and z. Progress t advances by fixedDeltaTime/duration per step: with a step
    /// of 0.02 and a duration of 0.5 that is 25 steps. A duration of 0 makes t infinite and ends
    /// after one step.
    /// </summary>
    public IEnumerator ProcessMoveCenter(List<GameCharacterController> characters, float duration, bool jump)
    {
        Vector3[] startPositions = characters.Select(p => p.transform.localPosition).ToArray();
        Vector3[] centerPositions = G.GameSettings.EndlessTagCenterPositions.ToArray();
        var jumpHeights = new float[characters.Count];

        // 각 캐릭터가 이동해야할 상대 거리.  가운데 기준
        for (int i = 0; i < characters.Count; ++i)
            centerPositions[i] -= startPositions[i];

        // Jump height is measured from each character's start height, so characters starting at
        // different heights follow arcs toward the same target height.
        if (jump == true)
        {
            for (int i = 0; i < characters.Count; ++i)
                jumpHeights[i] = G.GameSettings.EndlessTagJumpHeight - startPositions[i].y;
        }
        
        float t = 0.0f;
        while (t < 1.0f)
        {
            for (int i = 0; i < characters.Count; ++i)
            {
                if (jump == false)
                {
                    characters[i].transform.localPosition = new Vector3(startPositions[i].x + centerPositions[i].x * t,
                        startPositions[i].y, startPositions[i].z + centerPositions[i].y * t);
                    _characters[i].CharacterController.StopMove();
                }
                else
                {
                    // PingPong(t, 0.5) rises to 0.5 at t = 0.5 and falls back to 0 at t = 1, so
                    // the arc peaks halfway at half of the stored height.
                    characters[i].transform.localPosition = new Vector3(startPositions[i].x + centerPositions[i].x * t,
                        startPositions[i].y + jumpHeights[i] * Mathf.PingPong(t, 0.5f), startPositions[i].z + centerPositions[i].y * t);
                    _characters[i].CharacterController.StopMove();
                }
            }
            
            t = t < 1.0f ? t + Time.fixedDeltaTime / duration : 1.0f;
            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        // Snaps to the exact end offset and start height, since the last step of the loop can stop
        // short of t = 1.
        for (int i = 0; i < characters.Count; ++i)
        {
            if (jump == false)
            {
                characters[i].transform.localPosition = new Vector3(startPositions[i].x + centerPositions[i].x,
                    startPositions[i].y, startPositions[i].z + centerPositions[i].y);
                _characters[i].CharacterController.StopMove();
            }
            else
            {
                characters[i].transform.localPosition = new Vector3(startPositions[i].x + centerPositions[i].x,
                    startPositions[i].y, startPositions[i].z + centerPositions[i].y);
                _characters[i].CharacterController.StopMove();
            }
        }
    }

    /// <summary>
    /// Waits for the given time on fixed steps, then sets both collision components of every listed
    /// character; it reads _characters when the wait ends, not when it starts.
    /// </summary>
    public IEnumerator ProcessEnableCharacterCollision(bool enable, float duration)
    {
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(duration));

        foreach (var character in _characters)
        {
            character.CharacterController.Collision.SetEnable(enable);
            character.Collision.SetEnable(enable);
        }
    }

    /// <summary>
    /// Looks the particle up by name in the "Particle" pool and attaches it to the controller's
    /// core object.
    /// </summary>
    public void ShowCoreEffect(string particleName)
    {
        var pool = PoolManager.Pools["Particle"];
        var particle = pool.prefabs[particleName].GetComponent<ParticleSystem>();
        ParticleUtil.Spawn(ParticleCategory.Skill, particle, _controller.Core.transform, "Near", true, true);
    }

    public void ShowCharacterEffect(string particleName)
    {
        foreach (var character in _characters)
        {
            var pool = PoolManager.Pools["Particle"];
            var particle = pool.prefabs[particleName].GetComponent<ParticleSystem>();
            ParticleUtil.Spawn(ParticleCategory.Skill, particle, character.transform, "VeryNear", true, true);
        }
    }

    /// <summary>
    /// After the delay it also waits through any pause (time scale 0 or less), so the tag skill is
    /// never forced while the game is paused.
    /// </summary>
    private IEnumerator ProcessExcuteTagSkill()
    {
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(G.GameSettings.EndlessTagSkillDelay));

        while (Time.timeScale <= 0.0f)
        {
            yield return null;
        }

        if (_characters[0].TagSkill != null)
        {
            _characters[0].TagSkill.ForcedUse();
        }
    }

    /// <summary>
    /// Leader skills come from slot 0 when it is occupied, and also from slot 4 for the Full,
    /// Simple and FullSP coplay types.
    /// </summary>
    private static LeaderSkillItem[] GetLeaderSkillItems(GameContext.Member[] members, CoplayType coplayType)
    {
        var list = new List<LeaderSkillItem>();
        LeaderSkillItem[] items = members[0] != null && members[0].CharacterId != 0 ? members[0].GetLeaderSkillItems() : null;
        if (items != null)
            list.AddRange(items);

        if (coplayType == CoplayType.Full ||
            coplayType == CoplayType.Simple ||
            coplayType == CoplayType.FullSP)
        {
            LeaderSkillItem[] items2 = members[4] != null ? members[4].GetLeaderSkillItems() : null;
            if (items2 != null)
                list.AddRange(items2);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Loads the back-view skeleton and builds a billboarded body and a shadow under the parent. If
    /// either asset is missing, it logs and stops, leaving no body or animator; the caller still
    /// goes on to initialise the character.
    /// </summary>
    private IEnumerator ProcessLoadCharacterModel(Transform parent, int id)
    {
        var arg = new ResourceRequest<SkeletonDataAsset> { Id = id };
        yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterBackModel(arg));

        SkeletonDataAsset model = arg.Result;
        if (model == null)
        {
            G.Logger.ErrorFormat("[PartyController] 캐릭터 데이터를 찾을 수 없습니다. CharacterId={0}", id);
            yield break;
        }

        var shadowPrefab = Resources.Load<Transform>("Shadow");
        if (shadowPrefab == null)
        {
            G.Logger.ErrorFormat("[PartyController] 그림자 프리팹 로딩에 실패했습니다. CharacterId={0}", id);
            yield break;
        }

        var body = new GameObject("body");
        body.layer = LayerMask.NameToLayer("Near");
        body.transform.parent = parent;
        FastSpine spine = body.AddComponent<FastSpine>();
        spine.Load(model);
        body.AddComponent<CameraFacingBillboard>();

        Transform shadow = (Transform) Instantiate(shadowPrefab);
        shadow.name = "Shadow";
        CommonUtil.SetLayerInChildren(shadow.gameObject, LayerMask.NameToLayer("Near"));
        shadow.parent = parent;
        shadow.localRotation = shadowPrefab.localRotation;
        shadow.localPosition = Vector3.zero;

        
        CharacterAnimator.Create(parent.gameObject, body.transform, shadow);

        // 렌더 안함 처리
        if (G.GameContext.DevTestMode != null && G.GameContext.DevTestMode.HideRender)
        {
            spine.enabled = false;
            body.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// Attaches the character and its controller, sizing both to the player diameter. The attack
    /// modifier is 0.01 × (1 + awakening bonus) × attack power: a power of 200 with a bonus of 0.1
    /// gives 2.2, and party option 1 doubles that to 4.4.
    /// </summary>
    private void InitCharacter(GameObject parent, GameObject go, GameContext.Member member, Character desc, GameRule.AttackPowerItem attackPowerItem, int index, int teamIndex)
    {
        var skillComponent = go.AddComponent<GameCharacter>();
        skillComponent.SetController(_controller);
        var controller = parent.AddComponent<GameCharacterController>();
        controller.Init(_controller, skillComponent,
            new Vector2(G.GameSettings.PlayerRadius * 2, G.GameSettings.PlayerRadius * 2));

        // Slot 4 in a FullSP coplay is flagged so the character init can treat it as the
        // coplayer's character.
        bool isCoplayerCharacterData = index == 4 && G.GameContext.CoplayType == CoplayType.FullSP;
        skillComponent.Init(controller, new Vector2(G.GameSettings.PlayerRadius * 2, G.GameSettings.PlayerRadius * 2), parent.transform, desc, index, teamIndex, isCoplayerCharacterData);

        float attackDamageModifier = member.GetAwakeningValue(AwakeningSkillType.IncreaseAttackDamage);
        float skillCooldownModifier = member.GetAwakeningValue(AwakeningSkillType.IncreaseSkillCooldown);
        skillComponent.AttackDamageModifier = 0.01f * (1.0f + attackDamageModifier) * attackPowerItem.AttackPower;
        skillComponent.AttackCooldownModifier = 1.0f;
        skillComponent.AttackPower = attackPowerItem.AttackPower;

        if (G.GameContext.PartyOption == 1)
            skillComponent.AttackDamageModifier *= 2.0f;

        skillComponent.SkillCooldownModifier = skillCooldownModifier;
        controller.OnStart();
        // Leaves tracking and collision off; SetTeam or a tag turns them on only for the active
        // team.
        controller.SetTrackerEnable(false);
        controller.Collision.SetEnable(false);
        skillComponent.Collision.SetEnable(false);
        skillComponent.LoadShootingSkill(desc.ShootingSkill, false);
        if (desc.SubShootingSkill != null)
            skillComponent.LoadShootingSkill(desc.SubShootingSkill, false);
    }

    /// <summary>
    /// Party option 2 doubles the skill count. Each leader then adds its SkillPlus when attack
    /// power differs from its base, but a leader with the NotSpendSkillSp buff sets the count to 0
    /// and stops the loop. For example, a count of 1 becomes 2, then 4 with two leaders each giving
    /// 1.
    /// </summary>
    private void InitSkill(GameObject root, GameCharacter character, int skillId, LeaderSkillItem[] leaderSkillItems, GameRule.AttackPowerItem attackPowerItem)
    {
        var skill = InitSkillBase(skillId, character);
        if (skill != null)
        {
            skill.transform.parent = root.transform;

            character.ActiveSkillId = skillId;
            character.ActiveSkill = skill;

            var desc = ActiveSkill.Table[skillId];
            int adjustFactor = 0;
            if (G.GameContext.PartyOption == 2)
                adjustFactor = 1;
            skill.Count *= 1 + adjustFactor;
            foreach (var item in leaderSkillItems)
            {
                var leader = item.LeaderSkill;
                var leaderBuff = leader.GetBuffItem(LeaderBuffType.NotSpendSkillSp); 
                if (leaderBuff != null)
                {
                    skill.Count = 0;
                    break;
                }
                
                if (attackPowerItem.AttackPower != attackPowerItem.BaseAttackPower)
                {
                    skill.Count += leader.SkillPlus;
                }
            }

            // Skills flagged to start on cooldown begin with a full cooldown and are put into the
            // tagged-out state.
            if (desc.InitialCoolDownActivated)
            {
                skill.SetCoolDown(skill.GetCoolDown());
                skill.TaggedOut();
            }

            _controller.OnSkillInit(character.Index, skill.Use, desc.InitialCoolDownActivated, skill.RemainCoolTime, skill.GetCoolDown());
        }

        // 엔들리스 모드의 경우 캐릭터 0번에 택 스킬을 추가로 로드한다.
        if (G.GameContext.StageDesc.Type == RegionType.ARENATOWER && character.Index == 0)
        {
            // Element 1 maps to tag skill entry 0. An element of 0, or one past the table's end,
            // gets no tag skill.
            int index = (int)character.Element - 1;
            if (index < 0 || index >= G.GameSettings.EndlessTagSkillIds.Length)
                return;

            var tagSkill = InitSkillBase(G.GameSettings.EndlessTagSkillIds[index], character, G.GameSettings.EndlessTagCoolTime);
            if (tagSkill == null)
                return;

            tagSkill.transform.parent = root.transform;
            character.TagSkill = tagSkill;
        }
    }

    /// <summary>
    /// Returns null for id 0, an unknown id or a prefab that fails to load, and callers skip the
    /// skill in those cases. The override replaces the table cooldown, which is how tag skills get
    /// their shared cooldown.
    /// </summary>
    private SkillBase InitSkillBase(int skillId, GameCharacter character, float? overrideCoolDown = null)
    {
        if (skillId == 0)
            return null;

        var desc = ActiveSkill.Table[skillId];
        if (desc == null)
            return null;

        var skillPrefab = G.ResourceManager.LoadGameResource(skillId, "ActiveSkill");
        if (skillPrefab == null)
        {
            G.Logger.ErrorFormat("액티브 스킬 프리팹({0}) 로딩에 실패했습니다.", skillId);
            return null;
        }

        var instance = (GameObject)Instantiate(skillPrefab.gameObject);
        var skill = instance.GetComponent<SkillBase>();
        float coolDown = overrideCoolDown.HasValue ? overrideCoolDown.Value : desc.BaseCoolDown;
        skill.Init(_controller, character, desc.ParameterBases, desc.UseToggleAction, coolDown);
        return skill;
    }

    /// <summary>
    /// Builds one root per team with a five-slot array; arena tower stages have several teams and
    /// other stages have one. It loads each occupied slot's model before InitCharacter, then
    /// initialises skills in a second pass, and registers all preload entries with the loader. The
    /// index of -1 hides every team root until SetTeam shows the chosen one.
    /// </summary>
    public IEnumerator ProcessInit(GameResourcePoolLoader loader)
    {
        CurrentTeamIndex = -1;

        GameContext.Member[][] teams = G.GameContext.StageDesc.Type == RegionType.ARENATOWER ?
            G.GameContext.EndlessModeTeams.Select(p => p.Members).ToArray() : new[] {G.GameContext.Members};
        GameObject skillRoot = CommonUtil.AddChild(gameObject, "ActiveSkills");
        for (int i = 0; i < teams.Length; ++i)
        {
            GameContext.Member[] members = teams[i];
            var teamRoot = new GameObject(string.Format("Team_{0}", i));
            teamRoot.transform.parent = transform;
            teamRoot.transform.localPosition = Vector3.zero;
            _teams.Add(teamRoot);
            _teamCharacters.Add(new GameCharacter[5]);

            LeaderSkillItem[] leaderSkillItems = GetLeaderSkillItems(members, G.GameContext.CoplayType);
            Character[] characters = members.Select(m => m.CharacterDesc).ToArray();
            int[] levels = members.Select(m => (int)m.Level).ToArray();
            int[] powerLevels = members.Select(m => (int)m.PowerLevel).ToArray();
            int[] awakeningDataList = members.Select(m => m.AwakeningData).ToArray();
            // Attack power items are indexed by member slot, in the same order as the per-slot
            // arrays built just above.
            GameRule.AttackPowerItem[] attackPowerItems = GameRule.Data.GetAttackPowerItems(leaderSkillItems, characters, levels, powerLevels, awakeningDataList);

            for(int j = 0; j < members.Length; ++j)
            {
                if (members[j].CharacterId == 0)
                    continue;

                var cdesc = Character.Table[members[j].CharacterId];
                var root = new GameObject(string.Format("character_{0}", j));
                var characterGo = new GameObject(cdesc.Id.ToString());
                characterGo.transform.parent = root.transform;
                root.transform.parent = teamRoot.transform;

                yield return StartCoroutine(ProcessLoadCharacterModel(characterGo.transform, members[j].CharacterId));
                
                InitCharacter(root, characterGo, members[j], cdesc, attackPowerItems[j], j, i);
                _teamCharacters[i][j] = characterGo.GetComponent<GameCharacter>();
                loader.AddResourceEntries(_teamCharacters[i][j].GetPreloadEntries());
            }

            // 스킬 로딩 처리
            for(int j = 0; j < members.Length; ++j)
            {
                if (members[j].CharacterId == 0)
                    continue;

                InitSkill(skillRoot, _teamCharacters[i][j], members[j].SkillId, leaderSkillItems, attackPowerItems[j]);
                if (_teamCharacters[i][j].ActiveSkill != null)
                    loader.AddResourceEntries(_teamCharacters[i][j].ActiveSkill.GetPreloadEntries());
                if (_teamCharacters[i][j].TagSkill != null)
                    loader.AddResourceEntries(_teamCharacters[i][j].TagSkill.GetPreloadEntries());
            }
            
            teamRoot.SetActive(i == CurrentTeamIndex);
        }

        SetTeam();

        // Counters are reset after SetTeam, and _initialized is set last so the update loops start
        // only on a complete party.
        _partyPowerUpItemCount = 0;
        _partyAttackPower = 0.0f;
        _healDropPoint = 0;
        _initialized = true;
    }

    protected void Update()
    {
        if (!_initialized)
            return;

        if (!_isBlockInput)
            UpdateInput();
    }

    /// <summary>
    /// Shift-shooting groups fire only while the party is gathered under a press.
    /// </summary>
    protected void FixedUpdate()
    {
        if (!_initialized)
            return;

        if(IsGathering)
        {
            foreach (var group in _shiftShootingGroups.Values)
            {
                group.UpdateFire();
            }
        }
    }

    private class ClassEntity
    {
        public CharacterClass Class;
        public readonly List<int> Indexes = new List<int>();
    }

    /// <summary>
    /// Groups current members by class, using compacted indexes that skip empty slots so they match
    /// _characterControllers. Sorting gives Siege a 100 bonus, then 10 per member, then the class
    /// value: with equal bonus, a three-member class scores 30 + c and beats a two-member class
    /// unless the class values differ by 10 or more.
    /// </summary>
    private IEnumerable<ClassEntity> BuildClassEntity()
    {
        // 홀드는 사수보다 우선한다. (Siege.Class == 클래스)
        var entries = new List<ClassEntity>();
        var members = G.GameContext.StageDesc.Type == RegionType.ARENATOWER ? 
            G.GameContext.EndlessModeTeams[CurrentTeamIndex].Members : G.GameContext.Members;

        int j = 0;
        foreach (var t in members)
        {
            if (t.CharacterId == 0)
                continue;

            var cd = Character.Table[t.CharacterId];
            var entry = entries.Find(e => e.Class == cd.Class);
            if (entry == null)
            {
                entry = new ClassEntity
                {
                    Class = cd.Class
                };
                entries.Add(entry);
            }

            entry.Indexes.Add(j);
            j++;
        }

        return entries.OrderByDescending(e => (e.Class == CharacterClass.Siege ? 100 : 0) + e.Indexes.Count * 10 + (int)e.Class).ToArray();
    }

    /// <summary>
    /// Fills two rows, moving to row 1 once row 0 has members and adding a group would exceed 3.
    /// Trace with groups A [0,1], B [2,3], C [4]: A goes to row 0 as [0,1]. B would make 4, so row
    /// 1 gets [2,3]. C fits row 0 and, with no single member placed yet, is inserted at position 1:
    /// [0,4,1].
    /// </summary>
    private void BuildPartyPositions()
    {
        var ces = BuildClassEntity();

        var completed = new [] {new List<int>(), new List<int>()};
        var firstEntry = new bool[2];
        foreach (var ce in ces)
        {
            // A group larger than 3 still goes to row 0 when row 0 is empty, so a row can hold
            // more than three.
            int col = completed[0].Count > 0 && completed[0].Count + ce.Indexes.Count > 3 ? 1 : 0;
            if (firstEntry[col] == true)
            {
                if (ce.Indexes.Count > 1)
                {
                    completed[col].Insert(0, ce.Indexes[0]);
                    completed[col].AddRange(ce.Indexes.Skip(1));
                }
                else if (completed[col].Count > 1)
                {
                    completed[col].AddRange(ce.Indexes);
                }
                else
                {
                    completed[col].InsertRange(0, ce.Indexes);
                }
            }
            else
            {
                if (completed[col].Count > 1)
                {
                    completed[col].InsertRange(1, ce.Indexes);
                    firstEntry[col] = true;
                }
                else
                {
                    completed[col].AddRange(ce.Indexes);
                    if (ce.Indexes.Count == 1)
                        firstEntry[col] = true;
                }
            }
        }

        for (int i = 0; i < completed.Length; ++i)
        {
            // Rows sit 5 units apart in z, and members are spaced 9 apart in x, centred on 0:
            // three members get -9, 0 and 9. When both rows hold exactly two, row 1 widens to 19.
            float line = i * -5.0f;
            int lineCount = completed[i].Count;
            float offset = 9.0f;

            if (i == 1 && completed[0].Count == 2 && completed[1].Count == 2)
                offset += 10.0f;

            for (int j = 0; j < lineCount; j++)
            {
                float pos = j * offset - offset * (lineCount - 1) * 0.5f;

                _partyPositions[completed[i][j]].x = pos;
                _partyPositions[completed[i][j]].z = line;
            }
        }
    }

    /// <summary>
    /// Only characters using the basic shooting form join a group; the group is created on first
    /// entry.
    /// </summary>
    public void OnShiftShootingMemberEnter(GameCharacter character, int groupId)
    {
        if (character.CurrentShootingForm is BasicShootingFormBehaviour == false)
            return;

        ShiftShootingGroup group;
        if (_shiftShootingGroups.TryGetValue(groupId, out group) == false)
        {
            group = new ShiftShootingGroup();
            _shiftShootingGroups.Add(groupId, group);
        }

        group.AddMember(character);
    }

    public void OnShiftShootingMemberLeave(GameCharacter character, int groupId)
    {
        ShiftShootingGroup group;
        if (_shiftShootingGroups.TryGetValue(groupId, out group))
        {
            group.RemoveMember(character);
        }
    }

    /// <summary>
    /// Reads at most two touches. A began touch counts as the first press only when all read
    /// touches began this frame; otherwise it joins an existing press as pressing. A release fires
    /// only when all read touches ended together. Touches that start over the UI are suppressed by
    /// finger id until they end.
    /// </summary>
    private void UpdateInput()
    {
        if (Input.touchCount > 0)
        {
            int count = (Input.touchCount > 2) ? 2 : Input.touchCount;
            for (int i = 0; i < count; ++i)
            {
                Touch touch = Input.touches[i];
                if (touch.phase == TouchPhase.Began)
                {
                    // check whether its was already pressing
                    bool isFirstTouch = true;
                    for (int j = 0; j < Input.touches.Length; ++j)
                    {
                        // excepts touch is not began
                        if (j < count)
                        {
                            if (Input.touches[j].phase != TouchPhase.Began)
                            {
                                isFirstTouch = false;
                                break;
                            }
                        }
                    }

                    if (IsHoverUi(touch.position))
                    {
                        _suppressedTouches.Add(touch.fingerId);
                    }
                    else if (isFirstTouch)
                    {
                        OnInputPressed(touch.position);
                    }
                    else
                    {
                        OnInputPressing(touch.position, i, count);
                    }
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    if (_suppressedTouches.Contains(touch.fingerId) == false)
                    {
                        bool isLastTouch = true;
                        for (int j = 0; j < Input.touches.Length; ++j)
                        {
                            // excepts touch is not ended
                            if (j < count)
                            {
                                if (Input.touches[j].phase != TouchPhase.Ended)
                                {
                                    isLastTouch = false;
                                    break;
                                }
                            }
                        }

                        if (isLastTouch)
                        {
                            OnInputReleased(touch.position);
                        }
                    }
                    else
                    {
                        _suppressedTouches.Remove(touch.fingerId);
                    }
                }
                else
                {
                    if (_suppressedTouches.Contains(touch.fingerId) == false)
                        OnInputPressing(touch.position, i, count);
                }
            }
        }
        else if (Input.touchCount == 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (IsHoverUi(Input.mousePosition))
                {
                    _suppressedTouches.Add(-1);
                }
                else
                {
                    OnInputPressed(Input.mousePosition);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (_suppressedTouches.Contains(-1) == false)
                    OnInputReleased(Input.mousePosition);
                else
                    _suppressedTouches.Remove(-1);
            }
            else if (Input.GetMouseButton(0) && _suppressedTouches.Contains(-1) == false)
            {
                OnInputPressing(Input.mousePosition, 0, 1);
            }
        }
    }

    /// <summary>
    /// Casts from the UI camera against only the "NGUI" layer, up to that camera's far plane.
    /// </summary>
    private static bool IsHoverUi(Vector2 pos)
    {
        var cam = GetUiCamera();
        var ray = cam.ScreenPointToRay(pos);
        RaycastHit hit;
        int mask = 1 << LayerMask.NameToLayer("NGUI");
        if (Physics.Raycast(ray, out hit, cam.farClipPlane, mask))
            return true;
        return false;
    }

    private static Camera GetUiCamera()
    {
        return NGUITools.FindCameraForLayer(LayerMask.NameToLayer("NGUI"));
    }

    public void Press(Vector2 pos)
    {
        OnInputPressed(pos);
    }

    /// <summary>
    /// Simulates a two-finger press: one press, then one drag per finger. Clearing the suppression
    /// set means earlier UI-blocked fingers no longer block input.
    /// </summary>
    public void Press(Vector2 pos0, Vector2 pos1)
    {
        OnInputPressed(pos0);
        OnInputPressing(pos0, 0, 2);
        OnInputPressing(pos1, 1, 2);
        _suppressedTouches.Clear();
    }

    /// <summary>
    /// Ignored while already gathering. Each press reshuffles the finger split, and characters
    /// start gathering only when the ray hits the floor. Shift groups, the manual move count and
    /// the controller are updated even when it misses.
    /// </summary>
    private void OnInputPressed(Vector2 pos)
    {
        if (IsGathering)
            return;

        IsGathering = true;

        Ray ray = Camera.main.ScreenPointToRay(new Vector3(pos.x, pos.y, Camera.main.nearClipPlane));
        RaycastHit hit;
        int mask = 1 << LayerMask.NameToLayer("Floor");
        if (Physics.Raycast(ray, out hit, Camera.main.farClipPlane, mask))
        {
            _idxList = new List<int>();
            for (int i = 0; i < _characterControllers.Count; ++i)
                _idxList.Insert(UnityEngine.Random.Range(0, _idxList.Count), i);

            foreach (GameCharacterController controller in _characterControllers)
                controller.OnGatherStart(new Vector3(hit.point.x, 0, 0));
        }

        foreach (var group in _shiftShootingGroups.Values)
        {
            group.OnGathered();
        }

        // add manual move count
        G.GameContext.ManualMoveCount++;
        _controller.OnInputPressed();
    }

    /// <summary>
    /// With two touches, positions 0, 2, 4… in the shuffled order follow finger 0 and the rest
    /// follow finger 1. For order [2,0,3,1], finger 0 moves controllers 2 and 3 and finger 1 moves
    /// 0 and 1. Only the floor hit's x is used.
    /// </summary>
    private void OnInputPressing(Vector2 pos, int touchIndex, int touchCount)
    {
        if (!IsGathering || IsTagging)
            return;

        Ray ray = Camera.main.ScreenPointToRay(new Vector3(pos.x, pos.y, Camera.main.nearClipPlane));
        RaycastHit hit;
        int mask = 1 << LayerMask.NameToLayer("Floor");
        if (Physics.Raycast(ray, out hit, Camera.main.farClipPlane, mask))
        {
            for (int i = 0; i < _characterControllers.Count; ++i)
            {
                int modIndex = i % touchCount;
                if (touchIndex != modIndex)
                    continue;

                int controllerIndex = _idxList[i];
                _characterControllers[controllerIndex].OnGathering(new Vector3(hit.point.x,0,0));
            }
        }
    }

    /// <summary>
    /// Gathering always ends here, even if the ray misses the floor. On a hit, each controller is
    /// sent to its formation slot shifted by the hit's x.
    /// </summary>
    private void OnInputReleased(Vector2 pos)
    {
        if (!IsGathering)
            return;

        IsGathering = false;

        Ray ray = Camera.main.ScreenPointToRay(new Vector3(pos.x, pos.y, Camera.main.nearClipPlane));
        RaycastHit hit;
        int mask = 1 << LayerMask.NameToLayer("Floor");
        if (Physics.Raycast(ray, out hit, Camera.main.farClipPlane, mask))
        {
            for (int i = 0; i < _characterControllers.Count; ++i)
            {
                GameCharacterController controller = _characterControllers[i];
                controller.OnGatherEnd(
                    new Vector3(hit.point.x, 0),
                    new Vector3(_partyPositions[i].x + hit.point.x, _partyPositions[i].y, _partyPositions[i].z));
            }
        }

        _controller.OnInputReleased();
    }
}
