/*
 * Tallies tutorial events from listener callbacks: monster deaths (worked out from drops in the
 * reported remaining count), power-up buffs and skill uses, and passes intro stage clear on to an
 * optional callback.
 */
using System;

public class TutorialGameControlListner : GameControlListener
{
    public Action IntroStageClearCallback;

    public int MonsterDeadCount
    {
        get { return _monsterDeadCount; }
    }

    public int PowerUpBuffCount { get; private set; }

    public int SkillUseCount { get; private set; }

    public override void OnMonsterCountUpdated(int remainCount)
    {
        // Only a drop counts as deaths. For example, going from 5 to 3 adds 2, while a rise to 6
        // adds nothing and just becomes the new baseline.
        if (_oldMonsterCount > remainCount)
        {
            _monsterDeadCount += _oldMonsterCount - remainCount;
        }
        _oldMonsterCount = remainCount;
    }

    public void ResetMonsterDeadCount()
    {
        // With the baseline at zero, the next reported count cannot register any deaths.
        _oldMonsterCount = 0;
        _monsterDeadCount = 0;
    }

    public override void OnPowerUpBuffActivated(float duration)
    {
        PowerUpBuffCount++;
    }

    public override void OnSkillUsed(int index)
    {
        SkillUseCount++;
    }

    public override void OnIntroStageClear()
    {
        if (IntroStageClearCallback != null)
        {
            IntroStageClearCallback();
        }
    }

    private int _oldMonsterCount = 0;
    private int _monsterDeadCount = 0;
}
