// The client's version as the login, the patch check and the error reports send it.
public static class Version
{
    public const int AppVersion = 1;
    public const int BuildNumber = 1;
    public const string RevisionNumber = "0";
}
