/*
 * Rebuilds a row of friend profile pictures under Friends whenever FriendList is assigned. Each
 * entry clones the template, shifts it by its index times the offsets and loads the friend's photo
 * URL into its WebTexture. At most three entries are shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendProfile : MonoBehaviour {
	public GameObject FriendProfileTemplate;
	public GameObject Friends;
	public float ItemOffsetX;
	public float ItemOffsetY;
	public bool DepthAscending;

	private List<GameCommon.Message.UserDigestData> _friendList;
	public List<GameCommon.Message.UserDigestData> FriendList {
		get { return _friendList; }
		set {
			_friendList = value;
			// Old clones are cleared on every assignment, so a null or empty list leaves Friends
			// empty.
			Utility.DestroyChildAll(Friends);

			if (_friendList != null && _friendList.Count > 0) {
				int index = 0;
				foreach (var friendInfo in _friendList) {
					GameObject frofile = NGUITools.AddChild(Friends, FriendProfileTemplate);
					frofile.SetActive(true);
					frofile.transform.localPosition += new Vector3(index*ItemOffsetX, index*ItemOffsetY, 0);
					FriendProfileTemplateAccessor accessor = frofile.GetComponent<FriendProfileTemplateAccessor>();
					// Depth moves two steps per item so each item's frame and texture stay next to
					// each other; for example, index 2 with DepthAscending false gives -4.
					var depthOffset = index*2*(DepthAscending ? 1 : -1);
					accessor.ProfileFrame.GetComponent<UIWidget>().depth += depthOffset;
					accessor.ProfileTexture.GetComponent<UIWidget>().depth += depthOffset;
					accessor.ProfileTexture.GetComponent<WebTexture>().Url = friendInfo.PhotoUrl;

					// Index is raised before the check, so entries past the third are never built.
					if (++index >= 3)
						break;
				}
			}
		}
	}
}
