namespace UnityEngine.UI.Extensions
{
    /// <summary> Direction of the gradiant</summary>
    public enum GradientDir
    {
        /// <summary>
        /// Vertical is 0, so it is the default direction.
        /// </summary>
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft
    }
}
