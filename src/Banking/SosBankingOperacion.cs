using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Banking
{
    public class SosBankingOperacion : SosOperacion
    {
        public long? PersonTypeId { get; set; }

        [NotMapped]
        public DateTime OperationDate { get => FechaOperacion; set => FechaOperacion = value; }
    }

    /// <summary>
    /// The detail of a banking operation (same Id): its amount.
    /// </summary>
    public class SosBankingOperacionDetalle : Entity<string>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public decimal? Monto { get; set; }
    }
}
