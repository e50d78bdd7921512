/// <summary>
/// Callback taking a timestamp plus three sequences of match ids: added, removed and maintained.
/// </summary>
public delegate void MatchesChanged(
    System.DateTime refreshTime,
    System.Collections.Generic.IEnumerable<int> matchIdsAdded,
    System.Collections.Generic.IEnumerable<int> matchIdsRemoved,
    System.Collections.Generic.IEnumerable<int> matchIdsMaintained);
