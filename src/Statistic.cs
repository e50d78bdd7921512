/// <summary>
/// The values are sparse and explicit; do not renumber existing members.
/// </summary>
public enum Statistic
{
    /// <summary>Individual total score.</summary>
    TotalScore = 1,

    TimeOnTask = 7,

    Ranking = 35,

    /// <summary>
    /// Return team id that player's team goes for.
    /// </summary>
    TeamId = 50,

    /// <summary>Team total score.</summary>
    TeamTotalScore = 52,

    TeamRanking = 55,

    /// <summary>The number of times the current player has disconnected.</summary>
    Disconnect = 60
}
