/*
 * Lays out one slot per configured guild contribution product, lets the user donate goods or use a
 * free contribution, and shows the guild's reputation and the user's own contribution. Clicking a
 * slot runs ProcessContribution, which confirms paid donations, sends the request and reports the
 * gain. RefreshPage updates the reputation, contribution and remaining free count labels after a
 * donation, and whenever a GuildContextChanged event arrives while the dialog is enabled.
 */
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using System.Collections;
using System.Linq;
using UnityEngine;

public class GuildContributionDialog : UiDialog
{
	public GameObject Slots;
	public GameObject SlotTemplate;
	public UILabel GuildReputationLabel;
	public UILabel ContributionLabel;
	/// <summary>
	/// Amount label of the free slot, kept so RefreshPage can update the remaining free count
	/// without rebuilding the slots.
	/// </summary>
	UILabel _remainingGuildFreeContributionCountLabel = null;

	protected void OnEnable()
	{
		// Listens only while enabled; OnDisable drops every listener this object registered.
		G.EventSystem.RegisterListener<GuildContextChanged>(OnGuildContextChanged);
	}


	protected void OnDisable()
	{
		G.EventSystem.UnregisterListenerAll(this);
	}

	public override void OnShow(object param)
	{
		Slots.DestroyChildAll();

		var count = GameRule.Data.GuildContributionProducts.Length;
		// Centers the row with slots 220 apart: 3 products sit at -220, 0 and 220, and 4 at -330,
		// -110, 110 and 330.
		var offset = -((count - 1) / 2f) * 220;

		for (int i = 0; i < count; ++i)
		{
			var go = NGUITools.AddChild(Slots, SlotTemplate);
			// Kept inactive while being set up and activated at the end of the loop.
			go.SetActive(false);
			go.transform.SetLocalPositionX(offset);

			var slot = go.GetComponent<GuildContributionSlotTemplateAccessor>();
			var contributionProduct = GameRule.Data.GuildContributionProducts[i];
			var good = contributionProduct.Goods;

			// An Invalid goods type marks the free contribution, which shows a fixed free icon
			// instead of a goods slot.
			if (good.Type != GoodsType.Invalid)
			{
				slot.ProductSlot.Goods = good;
				slot.ProductSlot.CountLabel.gameObject.SetActive(false);
			}
			else
			{
				slot.ProductSlot.SoulStoneSlot.gameObject.SetActive(false);
				slot.ProductSlot.CharacterSlot.gameObject.SetActive(false);
				slot.ProductSlot.IconImage.gameObject.SetActive(true);
				slot.ProductSlot.IconImage.spriteName = "RewardItem_Free";

			}

			slot.GainReputation.text = Nls.Format("명성 +{0}", GameRule.Data.GuildContributionProducts[i].Reputation);

			switch (good.Type)
			{
				case GoodsType.Invalid:
					slot.ContributionButton_Label.text = Nls.Str("무료 기부");
					_remainingGuildFreeContributionCountLabel = slot.ContributionButton_AmountLabel;
					break;
				case GoodsType.Gold:
					slot.ContributionButton_Label.text = Nls.Str("골드 기부");
					break;
				case GoodsType.SilverCurrency:
					slot.ContributionButton_Label.text = Nls.Str("메달 기부");
					break;
				default:
					slot.ContributionButton_Label.text = Nls.Format("{0} 기부", Nls.Str(good.Type));
					break;
			}

			// The free slot shows remaining/maximum free uses; the others show the cost with
			// thousands separators.
			slot.ContributionButton_AmountLabel.text =
				good.Type == GoodsType.Invalid ?
				string.Format("{0}/{1}", G.Uc.GetRemainingGuildFreeContributionCount(), GameRule.Data.GuildFreeContrbutionCountMax) :
				string.Format("{0:#,###0}", good.Value);
				                                              
			// Decoration sits between slots, so the last slot has none.
			if (i < count - 1)
				slot.Deco.SetActive(true);

			// The whole product is bound to the slot root and read back on click.
			go.BindOnClick(OnContributionButtonClick, contributionProduct);

			go.SetActive(true);

			offset += 220;
		}

		RefreshPage();
	}

	private void RefreshPage()
	{
		var guildDigest = G.Guild.GuildDigestData;

		GuildReputationLabel.text = string.Format("{0}", guildDigest.Reputation);
		ContributionLabel.text = G.Guild.GetGuildMember(G.Uid).Contribution.ToString();

		if (_remainingGuildFreeContributionCountLabel != null)
		{
			_remainingGuildFreeContributionCountLabel.text = string.Format("{0}/{1}", G.Uc.GetRemainingGuildFreeContributionCount(), GameRule.Data.GuildFreeContrbutionCountMax);
		}
	}

	private void OnContributionButtonClick(GameObject sender)
	{
		var contributionProduct = sender.GetBoundParameter<GameRule.GuildContributionProduct>();

		StartCoroutine(ProcessContribution(contributionProduct));
	}

	IEnumerator ProcessContribution(GameRule.GuildContributionProduct contributionProduct)
	{
		if (G.Comm == null)
			yield break;

		var goods = contributionProduct.Goods;

		// Only paid donations ask for confirmation. Anything but an explicit Yes, including a box
		// closed without an answer, cancels.
		if (goods.Type != GoodsType.Invalid)
		{
			var dlg = UiMessageBox.ShowQuestionBox(Nls.Format("{0}를 기부해 길드명성을 {1} 올리시겠습니까?", GoodsExtensions.ToLocaleString(goods), contributionProduct.Reputation),
													Nls.Str("길드 기부"), UiMessageBox.QuestionType.YesNo);

			yield return StartCoroutine(dlg.WaitForHide());

			if (dlg.ReturnValue == null || (UiMessageBox.QuestionResult)dlg.ReturnValue != UiMessageBox.QuestionResult.Yes)
				yield break;
		}

		// Contribution is read before sending so the message can show before and after; the after
		// value is computed as before plus the product's reputation.
		var myContribution = G.Guild.GetGuildMember(G.Uid).Contribution;

		var call = new Communicator.Call(new PqContributeToGuild { Goods = goods });

		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		// Success needs a reply carrying the Success code; other outcomes leave the labels
		// unchanged. The mail note is added only when the product has rewards.
		if (call.Reply != null && call.Reply.Code == (int)PqContributeToGuild.ErrorCode.Success)
		{

			var dlg = UiMessageBox.ShowMessageBox(Nls.Format("길드명성이 {0} 올랐습니다.", contributionProduct.Reputation) + "\n" +
				Nls.Format("내 기부 기여도 {0} -> {1}", myContribution, myContribution + contributionProduct.Reputation) +
				(contributionProduct.Rewards != null && contributionProduct.Rewards.Any() ?
				"\n" + Nls.Str("기부 보상이 우편으로 지급되었습니다.") : string.Empty), Nls.Str("기부 완료"));

			yield return StartCoroutine(dlg.WaitForHide());

			// Labels refresh only after the user closes the message.
			RefreshPage();
		}
	}

	private void OnGuildContextChanged()
	{
		RefreshPage();
	}
}
