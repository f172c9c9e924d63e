// Bit flags tested against ParticleUtil.SpawnFlag (DevTestScene sets bit i for the i-th effect category).
public enum ParticleCategory
{
	Default = 1 << 0,
	Skill = 1 << 1,
	Monster = 1 << 2,
	Bullet = 1 << 3,
	Item = 1 << 4,
}
