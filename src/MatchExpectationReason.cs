/// <summary>
/// Why the match manager expects a match to appear.
/// </summary>
public enum MatchExpectationReason
{
    CreationRequest,
    AutomaticRematch
}
