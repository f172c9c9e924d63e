// ShootPattern.ShootType: how a pattern shot is aimed.
public static class ShootType
{
	public const int Fixed = 0;
	public const int Straight = 1;
	public const int Aiming = 2;
}
