using Abp.Domain.Entities;

namespace Peltafen.Compliance.People
{
    /// <summary>
    /// The names of a natural person (Person.NaturalPersonId).
    /// </summary>
    public class NaturalPerson : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string PrimerNombre { get; set; }

        public string ApellidoPaterno { get; set; }

        public string ApellidoMaterno { get; set; }
    }
}
