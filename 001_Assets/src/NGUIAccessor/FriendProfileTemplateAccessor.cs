using UnityEngine;

/// <summary>
/// Holds the frame sprite and the texture used for a profile picture.
/// </summary>
public class FriendProfileTemplateAccessor : MonoBehaviour
{
	public UISprite ProfileFrame;
	public UITexture ProfileTexture;
}
