/// <summary>
/// None is 0: a match that has ended, or whose activity is not known.
/// </summary>
public enum MatchActivity
{
    None,
    Waiting,
    Playing
}
