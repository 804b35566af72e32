using Abp.Domain.Entities;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// The headline of a person (PersonId): names and type, for lists.
    /// </summary>
    public class HlPerson : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public long PersonId { get; set; }

        public long? PersonTypeId { get; set; }

        public string Name { get; set; }

        public string SecondName { get; set; }

        public string SurName { get; set; }

        public string LastName { get; set; }
    }
}
