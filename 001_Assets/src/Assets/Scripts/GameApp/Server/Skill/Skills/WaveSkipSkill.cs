using GameCommon.Data;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/WaveSkipSkill")]
public class WaveSkipSkill : SkillBase
{
    public float WaveSkipEffectDuration;

    protected override void OnInit()
    {
        if (!IsSkippable())
        {
            Controller.OnSkillActive(Character.Index, false);
        }
    }

    protected override void OnTaggedIn()
    {
        Controller.WaveManager.OnWaveStartEvent += OnCheckSkillEnable;
        Controller.WaveManager.OnWaveChangedEvent += OnCheckSkillEnable;

        OnCheckSkillEnable();
    }

    protected override void OnTaggedOut()
    {
        Controller.WaveManager.OnWaveStartEvent -= OnCheckSkillEnable;
        Controller.WaveManager.OnWaveChangedEvent -= OnCheckSkillEnable;

        Controller.OnSkillActive(Character.Index, true);
    }

    private void OnCheckSkillEnable()
    {
        Controller.OnSkillActive(Character.Index, IsSkippable() && RemainCount > 0);
    }

    protected override void Executed()
    {
        if (!IsSkippable())
        {
            Controller.OnSkillActive(Character.Index, false);
            return;
        }

        Controller.OnShowWaveSkipSplash(WaveSkipEffectDuration);
        Controller.WaveManager.SkipWave(1);
    }

    private bool IsSkippable()
    {
        return !Controller.ResultState && Controller.WaveManager.CurrentWaveIndex < Controller.WaveManager.TotalWaveCount
            && !Controller.WaveManager.IsBossWave() && !Controller.WaveManager.IsSkipWave;
    }
}
