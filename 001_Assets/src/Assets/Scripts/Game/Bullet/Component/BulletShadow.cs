// The shadow sprite under a bullet ("Shadow_Bullet_" + the value), or none.
public enum BulletShadow
{
	None,
	Small,
	Big,
}
