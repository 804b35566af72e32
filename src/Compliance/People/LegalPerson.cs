using Abp.Domain.Entities;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// The company name of a legal person (Person.LegalPersonId).
    /// </summary>
    public class LegalPerson : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string RazonSocial { get; set; }
    }
}
