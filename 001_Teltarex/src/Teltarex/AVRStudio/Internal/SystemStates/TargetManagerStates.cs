namespace Teltarex.AVRStudio.Internal.SystemStates
{
    /// <summary>
    /// Target manager flags that the editor raises around a debugger evaluation.
    /// </summary>
    public static class TargetManagerStates
    {
        /// <summary>
        /// True while a data tip's expression is being evaluated.
        /// </summary>
        public static bool MbIntoolTipEvaulation { get; set; }
    }
}
