/*
 * Exception for a toolchain factory that is not installed. The parameterless constructor supplies
 * a default message and passes it through the message-only constructor, which adds a null inner
 * exception. The protected constructor rebuilds the exception from serialized data.
 */
namespace ObvaFen.Extensibility.Toolchain
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ToolchainFactoryNotInstalledException : Exception
    {
        public ToolchainFactoryNotInstalledException()
            : this("The toolchain factory is not installed to Teltarex Studio")
        {
        }

        public ToolchainFactoryNotInstalledException(string message)
            : this(message, null)
        {
        }

        public ToolchainFactoryNotInstalledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ToolchainFactoryNotInstalledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
