/*
 * Exception for compliance errors, which can wrap the exception that caused it.
 */
using System;

namespace Peltafen.Compliance
{
    public class PeltafenComplianceException : Exception
    {
        public PeltafenComplianceException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
