/// <summary>
/// Two states with implicit values, so Normal is 0 and the default.
/// </summary>
public enum NetworkConnectivityStatus
{
    Normal,

    Faulty
}
