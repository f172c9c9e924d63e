/// <summary>
/// Holds build-wide settings in mutable static fields. Target drives the derived flags: only
/// "Public" makes IsPublicTarget true, "Beta" or "Public" makes Is433Target true, and ServerName
/// returns Target unchanged.
/// </summary>
public static class BuildSetting
{
    public static string Target = string.Empty;

    public static bool UseAssetBundle = false;

    public static string PatchFileDownloadUrl = string.Empty;

    public static string BundleId = "com.pelvedex.saladbowl.global.aos";

    /// <summary>
    /// 퍼브릭 타겟 유무
    /// </summary>
    public static bool IsPublicTarget { get { return Target == "Public"; } }

    /// <summary>
    /// 433 타겟 유무
    /// </summary>
    public static bool Is433Target { get { return Target == "Beta" || IsPublicTarget; } }

    public static string ServerName { get { return Target; } }
}
