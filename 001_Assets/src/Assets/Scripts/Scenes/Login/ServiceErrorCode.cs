using GameCommon.Data;

// The login failures LoginScene handles itself: the account waits for its withdrawal (the server reports it as
// unregistered), or the anti-cheat security key (XignCode cookie) was missing or refused.
public static class ServiceErrorCode
{
    public const ResultCode PendingWithdrawal = ResultCode.UserUnregistered;
    public const ResultCode LackSecurityKey = ResultCode.XignCodeFailed;
}
