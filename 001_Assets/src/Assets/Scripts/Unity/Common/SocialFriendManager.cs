/// <summary>
/// One friend's display data and key; new instances default to not message-blocked, a supported
/// device and Unknown status.
/// </summary>
public class AuthFriendInfo
{
	public string Name;
	public string PhotoUrl;
	public long HashedFriendKey;
	public bool IsMessageBlocked;
	public bool UseSupportedDevice;
	public AuthFriendStatus Status;
	public int Uid;
	public AuthFriendInfo()
	{
		IsMessageBlocked = false;
		UseSupportedDevice = true;
		Status = AuthFriendStatus.Unknown;
	}
}
