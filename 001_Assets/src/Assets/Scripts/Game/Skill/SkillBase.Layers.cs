// The render layers skill effects spawn on (ParticleUtil.Spawn's layer; LayerMask names).
public partial class SkillBase
{
	protected const string MidLayerName = "Mid";
	protected const string NearLayerName = "Near";
}
