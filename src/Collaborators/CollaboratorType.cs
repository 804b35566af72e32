using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Collaborators
{
    /// <summary>
    /// A type of collaborator of the tenant (a descriptive).
    /// </summary>
    public class CollaboratorType : Descriptive
    {
    }
}
