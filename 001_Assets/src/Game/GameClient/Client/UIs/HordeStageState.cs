// How a horde stage button shows: cleared, the one to play now, or still locked.
public enum HordeStageState
{
	Locked,
	Current,
	Cleared,
}
