/*
 * Spaces out the shots of a group of characters so that they fire one after another instead of all
 * at once. Members sit in two dictionaries keyed by character Index. An ordered index list is
 * rebuilt on every add, remove or gather, and that rebuild also resets the turn. UpdateFire is
 * meant to be called repeatedly: it fires the current member only when the shared timer is no
 * longer Active, then restarts the timer for the next one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShiftShootingGroup
{
    private readonly Dictionary<int, GameCharacter> _members = new Dictionary<int, GameCharacter>();
    private readonly Dictionary<int, BasicShootingFormBehaviour> _shootingForms = new Dictionary<int, BasicShootingFormBehaviour>();
    /// <summary>
    /// Firing order, holding member indexes sorted by remaining attack cooldown with the shortest
    /// first; _shootIndex walks this list and wraps to 0.
    /// </summary>
    private readonly List<int> _memberIndexes = new List<int>(); 
    private readonly ActiveTimer _shootTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    private int _shootIndex;
    private float _maxCoolDown;

    public void AddMember(GameCharacter character)
    {
        // Dictionary.Add throws if a character with the same Index is already a member, and the
        // cast below throws if the current shooting form is not a BasicShootingFormBehaviour.
        _members.Add(character.Index, character);
        _shootingForms.Add(character.Index, (BasicShootingFormBehaviour)character.CurrentShootingForm);
        RebuildMembers();
    }

    public void RemoveMember(GameCharacter character)
    {
        _members.Remove(character.Index);
        _shootingForms.Remove(character.Index);
        RebuildMembers();
    }

    private void RebuildMembers()
    {
        _memberIndexes.Clear();
        _memberIndexes.AddRange(_members.Values.OrderBy(m => m.AttackCoolDownTimer.RemainTime).Select(m => m.Index));
        if (_memberIndexes.Any())
        {
            // The first shot waits for the member that is closest to ready.
            _shootTimer.Start(_members[_memberIndexes.First()].AttackCoolDownTimer.RemainTime);
        }
        _shootIndex = 0;
        UpdateMaxCoolDown();
    }

    private void UpdateMaxCoolDown()
    {
        var max = 0f;
        foreach (var form in _shootingForms.Values)
        {
            var coolTime = form.GetAttackCoolDownTime();
            if (coolTime > max)
            {
                max = coolTime;
            }
        }
        _maxCoolDown = max;
    }

    public void UpdateFire()
    {
        if (!_memberIndexes.Any())
        {
            return;
        }

        if (_shootTimer.Active)
        {
            return;
        }
        
        var memberCount = _memberIndexes.Count;

        _shootingForms[_memberIndexes[_shootIndex]].Fire();
        _shootIndex++;
        if (_shootIndex >= memberCount)
        {
            _shootIndex = 0;
            UpdateMaxCoolDown();
        }
        // The gap is at least the largest cooldown divided by the member count, but never shorter
        // than the next shooter's own remaining cooldown; for example, three members with a
        // largest cooldown of 1.5 fire no more often than every 0.5.
        _shootTimer.Start(Mathf.Max(_maxCoolDown/memberCount, _members[_memberIndexes[_shootIndex]].AttackCoolDownTimer.RemainTime));
    }

    public void OnGathered()
    {
        RebuildMembers();
    }
}
