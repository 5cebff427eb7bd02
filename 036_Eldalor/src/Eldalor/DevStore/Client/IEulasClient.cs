using Eldalor.DevStore.Domain;

namespace Eldalor.DevStore.Client
{
	/// <summary>
	/// Client for eulas: reads the current eula of a kind and records the user's acceptance of it.
	/// </summary>
	public interface IEulasClient
	{
		/// <summary>
		/// Accepts the specified eula on behalf of the user.
		/// </summary>
		/// <param name="eula">The eula to accept.</param>
		void Accept(Eula eula);

		/// <summary>
		/// Gets the current eula for the given kind.
		/// </summary>
		/// <param name="kind">The eula type.</param>
		/// <returns>The current eula for the given kind.</returns>
		/// <exception cref="System.NotSupportedException">If no current eula is found for the given kind..</exception>
		Eula GetCurrent(EulaKind kind);
	}
}
