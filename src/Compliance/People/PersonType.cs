using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// A type of person of the tenant (a descriptive).
    /// </summary>
    public class PersonType : Descriptive
    {
    }
}
