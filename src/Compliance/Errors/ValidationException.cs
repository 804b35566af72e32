namespace Peltafen.Compliance.Errors
{
    /// <summary>
    /// Input that a process cannot work with.
    /// </summary>
    public class ValidationException : PeltafenComplianceException
    {
        public ValidationException(string message) : base(message)
        {
        }
    }
}
