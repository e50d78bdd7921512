/// <summary>
/// A player's name, score, connection state and team name, all set by the constructor; outside code
/// only reads them, and only subclasses can change them.
/// </summary>
public class PlayerState
{
    public PlayerState(string name, int score, ConnectionState connectionState, string teamName)
    {
        Name = name;
        Score = score;
        ConnectionState = connectionState;
        TeamName = teamName;
    }

    public string Name { get; protected set; }
    public int Score { get; protected set; }
    public ConnectionState ConnectionState { get; protected set; }
    public string TeamName { get; protected set; }
}
