using UnityEngine;

/// <summary>
/// Holds the background and two buttons of a friend tab page.
/// </summary>
public class FriendDevTabPageAccessor : MonoBehaviour
{
	public UISprite Background;
	public UIButton FacebookFeed;
	public UIButton FacebookRequest;
}
