using System;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Operation that exposes a progress event.
	/// </summary>
	public interface IProgressStatus<T>
	{
		/// <summary>
		/// Occurs when progress is made.
		/// </summary>
		event EventHandler<ValueEventArgs<T>> Progress;
	}
}
