namespace UnityEngine.UI.Extensions
{
    /// <summary> Whether we want to affect the whole graph, or each segment</summary>
    public enum GradientMode
    {
        /// <summary>
        /// Global is 0, so it is the default mode.
        /// </summary>
        Global,
        Local
    }
}
