using Abp.Domain.Entities;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A state an operation of the tenant goes through (e.g. in process).
    /// </summary>
    public class SosOperacionEstado : Entity, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string Nombre { get; set; }
    }
}
