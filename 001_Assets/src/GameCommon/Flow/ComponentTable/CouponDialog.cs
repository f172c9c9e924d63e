/*
 * Redeems a coupon code typed into CouponTextInput. OnButtonOkClicked trims the input and shows a
 * prompt instead when it is null or blank; otherwise it starts ProcessUseCoupon. That coroutine
 * chooses which authenticated account to send with, sends PqUseCoupon without the default error
 * dialog, and shows its own success or failure box based on the reply code.
 */
using System.Collections;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;

public class CouponDialog : UiDialog
{
    public UIInput CouponTextInput;

    public void OnButtonOkClicked()
    {
        var couponText = CouponTextInput.value;
        if (couponText != null)
            couponText = couponText.Trim();

        if (string.IsNullOrEmpty(couponText))
        {
            UiMessageBox.ShowMessageBox(Nls.Str("쿠폰 번호를 입력해 주세요."), Nls.Str("쿠폰"));
            return;
        }

        StartCoroutine(ProcessUseCoupon(couponText));
    }

    private IEnumerator ProcessUseCoupon(string couponText)
    {
        if (G.Comm == null)
            yield break;

		// 기본은 Guest 계정으로 설정
        var requestAuthType = AuthType.Fg;

        // Kakao and KakaoJp count only on their matching market and when authenticated; next an
        // authenticated Facebook login, and failing all three the Fg default stays. The token sent
        // is whatever AuthMap holds for the chosen type.
        if (CommonConst.MarketType == MarketType.Kakao && G.SocialPlatformManager.IsAuthenticated(AuthType.Kakao))
            requestAuthType = AuthType.Kakao;
        else if (CommonConst.MarketType == MarketType.KakaoJp && G.SocialPlatformManager.IsAuthenticated(AuthType.KakaoJp))
            requestAuthType = AuthType.KakaoJp;
        else if (G.SocialPlatformManager.IsAuthenticated(AuthType.Facebook))
            requestAuthType = AuthType.Facebook;

		var call = new Communicator.Call(
			new PqUseCoupon
			{
				CouponText = couponText,
                AuthType = requestAuthType,
                AuthToken = G.SocialPlatformManager.AuthMap[requestAuthType],
			});

		// NoErrorDialog leaves reporting to the branch below, where a code of zero or more counts
		// as success and a negative one is shown as its ResultCode text.
		yield return StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));

        // 금품정보 요청 성공
		if (call.Reply.Code >= 0)
		{
			UiMessageBox.ShowMessageBox(
				Nls.Str("쿠폰이 정상적으로 등록되었습니다.") + "\n" +
				Nls.Str("우편함을 확인해 주세요."),
				Nls.Str("쿠폰 등록 성공"));
		}

        // 금품정보 요청 실패
		else
		{
			UiMessageBox.ShowMessageBox(
				Nls.Str((ResultCode) call.Reply.Code),
				Nls.Str("쿠폰 등록 실패"));
		}
	}
}
