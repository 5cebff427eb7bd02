using System;

namespace Eldalor.DevStore.Client
{
    /// <summary>
    /// Default progress status instance that is passed to progress reporting
    /// APIs that allow ommitting passing a progress status.
    /// </summary>
    public sealed class NullProgressStatus<T> : IProgressStatus<T>
    {
        /// <summary>
        /// The empty default handler lets raisers invoke Progress without a null check.
        /// </summary>
        public event EventHandler<ValueEventArgs<T>> Progress = (sender, args) => { };
    }
}
