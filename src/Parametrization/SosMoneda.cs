using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A currency. Smallest version (its repository is injected into the settings service); the
    /// parametrization issue gives it its fields.
    /// </summary>
    public class SosMoneda : Entity<long>
    {
    }
}
