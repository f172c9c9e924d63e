// The user's teams the tutorials name by role (the value is the team id in TrackableUserContext.Teams).
public enum TeamType : byte
{
    Primary = 1,
}
