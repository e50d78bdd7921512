/// <summary>
/// Callback that takes a sequence of MatchState values and returns nothing.
/// </summary>
public delegate void RefreshedMatchesEventHandler(System.Collections.Generic.IEnumerable<MatchState> matches);
