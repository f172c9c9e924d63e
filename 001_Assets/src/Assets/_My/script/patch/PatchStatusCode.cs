// The patch service's answer code (PatchInfo.Code) and PatchManager's outcome: go on (Ok, also spelled Success),
// download new data, update the app from the store, the servers are under maintenance, or the check failed.
public enum PatchStatusCode
{
    Fail = -1,
    Ok = 0,
    Success = Ok,
    DataUpdate = 1,
    AppUpdate = 2,
    Maintenance = 3,
}
