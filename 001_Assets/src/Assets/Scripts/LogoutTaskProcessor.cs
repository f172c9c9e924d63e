/*
 * Coroutines that end the server session and return to LoginScene. ProcessLogout sends a logout
 * call only if a communicator exists, then either runs the social platform logout or clears local
 * user state, and loads LoginScene in every case. ProcessUnregister loads the scene only through
 * the message box callback.
 */
using System.Collections;
using Common.Logging;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public static class LogoutTaskProcessor
{
    private static readonly ILog _logger = LogManager.GetLogger("LogoutTaskProcessor");

    public static IEnumerator ProcessLogout(bool socialLogout = true)
    {
        _logger.Info("ProcessLogout");

        if (G.Comm != null)
        {
            yield return G.ApplicationComponent.StartCoroutine(G.Comm.SendSimple(new Communicator.Call(new PcLogout())));
            if (socialLogout)
                yield return G.ApplicationComponent.StartCoroutine(G.SocialPlatformManager.ProcessLogout());
            else
            {
                // When the social logout is skipped, user state is reset here, and the nudge
                // manager is given the id that was just set to 0.
                G.Uid = 0;
                G.Uc = null;
                G.AuthFriendMap = null;
                G.NudgeManager.SetUserId(G.Uid);
            }
            G.Comm = null;
        }

        _logger.Info("Application.LoadLevel(LoginScene)");
        Application.LoadLevel("LoginScene");
    }

    public static IEnumerator ProcessUnregister()
    {
        if (G.Comm == null) yield break;

        _logger.Info("ProcessUnregister");

        var call = new Communicator.Call(new PqUnregister());
        yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        // A negative reply code leaves the current scene open and shows no message.
        if (call.Reply.Code >= 0)
        {
            yield return G.ApplicationComponent.StartCoroutine(G.SocialPlatformManager.ProcessUnregister());

            UiMessageBox.ShowMessageBox(Nls.Str("정상 처리 되었습니다."), Nls.Str("탈퇴하기"), a => Application.LoadLevel("LoginScene"));
        }
    }
}
