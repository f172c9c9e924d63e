/*
 * Fills a terms label by registration country. Players registered in "KR" get the withdrawal
 * notice with its link-styled tag, and everyone else gets an English "Terms of Service" link. A
 * click opens the terms URL for the same region.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Core.Utility;

public class WithdrawalTermsLabel : MonoBehaviour
{
    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2100:CodeLineMustNotBeLongerThan", Justification = "NotYet")]
    private void Awake()
    {
        if (G.Uc.User.RegisterCountry == "KR")
            GetComponent<UILabel>().text = Nls.Str("[+sk]구매 후 상품을 사용하지 않은 경우 7일 내 청약철회가 가능하며, 법정대리인 동의를 받지 않은 미성년자의 거래는 취소할 수 있습니다.[-] [+so][청약철회규정][-]");
        else
            GetComponent<UILabel>().text = "[+so][Terms of Service][-]";

        Utility.BindOnClick(gameObject, OnClick);
    }

    private static void OnClick(GameObject go)
    {
        string url = G.Uc.User.RegisterCountry == "KR" ? G.GameSettings.WithdrawalTermsUrl : G.GameSettings.WithdrawalTermsUrlGlobal;
        // Any "||" in the setting is turned into "//" before opening. An empty URL does nothing.
        if (!string.IsNullOrEmpty(url))
            Application.OpenURL(url.Replace("||", "//"));
    }
}
