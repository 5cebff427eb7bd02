/*
 * Exception that carries a reason message and, through the second constructor, the inner exception
 * that caused it.
 */
using System;

namespace ProjectImporter.Core.Framework
{
    public class NotApplicableException : Exception
    {
        public NotApplicableException(String reason) : base(reason)
        {
        }

        public NotApplicableException(String reason, Exception ex) : base (reason, ex)
        {
        }
    }
}
