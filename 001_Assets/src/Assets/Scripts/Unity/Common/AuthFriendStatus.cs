// What is known of a social-platform friend: nothing yet, or that the friend plays the game.
public enum AuthFriendStatus
{
    Unknown,
    Registered,
}
