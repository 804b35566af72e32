using Abp.Domain.Entities;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// A person of the tenant; Number is the tax or document number.
    /// </summary>
    public class Person : Entity<long>, IMustHaveTenant, ISoftDelete
    {
        public int TenantId { get; set; }

        public string FullName { get; set; }

        public string Number { get; set; }

        public bool IsDeleted { get; set; }
    }
}
