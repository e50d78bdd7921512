/// <summary>
/// Unknown is 0, so a player listed by the game service alone reads as Unknown.
/// </summary>
public enum ConnectionState
{
    Unknown,
    Connected,
    Disconnected
}
