/// <summary>
/// Progress of the Firebase dependency check, initialisation and remote-config fetch
/// (FirebaseHelper). Only compared and logged by name.
/// </summary>
public enum FirebaseStatus
{
    UnAvailable,
    Checking,
    Available,
    Initialing,
    Initialized,
    Getting,
    Completed,
    Canceled,
    TimeOut,
    Faulted,
    UnkownError,
}
