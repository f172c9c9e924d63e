/*
 * Fills a friend's photo, name, thank message and one gift slot from the Argument given to OnShow.
 * OnHide blanks all four, so nothing from one showing stays for the next.
 */
using GameCommon.Message;
using GameCommon.Data;
using GameCommon.Model;

public class MainScene_Plaza_TakeSpecialGiftDialog : UiDialog
{
	public class Argument
	{
		public UserDigestData Friend;
		public string ThankMessage;
		public Goods Gift;
	}

	public WebTexture FriendProfile;
	public UILabel FriendName;
	public UILabel ThankMessage;
	public ProductSlot GiftSlot;

	public override void OnShow(object param)
	{
		Argument argument = (Argument)param;
		FriendProfile.Url = argument.Friend.PhotoUrl;
		FriendName.text = argument.Friend.Name;
		ThankMessage.text = argument.ThankMessage;
		GiftSlot.Goods = argument.Gift;
	}

	public override void OnHide()
	{
		FriendProfile.Url = string.Empty;
		FriendName.text = string.Empty;
		ThankMessage.text = string.Empty;
		GiftSlot.Goods = null;
	}
}
