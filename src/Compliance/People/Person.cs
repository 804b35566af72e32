using System.ComponentModel.DataAnnotations.Schema;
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

        /// <summary>
        /// The person's NaturalPerson, or 0 for a legal person (see LegalPersonId).
        /// </summary>
        public long NaturalPersonId { get; set; }

        public long? LegalPersonId { get; set; }

        public long? IdentificationTypeId { get; set; }

        [NotMapped]
        public string IdentificationDocument { get => Number; set => Number = value; }

        [NotMapped]
        public string Nombre { get => FullName; set => FullName = value; }

        [NotMapped]
        public long? TipoDocIdentidadId { get => IdentificationTypeId; set => IdentificationTypeId = value; }

        [NotMapped]
        public string TipoDocIdentidadNro { get => Number; set => Number = value; }

        public string DescriptiveName { get; set; }

        [NotMapped]
        public string IdTax { get => Number; set => Number = value; }
    }
}
