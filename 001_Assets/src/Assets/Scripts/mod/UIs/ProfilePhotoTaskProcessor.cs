/*
 * Sends the social platform's photo URL to the server only when the user's Facebook-photo flag is
 * on and the URL differs from the one last saved in PlayerPrefs. Passing forced deletes the saved
 * URL so it is always sent.
 */
using System.Collections;
using static Communicator;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public static class ProfilePhotoTaskProcessor
{
    public static IEnumerator ProcessUpdatePhotoUrlIfChanged(bool forced = false)
    {
        if (G.Uc == null) yield break;
        if (G.Uc.GetUserConfigFlag(UserConfigFlag.UseFacebookProfilePhoto) == false) yield break;

        if (forced)
        {
            PlayerPrefs.DeleteKey("PhotoUrl");
            PlayerPrefs.Save();
        }

        // 변경 여부 체크
        var currentPhotoUrl = G.SocialPlatformManager.GetPhotoUrl();
        if (PlayerPrefs.HasKey("PhotoUrl"))
        {
            string lastPhotoUrl = PlayerPrefs.GetString("PhotoUrl", null);
            if (lastPhotoUrl == currentPhotoUrl) yield break;
        }

        // 서버에 전송하여 변경
        var call = new Call(new PqUpdatePhotoUrl {PhotoUrl = currentPhotoUrl});
        yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        // A negative reply code ends here without saving, so the next call compares against the
        // old URL and retries the upload.
        if (call.Reply.Code < 0) yield break;

        // 성공시 현재 사진을 저장해둔다.
        PlayerPrefs.SetString("PhotoUrl", currentPhotoUrl);
        PlayerPrefs.Save();
    }
}
