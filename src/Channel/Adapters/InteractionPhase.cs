namespace Channel.Adapters
{
    /// <summary>
    /// The phase of an <see cref="Interaction"/>, from its first contact to its release.
    /// </summary>
    public enum InteractionPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }
}
