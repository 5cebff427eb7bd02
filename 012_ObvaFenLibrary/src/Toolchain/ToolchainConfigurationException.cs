namespace ObvaFen.Library.Toolchain
{
	// System
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Serialization;

	/// <summary>
	/// This custom exception class is used to report exceptions that
	/// may occur while creation of toolchain configuration
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public class ToolchainConfigurationCreationException : Exception
	{
		/// <summary>
		/// The parameterless constructor supplies a fixed default message.
		/// </summary>
		public ToolchainConfigurationCreationException()
			: this("The unable to resolve service from ATServiceProvider")
		{
		}

		public ToolchainConfigurationCreationException(string message) : this(message, null)
		{
		}

		/// <summary>
		/// The inner exception is kept, so callers can reach the underlying failure.
		/// </summary>
		public ToolchainConfigurationCreationException(string message, Exception ex)
			: base(message, ex)
		{
		}

		/// <summary>
		/// Needed by [Serializable] so the exception can be rebuilt when deserialized, for example
		/// across app domains.
		/// </summary>
		protected ToolchainConfigurationCreationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// This custom exception class is used to report exceptions that
	/// may occur while creation of toolchain configuration properties
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public class ToolchainPropertyCreationException : Exception
	{
		/// <summary>
		/// The parameterless constructor supplies the same fixed default message as the
		/// configuration exception.
		/// </summary>
		public ToolchainPropertyCreationException()
			: this("The unable to resolve service from ATServiceProvider")
		{
		}

		public ToolchainPropertyCreationException(string message) : this(message, null)
		{
		}

		public ToolchainPropertyCreationException(string message, Exception ex)
			: base(message, ex)
		{
		}

		/// <summary>
		/// Serialization constructor required by [Serializable].
		/// </summary>
		protected ToolchainPropertyCreationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
