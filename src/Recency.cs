/// <summary>
/// Unknown is 0, so an unset Recency reads as Unknown.
/// </summary>
public enum Recency
{
    Unknown = 0,
    Fresh = 1,
    Stale = 2
}
