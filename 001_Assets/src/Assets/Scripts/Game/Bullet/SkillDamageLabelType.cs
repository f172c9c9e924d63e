// The damage label a skill hit shows (BulletProperty.SkillDamageLabelType, GameControlListener.OnSkillHit): 0 none, 1 small, 2 big.
public static class SkillDamageLabelType
{
	public const int FireWall = 1;
}
