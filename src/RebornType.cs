/// <summary>
/// Where a reborn restarts play. Held by RemoteConfig.rebornType and cast from the remote int
/// "rebornType", so Checkpoint is 0 (also the unset default) and Continue is 1.
/// </summary>
public enum RebornType
{
    Checkpoint = 0,
    Continue = 1,
}
