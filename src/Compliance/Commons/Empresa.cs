using Abp.Domain.Entities;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// A company of the tenant.
    /// </summary>
    public class Empresa : Entity, IMustHaveTenant, ISoftDelete
    {
        public int TenantId { get; set; }

        public string Nombre { get; set; }

        public bool IsDeleted { get; set; }

        public bool IEmpresaCanProcessRuleConfigurations { get; set; }
    }
}
