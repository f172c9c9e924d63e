/*
 * Moves a player character each physics step and decides where it goes, whether it holds its
 * attack, which shooting skill it uses and which buff items it pulls in. Movement is one pending
 * command (_moveMode, _moveTarget, _moveSpeed): SetMove writes it and UpdateMove consumes it on
 * the next FixedUpdate. Gather input from the On* callbacks stores a clamped gather point and an
 * optional formation point. In manual mode UpdateAi turns these into moves; in auto-play it runs
 * the Auto, ToGather, Gather, ToAuto cycle. FixedUpdate dereferences what Init and OnStart create,
 * so both must run before SetEnable(true).
 */
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using UnityEngine;
using GameCommon;
using Random = UnityEngine.Random;

/// <summary>
/// 게임 캐릭터 컨트롤러.
/// AI 로직.
/// </summary>
[AddComponentMenu("Scripts/Game/GameCharacterController")]
public class GameCharacterController : MonoBehaviour
{
    /// <summary>
    /// Depth that GetZ returns; AI wander and engage moves offset their z from it.
    /// </summary>
    private const float StandardZ = -2.5f;

    /// <summary>
    /// Gather cycle, consulted only while the character can auto-play; SetAiState stamps the entry
    /// time of each state.
    /// </summary>
    private enum AiState
    {
        Auto,       // 자동 -> 집결로 이동, 자동 신호 전까지 정지
        ToGather,   // 집결까지 이동 -> 집결 도착시 집결
        Gather,     // 집결 -> 명령 없으면 자기 위치로 가서 -> 대기
        ToAuto,     // 대기 유예시간 -> 자동으로 돌아가기
    }

    // Unity Object
    private GameObject _go;
    private Transform _tf;

    // Other Component
    private GameController _controller;
    private GameCharacter _character;

    // 내부 구조
    private Vector3? _gatherPos;
    /// <summary>
    /// Formation point from the end of a gather drag; used once, after the current move finishes,
    /// then cleared.
    /// </summary>
    private Vector3? _formationPos;
    /// <summary>
    /// Set by OnGatherEnd so FixedUpdate clears _gatherPos right after the next AI pass, letting
    /// the final drop point be used for exactly one step.
    /// </summary>
    private bool _gatherStop;
    /// <summary>
    /// While true, all three gather callbacks return without storing anything.
    /// </summary>
    private bool _ignoreInputHandle;

    /// <summary>
    /// Created in OnStart; UpdateLooting and SetTrackerEnable dereference it, so OnStart must run
    /// first.
    /// </summary>
    private TargetTracker _buffItemTargetTracker;

    /// <summary>
    /// While active, UpdateAttack skips its enemy query, limiting it to once per
    /// PlayerAiAttackUpdateInterval.
    /// </summary>
    private readonly ActiveTimer _inTargetTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    /// <summary>
    /// Same throttle for UpdateShootingSkill, using PlayerShootingSkillUpdateInterval.
    /// </summary>
    private readonly ActiveTimer _shootingSkillUpdateTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    private bool _autoEvasionEnabled = true;
    /// <summary>
    /// Id of the evasion instance last dodged; -1 means none, and GetLastEvasionInstance resets it
    /// to -1 once the wave manager no longer returns that instance.
    /// </summary>
    private long _lastEvasionInstanceId = -1;
    /// <summary>
    /// True when no enemy is inside attack range; it starts true, UpdateAttack recomputes it, and
    /// entering ToGather sets it false.
    /// </summary>
    private bool _holdAttack = true;

    // 사용자 입력 처리
    //---------------------------------------------------------
    public bool IsEnabled { get; private set; }

    // AI
    //---------------------------------------------------------
    private Vector3 _detectionPosOffset;
    /// <summary>
    /// Half extents of the detection box used by the attack and shooting-skill queries.
    /// </summary>
    private Vector3 _detectionRange;
    /// <summary>
    /// Indexed by the (int) value of CharacterClass; the class with the lower entry is tested first
    /// in FindOptimalShootingSkillId. Only values 0 to 5 can be indexed.
    /// </summary>
    private readonly int[] _classOrderBias = { 0, 4, 3, 5, 2, 1 };
    
    // 집결지 이동 설정
    private bool _isMeleeForm;
    /// <summary>
    /// Set by OnShootingFormChanged and zero until it is first called.
    /// </summary>
    private float _attackRange;
    public CollisionInstance Collision;
    //---------------------------------------------------------
    // 이동 모드
    private int _moveMode;
    private Vector3 _moveTarget;
    private float _moveSpeed;

    // 집결 설정
    private AiState _aiState;
    /// <summary>
    /// Time.fixedTime at the last state change; ToAuto measures its grace period from it.
    /// </summary>
    private float _aiStateStartTime;

    // Awake is called when the script instance is being loaded.
    protected void Awake()
    {
        // Cached once so the per-step code does not call the gameObject and transform properties.
        _go = gameObject;
        _tf = transform;
    }

    /// <summary>
    /// Registers a collision box on the Player layer at the current x and z with the given
    /// footprint and leaves the controller disabled until SetEnable(true).
    /// </summary>
    public void Init(GameController controller, GameCharacter character, Vector2 size)
    {
        _controller = controller;
        _character = character;

        Collision = CollisionManager.CreateInstance(
            CollisionLayer.Player, _go, _tf.position.x, _tf.position.z, size.x, size.y);

        IsEnabled = false;
    }

    /// <summary>
    /// Builds the buff-item tracker on the Item layer and the enemy detection box. The box is
    /// offset ahead by half its length and has half extents of half the width and half the length,
    /// so it starts at the character. Example: a range2 of (20, 40) gives offset z 20 and half
    /// extents (10, 0, 20), covering x within 10 and 0 to 40 ahead.
    /// </summary>
    public void OnStart()
    {
        var range = G.GameSettings.PlayerBuffItemRange;

        var tracker = gameObject.AddComponent<TargetTracker>();
        tracker.NumberOfTargets = -1;
        tracker.TargetLayers = new[] { CollisionLayer.Item };
        tracker.PerimeterShape = TargetTracker.PerimeterShapes.Sphere;
        tracker.PerimeterPositionOffset = new Vector3(
            G.GameSettings.PlayerBuffItemRangeOffset.x,
            0,
            G.GameSettings.PlayerBuffItemRangeOffset.y);
        tracker.Range = new Vector3(range, range, 0);

        _buffItemTargetTracker = tracker;

        var range2 = G.GameSettings.PlayerTargetDetectionRange;
        _detectionPosOffset = new Vector3(0, 0, range2.y * 0.5f);
        _detectionRange = new Vector3(range2.x * 0.5f, 0, range2.y * 0.5f);
    }

    /// <summary>
    /// Gates every FixedUpdate; while false nothing moves, queries or syncs the collision box.
    /// </summary>
    public void SetEnable(bool isEnable)
    {
        IsEnabled = isEnable;
    }

    public bool HoldAttack
    {
        get { return _holdAttack; }
    }

    public void SetAutoEvasion(bool isActive)
    {
        _autoEvasionEnabled = isActive;
    }

    /// <summary>
    /// Besides the flag, resets the AI to Gather; with no gather or formation point pending, that
    /// leads to ToAuto and, after PlayerGatherStopTime, back to Auto.
    /// </summary>
    public void IgnoreInputHandle(bool ignore)
    {
        _ignoreInputHandle = ignore;
        SetAiState(AiState.Gather);
    }

    public void SetTrackerEnable(bool enable)
    {
        _buffItemTargetTracker.enabled = enable;
    }

    /// <summary>
    /// Drops any pending gather and formation points and issues a mode-0 move to the current spot,
    /// so UpdateMove does nothing and UpdateMovement may pick a new move on the next step.
    /// </summary>
    public void StopMove()
    {
        _gatherPos = null;
        _formationPos = null;
        SetMove(_tf.localPosition, G.GameSettings.PlayerGatheringMoveSpeed, 0);
    }

    /// <summary>
    /// Ignored while input is ignored, movement is held or the character is an adventurer;
    /// otherwise stores the point with x clamped to the move limit.
    /// </summary>
    public void OnGatherStart(Vector3 pos)
    {
        if (_ignoreInputHandle || _character.HoldMove || _character.IsAdventurer)
        {
            return;
        }

        pos.x = ClampXRange(pos.x);
        _gatherPos = pos;
    }

    /// <summary>
    /// Called repeatedly during a drag with the same guards as OnGatherStart, updating the gather
    /// point that the AI follows.
    /// </summary>
    public void OnGathering(Vector3 pos)
    {
        if (_ignoreInputHandle || _character.HoldMove || _character.IsAdventurer)
        {
            return;
        }

        pos.x = ClampXRange(pos.x);
        _gatherPos = pos;
    }

    /// <summary>
    /// Stores the final point and formation point and sets _gatherStop, so the final point lasts
    /// one FixedUpdate and the formation move follows.
    /// </summary>
    public void OnGatherEnd(Vector3 pos, Vector3 formation)
    {
        if (_ignoreInputHandle || _character.HoldMove || _character.IsAdventurer)
        {
            return;
        }

        pos.x = ClampXRange(pos.x);
        _gatherPos = pos;
        _formationPos = formation;
        _gatherStop = true;
    }

    /// <summary>
    /// Caches whether the form is melee and its attack range; with no form, the detection length
    /// PlayerTargetDetectionRange.y is used instead.
    /// </summary>
    public void OnShootingFormChanged()
    {
        _isMeleeForm = _character.CurrentShootingForm is MeleeFormBehaviour;

        var shootingForm = _character.CurrentShootingForm;
        _attackRange = shootingForm != null
            ? shootingForm.GetAttackRange()
            : G.GameSettings.PlayerTargetDetectionRange.y;
    }

    /// <summary>
    /// targetPos로 이동하는 명령 설정.
    /// </summary>
    private void SetMove(Vector3 target, float speed, int moveMode = 1)
    {
        // Only x is clamped to the move limit; y and z are taken as given.
        _moveMode = moveMode;
        _moveTarget = new Vector3(ClampXRange(target.x), target.y, target.z);
        _moveSpeed = speed;
    }

    /// <summary>
    /// 현재 설정된 명령대로 이동.
    /// 다른 로직에 알리지 않고 위치 갱신함.
    /// </summary>
    private void UpdateMove()
    {
        // A fainted or held character keeps its pending command, and the command resumes once the
        // condition ends.
        if (_character.IsFaint || _character.HoldMove)
        {
            return;
        }

        if (_moveMode <= 0)
        {
            return;
        }

        var dist = Vector3.Distance(_moveTarget, _tf.localPosition);
        // Reaching the target exactly ends the command and also avoids dividing by zero below.
        if (dist < Mathf.Epsilon)
        {
            _moveMode = 0;
            _tf.localPosition = _moveTarget;
            return;
        }

        // r is the fraction of the remaining distance covered this step, so the lerp advances
        // exactly speed * fixedDeltaTime. Example: speed 10, step 0.02 and distance 4 give r 0.05,
        // a move of 0.2; once the distance is 0.2 or less, r reaches 1 and the position snaps to
        // the target.
        var r = (_moveSpeed * Time.fixedDeltaTime) / dist;
        if (r >= 1)
        {
            _moveMode = 0;
            _tf.localPosition = _moveTarget;
        }
        else
        {
            var position = Vector3.Lerp(_tf.localPosition, _moveTarget, r);
            _tf.localPosition = position;
        }
    }

    /// <summary>
    /// Keeps x within plus or minus PlayerMoveLimit.
    /// </summary>
    private static float ClampXRange(float x)
    {
        return Mathf.Clamp(x, -G.GameSettings.PlayerMoveLimit, G.GameSettings.PlayerMoveLimit);
    }

    /// <summary>
    /// Both branches return StandardZ, so the melee flag does not change the result.
    /// </summary>
    private float GetZ()
    {
        if (_isMeleeForm)
        {
            return StandardZ;
        }

        return StandardZ;
    }

    /// <summary>
    /// Uses absolute differences, so monsters behind count too; the x window is a fixed 10 units
    /// and the z window is _attackRange.
    /// </summary>
    private bool IsMonsterInRange(GameMonster target)
    {
        var pos = _tf.position;
        var dx = Mathf.Abs(target.transform.position.x - pos.x);
        var dz = Mathf.Abs(target.Position.z - pos.z);
        if (dx < 10.0f && dz < _attackRange)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Higher AiEngagePriority always wins; within equal priority the lowest score wins. Score is
    /// dz + (10 / (2 * PlayerMoveLimit)) * dx - 10. Example with limit 10: dz 8, dx 4 scores 0,
    /// while dz 6, dx 10 scores 1, so the first wins. Monsters with negative priority never pass,
    /// and an empty list returns null.
    /// </summary>
    private GameMonster FindNearestTarget(IEnumerable<GameMonster> targets)
    {
        // 몬스터가 현재 스폰 상태일때 제일 가까운 몬스터 반환
        var pos = _tf.position;
        GameMonster target = null;
        float minDist = 100000;
        int maxPriority = 0;

        foreach (var t in targets)
        {
            var dz = Mathf.Abs(t.Position.z - pos.z);
            var dx = Mathf.Abs(t.Position.x - pos.x);

            // 정면에 가까운 몬스터 선택 우선시.
            var alpha = (10 / (G.GameSettings.PlayerMoveLimit * 2)) * dx;
            var beta = 10;

            var score = dz + alpha - beta;

            var priority = t.Descriptor.AiEngagePriority;
            if (priority < maxPriority)
            {
                continue;
            }

            // Ties keep the earlier monster because an equal score is skipped.
            if (priority == maxPriority && score >= minDist)
            {
                continue;
            }

            target = t;
            minDist = score;
            maxPriority = priority;
        }

        return target;
    }

    /// <summary>
    /// Spawned monsters whose z gap is under attack range plus half their depth and whose x lies
    /// within the move limit widened by half their width. ToArray makes the caller enumerate a
    /// fixed snapshot.
    /// </summary>
    private IEnumerable<GameMonster> GetAttackableTargets()
    {
        return (from m in _controller.WaveManager.GetSpawnedMonsters()
                where
                    Mathf.Abs(m.Position.z - _tf.position.z) < _attackRange + m.Collision.Size.y * 0.5f &&
                    Mathf.Abs(m.Position.x) <= G.GameSettings.PlayerMoveLimit + m.Collision.Size.x * 0.5f
                select m).ToArray();
    }

    /// <summary>
    /// Order matters: UpdateMove applies the command from the previous step, then skills and AI may
    /// issue a new command, _gatherStop clears the one-shot gather point only after the AI has read
    /// it, and the collision box is synced last.
    /// </summary>
    protected void FixedUpdate()
    {
        if (!IsEnabled)
        {
            return;
        }

        UpdateMove();
        UpdateShootingSkill();
        UpdateAi();

        // 집결 이동 관련
        if (_gatherStop)
        {
            _gatherPos = null;
            _gatherStop = false;
        }

        UpdateLooting();

        CollisionManager.SetPosition(Collision, _tf.position);
    }

    /// <summary>
    /// AI 상태 변경.
    /// </summary>
    private void SetAiState(AiState state)
    {
        // Every transition goes through here so that ToAuto's grace timer starts on entry.
        _aiState = state;
        _aiStateStartTime = Time.fixedTime;
    }

    /// <summary>
    /// 자동 입력 모드 로직.
    /// </summary>
    private void UpdateAi()
    {
        // In manual mode the character follows the gather point at gathering speed; once it is
        // released and the current move has ended, it walks to the formation point once at a tenth
        // of that speed.
        if (!_character.CanAutoPlay)
        {
            // 수동조작 모드
            if (_gatherPos != null)
            {
                SetMove(_gatherPos.Value, G.GameSettings.PlayerGatheringMoveSpeed);
            }
            else if (_formationPos != null && _moveMode == 0)
            {
                SetMove(_formationPos.Value, G.GameSettings.PlayerGatheringMoveSpeed / 10);
                _formationPos = null;
            }
            return;
        }

        switch (_aiState)
        {
            // Auto runs attack check, evasion and wandering, then lets gather input override them
            // by entering ToGather at the start speed.
            case AiState.Auto:
                UpdateAttack();
                UpdateEvasion();
                UpdateMovement();

                // 이동 명령이 들어오면 중지하고 이동 시작
                if (_gatherPos != null)
                {
                    SetAiState(AiState.ToGather);
                    _holdAttack = false;
                    SetMove(_gatherPos.Value, G.GameSettings.PlayerGatherStartMoveSpeed);
                }

                break;
            // Retargets when the drag point moves and enters Gather when the move completes; both
            // values have x clamped, so the comparison is consistent.
            case AiState.ToGather:
                // 목표 지점 갱신
                if (_gatherPos != null && _gatherPos.Value != _moveTarget)
                {
                    SetMove(_gatherPos.Value, G.GameSettings.PlayerGatherStartMoveSpeed);
                }

                if (_moveMode == 0)
                {
                    SetAiState(AiState.Gather);
                }

                break;
            // Follows the drag; after release it waits for the move to end, sends the character to
            // its formation point and enters ToAuto, and without a formation point it enters
            // ToAuto at once.
            case AiState.Gather:
                // 집결 처리
                if (_gatherPos != null)
                {
                    SetMove(_gatherPos.Value, G.GameSettings.PlayerGatheringMoveSpeed);
                }
                else if (_formationPos != null)
                {
                    if (_moveMode == 0)
                    {
                        SetMove(_formationPos.Value, G.GameSettings.PlayerGatheringMoveSpeed / 10);
                        _formationPos = null;
                        SetAiState(AiState.ToAuto);
                    }
                }
                else
                {
                    SetAiState(AiState.ToAuto);
                }

                break;
            // The timeout is checked first, so if it has expired, new gather input is picked up by
            // Auto on the following step instead.
            case AiState.ToAuto:
                if (Time.fixedTime - _aiStateStartTime > G.GameSettings.PlayerGatherStopTime)
                {
                    SetAiState(AiState.Auto);
                }
                else if (_gatherPos != null)
                {
                    SetAiState(AiState.ToGather);
                    SetMove(_gatherPos.Value, G.GameSettings.PlayerGatherStartMoveSpeed);
                }

                break;
        }
    }

    /// <summary>
    /// Throttled enemy query over the detection box. The attack is held when nothing is found or
    /// every target is at least attack range plus half its depth ahead. Example: range 15 and depth
    /// 2 give a threshold of 16, so an enemy 20 ahead keeps the hold and one 10 ahead releases it.
    /// </summary>
    private void UpdateAttack()
    {
        // 타겟 유닛 검색 중지상태면 다시 안 함.
        if (_inTargetTimer.Active)
        {
            return;
        }

        _inTargetTimer.Start(G.GameSettings.PlayerAiAttackUpdateInterval);

        // The offset is rotated by the facing so the box sits in front of the character; the half
        // extents are not rotated.
        var detectionPos = _tf.position + Quaternion.LookRotation(_tf.forward) * _detectionPosOffset;

        var detectionMinX = detectionPos.x - _detectionRange.x;
        var detectionMinZ = detectionPos.z - _detectionRange.z;
        var detectionMaxX = detectionPos.x + _detectionRange.x;
        var detectionMaxZ = detectionPos.z + _detectionRange.z;

        CollisionInfo[] targets;
        int targetCount;

        CollisionManager.QueryByBox(
            CollisionLayer.Enemy, detectionMinX, detectionMinZ, detectionMaxX, detectionMaxZ,
            -1, CollisionPredicate.TargetablePredicate, out targets, out targetCount);

        // 공격 유효 범위 안에 적이 없으면 공격 보류
        _holdAttack = targetCount == 0 || targets
                                              .Take(targetCount)
                                              .All(t => (t.Go.transform.position.z - _tf.position.z) >=
                                                        _attackRange + t.Targetable.CollisionSize.y * 0.5f);
    }

    /// <summary>
    /// Returns the x where a line from point bp along direction bf reaches z = cz. Example: bp (2,
    /// 10), bf (-0.5, -1), cz 0 give dz 10 and x -3. UpdateEvasion calls it only for a non-null
    /// transform whose forward z was filtered to be negative, so bf.y is not zero there.
    /// </summary>
    private static float GetCollisionPoint(Vector2 bp, Vector2 bf, float cz)
    {
        var dz = (cz - bp.y) / bf.y;
        var cx = bp.x + bf.x * dz;
        return cx;
    }

    /// <summary>
    /// Picks the candidate closest to the player by squared distance. It skips instances whose
    /// transform faces +z or sideways, those more than 7.5 units beyond touching in x, those whose
    /// front edge is behind the player's rear edge, and those whose rear edge is over 30 ahead of
    /// the player's front edge.
    /// </summary>
    private EvasionInstance FindNearestEvasionInstance()
    {
        var widthHalf = Collision.Size * 0.5f;

        EvasionInstance nearest = null;
        float nearestDistance = 0;
        foreach (var inst in _controller.WaveManager.GetEvasionInstances())
        {
            var evTf = inst.Tf;
            if (evTf != null)
            {
                if (evTf.forward.z >= 0)
                {
                    continue;
                }
            }

            // Without a transform, Offset alone is the position.
            var evPos = evTf != null ? evTf.position + inst.Offset : inst.Offset;
            var evWidthHalf = inst.Size * 0.5f;

            // 위치체크
            // - 좌우 이동시 괴리가 크면 제외
            if (Mathf.Abs(evPos.x - _tf.position.x) > evWidthHalf.x + widthHalf.x + 7.5f)
            {
                continue;
            }

            if (_tf.position.z - widthHalf.y > evPos.z + evWidthHalf.y)
            {
                continue;
            }

            if (evPos.z - evWidthHalf.y - (_tf.position.z + widthHalf.y) > 30f)
            {
                continue;
            }

            // - 플레이어에 가장 가까운 인스턴스 선택
            var distance = Vector3.SqrMagnitude(evPos - _tf.position);
            if (nearest != null && distance >= nearestDistance)
            {
                continue;
            }

            nearest = inst;
            nearestDistance = distance;
        }

        return nearest;
    }

    /// <summary>
    /// 회피 처리.
    /// </summary>
    private void UpdateEvasion()
    {
        if (!_autoEvasionEnabled)
        {
            return;
        }

        if (_character.IsFaint || _character.HoldMove)
        {
            return;
        }

        if (_moveMode >= 2)
        {
            return;
        }

        // 이벤트가 가장 가까운지?
        var nearest = FindNearestEvasionInstance();
        if (nearest == null)
        {
            return;
        }

        // Read before the id is overwritten, so it refers to the previously dodged instance.
        var lastEvasionInst = GetLastEvasionInstance();
        _lastEvasionInstanceId = nearest.Id;

        // 현재 타겟을 기준으로 가장 가까운 안전 지점으로 이동.
        var instPos = nearest.Position;
        var instDir = nearest.Tf != null ? nearest.Tf.forward : Vector3.back;
        var instWidthHalf = nearest.Size * 0.5f;
        var widthHalf = Collision.Size * 0.5f;

        float unsafeX0, unsafeX1;

        var instLeft = instPos.x - instWidthHalf.x;
        var instRight = instPos.x + instWidthHalf.x;
        var instFront = instPos.z + instWidthHalf.y;
        var instBack = instPos.z - instWidthHalf.y;

        // A hazard moving straight along z covers only its own width. A slanted one is traced from
        // its leading and trailing corners along its direction to the player's front and rear z.
        if (System.Math.Abs(instDir.x) < Mathf.Epsilon)
        {
            unsafeX0 = instLeft;
            unsafeX1 = instRight;
        }
        else if (instDir.x < 0)
        {
            unsafeX0 = GetCollisionPoint(new Vector2(instLeft, instFront), new Vector2(instDir.x, instDir.z),
                _tf.position.z - widthHalf.y);
            unsafeX1 = GetCollisionPoint(new Vector2(instRight, instBack), new Vector2(instDir.x, instDir.z),
                _tf.position.z + widthHalf.y);
        }
        else
        {
            unsafeX0 = GetCollisionPoint(new Vector2(instLeft, instBack), new Vector2(instDir.x, instDir.z),
                _tf.position.z + widthHalf.y);
            unsafeX1 = GetCollisionPoint(new Vector2(instRight, instFront), new Vector2(instDir.x, instDir.z),
                _tf.position.z - widthHalf.y);
        }

        unsafeX0 -= widthHalf.x;
        unsafeX1 += widthHalf.x;

        // 회피 방향 결정
        // - 이미 안전 지점에 있으면 제자리에 정지
        if (_tf.position.x < unsafeX0 || _tf.position.x > unsafeX1)
        {
            SetMove(
                new Vector3(_tf.localPosition.x, _tf.localPosition.y, _tf.localPosition.z),
                G.GameSettings.PlayerAiEvasionSpeed, 2);
        }
        else
        {
            // Adds one more unit of margin on each side beyond the player's half width.
            unsafeX0 -= 1.0f;
            unsafeX1 += 1.0f;

            float safeX;

            // If one side is past the move limit the other side is used; otherwise the side
            // farther from a different, previously dodged hazard, or else the nearer side. SetMove
            // clamps the result.
            if (unsafeX0 <= -G.GameSettings.PlayerMoveLimit)
            {
                safeX = unsafeX1;
            }
            else if (unsafeX1 >= G.GameSettings.PlayerMoveLimit)
            {
                safeX = unsafeX0;
            }
            else if (lastEvasionInst != null && lastEvasionInst.Id != nearest.Id)
            {
                // 이전 회피에서 거리가 먼곳으로 이동함.
                var lastX = lastEvasionInst.Position.x;
                safeX = Mathf.Abs(lastX - unsafeX0) < Mathf.Abs(lastX - unsafeX1) ? unsafeX1 : unsafeX0;
            }
            else
            {
                safeX = Mathf.Abs(unsafeX0 - _tf.position.x) < Mathf.Abs(unsafeX1 - _tf.position.x)
                    ? unsafeX0
                    : unsafeX1;
            }

            // 이벤트와의 Z 거리가 멀수록 느리게 이동함.
            // - 20~30 미터 = 100~50%
            var dz = Mathf.Abs(_tf.position.z - instPos.z);
            // The factor is 0.5 plus half of one minus the clamped (dz - 20) / 10; for example, dz
            // 25 gives 0.75.
            var speed = (1 - Mathf.Clamp((dz - 20) / (20 - 10), 0, 1)) * (1 - 0.5f) + 0.5f;

            SetMove(
                new Vector3(safeX, _tf.localPosition.y, _tf.localPosition.z),
                G.GameSettings.PlayerAiEvasionSpeed * speed, 2);
        }
    }

    /// <summary>
    /// Runs only when idle and free to move. An in-range target gets a small random step of -0.8 to
    /// 4 toward its side at depth GetZ. An out-of-range target gets a move to its x plus 3 to 9
    /// past it, with z jittered by up to 5. With no target, the character drifts up to 2 units.
    /// </summary>
    private void UpdateMovement()
    {
        if (_character.IsFaint || _character.HoldMove)
        {
            return;
        }

        if (_moveMode > 0)
        {
            return;
        }

        var targets = GetAttackableTargets();
        var target = FindNearestTarget(targets);
        if (target != null)
        {
            var distX = target.Position.x - _tf.position.x;
            if (IsMonsterInRange(target))
            {
                var x = _tf.localPosition.x;
                if (distX >= 0)
                {
                    x += Random.Range(-0.8f, 4.0f);
                }
                else
                {
                    x -= Random.Range(-0.8f, 4.0f);
                }

                SetMove(new Vector3(x, _tf.localPosition.y, GetZ()), G.GameSettings.PlayerAiMoveSpeed);
            }
            else
            {
                var x = _tf.localPosition.x + distX;
                if (distX >= 0)
                {
                    x += Random.Range(3.0f, 9.0f);
                }
                else
                {
                    x -= Random.Range(3.0f, 9.0f);
                }

                // 전진
                var z = Random.Range(-5.0f, 5.0f);

                var isEvasionIssued = false;
                var lastEvasionInst = GetLastEvasionInstance();
                if (lastEvasionInst != null)
                {
                    // Engages at the slower move speed while the last dodged hazard's front edge
                    // still reaches the player's rear edge.
                    isEvasionIssued =
                        lastEvasionInst.Position.z + (lastEvasionInst.Size.y * 0.5f) >=
                        _tf.position.z - (Collision.Size.y * 0.5f);
                }

                SetMove(new Vector3(x, _tf.localPosition.y, GetZ() + z), isEvasionIssued ? G.GameSettings.PlayerAiMoveSpeed : G.GameSettings.PlayerAiEngageSpeed);
            }
        }
        else
        {
            var x = _tf.localPosition.x;

            // Drifts toward the first spawned monster's side when any exist, otherwise randomly.
            if (_controller.WaveManager.GetSpawnedMonsters().Any())
            {
                var distX = _controller.WaveManager.GetSpawnedMonsters().First().Position.x - _tf.position.x;

                if (distX > 0)
                {
                    x += Random.Range(0.0f, 2.0f);
                }
                else
                {
                    x -= Random.Range(0.0f, 2.0f);
                }
            }
            else
            {
                x += Random.Range(-2.0f, 2.0f);
            }

            var z = Random.Range(-2.0f, 2.0f);

            SetMove(new Vector3(x, _tf.localPosition.y, GetZ() + z), G.GameSettings.PlayerAiMoveSpeed);
        }
    }

    /// <summary>
    /// Looks up the recorded id and forgets it once the instance is gone, so later calls return
    /// null without another lookup.
    /// </summary>
    private EvasionInstance GetLastEvasionInstance()
    {
        if (_lastEvasionInstanceId == -1)
        {
            return null;
        }

        var inst = _controller.WaveManager.GetEvasionInstance(_lastEvasionInstanceId);
        if (inst == null)
        {
            _lastEvasionInstanceId = -1;
        }

        return inst;
    }

    /// <summary>
    /// Each step every tracked object carrying a BuffItemDrop is told to home in on this character.
    /// </summary>
    private void UpdateLooting()
    {
        foreach (var tgt in _buffItemTargetTracker.Targets)
        {
            var item = tgt.GetComponent<BuffItemDrop>();
            if (item != null)
            {
                item.SetTarget(_tf);
            }
        }
    }

    /// <summary>
    /// Only characters with a subclass switch skills, and not while the party TransformClass
    /// condition is active. It reuses the attack detection box and changes the skill only when the
    /// choice differs.
    /// </summary>
    private void UpdateShootingSkill()
    {
        if (_character.Descriptor.SubClass == CharacterClass.None)
        {
            return;
        }

        var transformClass = _controller.Party.GetCondition(PartyCondition.TransformClass);
        if (transformClass.Active)
        {
            return;
        }

        // 타겟 유닛 검색 중지상태면 다시 안 함.
        if (_shootingSkillUpdateTimer.Active)
        {
            return;
        }

        _shootingSkillUpdateTimer.Start(G.GameSettings.PlayerShootingSkillUpdateInterval);

        var detectionPos = _tf.position + Quaternion.LookRotation(_tf.forward) * _detectionPosOffset;

        var detectionMinX = detectionPos.x - _detectionRange.x;
        var detectionMinZ = detectionPos.z - _detectionRange.z;
        var detectionMaxX = detectionPos.x + _detectionRange.x;
        var detectionMaxZ = detectionPos.z + _detectionRange.z;

        CollisionInfo[] targets;
        int targetCount;

        CollisionManager.QueryByBox(
            CollisionLayer.Enemy, detectionMinX, detectionMinZ, detectionMaxX, detectionMaxZ,
            -1, CollisionPredicate.TargetablePredicate, out targets, out targetCount);

        var skillId = FindOptimalShootingSkillId(targets, targetCount);
        if (skillId != _character.CurrentShootingSkillId)
        {
            _character.SetShootingSkill(skillId);
        }
    }

    /// <summary>
    /// The class with the lower bias is tested first: its skill is returned if it suits the
    /// targets, else the other class's skill. Example: Class value 1 (bias 4) and SubClass value 5
    /// (bias 1): 4 &lt; 1 is false, so the subclass is tested first.
    /// </summary>
    private int FindOptimalShootingSkillId(CollisionInfo[] targets, int targetCount)
    {
        var resultTargets = targets.Take(targetCount);
        return _classOrderBias[(int) _character.Descriptor.Class] <
               _classOrderBias[(int) _character.Descriptor.SubClass]
            ? IsOptimalShootingClass(_character.Descriptor.Class, resultTargets)
                ? _character.Descriptor.ShootingSkillId
                : _character.Descriptor.SubShootingSkillId
            : IsOptimalShootingClass(_character.Descriptor.SubClass, resultTargets)
                ? _character.Descriptor.SubShootingSkillId
                : _character.Descriptor.ShootingSkillId;
    }

    /// <summary>
    /// Archer and Warrior need any target with a z gap under their range, including targets behind.
    /// Mage and Shaman count targets as described below. Priest and any unlisted class return
    /// false.
    /// </summary>
    private bool IsOptimalShootingClass(CharacterClass characterClass, IEnumerable<CollisionInfo> targets)
    {
        switch (characterClass)
        {
            case CharacterClass.Archer:
                return targets.Any(t => t.Go.transform.position.z - _tf.position.z < G.GameSettings.ArcherClassTargetDetectionRange);

            case CharacterClass.Mage:
                var i = 0;
                // Nearest first by z; reaching MageClassTargetDetectionCount returns true before
                // the last target's resistance is checked. Example: with count 3, two unresisted
                // targets followed by any third return true, while a resisted first target returns
                // false.
                foreach (var target in targets.OrderBy(t => t.Go.transform.position.z))
                {
                    i++;
                    if (i >= G.GameSettings.MageClassTargetDetectionCount)
                    {
                        return true;
                    }

                    if (target.Go.GetComponent<PenetrationResistance>() != null)
                    {
                        return false;
                    }
                }
                return false;

            case CharacterClass.Priest:
                return false;

            case CharacterClass.Shaman:
                // Shaman is true only when a circle around the nearest target, capped at
                // ShamanClassTargetDetectionCount results, returns exactly that many; no targets
                // returns false.
                var nearest = targets.OrderBy(t => t.Go.transform.position.z).FirstOrDefault();
                if (nearest == null)
                {
                    return false;
                }

                var pos = nearest.Go.transform.position;
                CollisionInfo[] chainTargets;
                int chainTargetCount;
                CollisionManager.QueryByCircle(CollisionLayer.Enemy, pos.x, pos.z,
                    G.GameSettings.ShamanClassTargetHitRange, G.GameSettings.ShamanClassTargetDetectionCount,
                    CollisionPredicate.TargetablePredicate,
                    out chainTargets, out chainTargetCount);

                return chainTargetCount == G.GameSettings.ShamanClassTargetDetectionCount;

            case CharacterClass.Warrior:
                return targets.Any(t => t.Go.transform.position.z - _tf.position.z < G.GameSettings.WarriorClassTargetDetectionRange);
        }

        return false;
    }
}
