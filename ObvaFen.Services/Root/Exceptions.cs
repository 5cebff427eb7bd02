// Failures that the core services raise.
using System;

namespace ObvaFen.Services
{
    /// <summary>
    /// Each exception here only passes its message to Exception, plus an inner exception for
    /// BrowserDialogFailedException. None adds state, so handlers can tell them apart only by type.
    /// </summary>
    public class ServiceUnresolvedException : Exception
    {
        public ServiceUnresolvedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The underlying failure is kept as InnerException, so its type and stack trace stay
    /// reachable.
    /// </summary>
    public class BrowserDialogFailedException : Exception
    {
        public BrowserDialogFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class AddFileFailureException : Exception
    {
        public AddFileFailureException(string message)
            : base(message)
        {
        }
    }

    public class ToolchainNotFoundException : Exception
    {
        public ToolchainNotFoundException(string message)
            : base(message)
        {
        }
    }

    public class PackageNotFoundException : Exception
    {
        public PackageNotFoundException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A project has no file of the given name.
    /// </summary>
    public class FileHierarchyDoesNotExistException : Exception
    {
        /// <summary>
        /// The message is fixed and no file name is stored, so every instance reads the same.
        /// </summary>
        public FileHierarchyDoesNotExistException()
            : base("The file does not exist in the project.")
        {
        }
    }
}
