// The outcome of inviting friends through the social platform.
public enum InviteStatus
{
    Failed,
    Succeeded,
}
