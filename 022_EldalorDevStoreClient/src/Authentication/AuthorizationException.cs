/*
 * An exception with an optional message and inner exception; the interactive sign-in catches it
 * and returns the anonymous identity.
 */
using System;

namespace Eldalor.DevStore.Client.Authentication
{
	internal class AuthorizationException : Exception
	{
		#region Constructors
		public AuthorizationException()
		{
		}

		public AuthorizationException(string message)
			: base(message)
		{
		}

		public AuthorizationException(string message, System.Exception innerException)
			: base(message, innerException)
		{
		}
		#endregion
	}
}
