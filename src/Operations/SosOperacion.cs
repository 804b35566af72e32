using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// The columns every business's operation has; each business stores its operations in a table of
    /// its own. Field1..Field8 hold the calculated super fields (id and value).
    /// </summary>
    public abstract class SosOperacion : CreationAuditedEntity<string>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string OperacionNro { get; set; }

        public long OperacionTipoId { get; set; }

        public DateTime FechaOperacion { get; set; }

        public DateTime FechaInformacion { get; set; }

        public long PersonId { get; set; }

        public long? CuentaId { get; set; }

        public long? ProductoId { get; set; }

        public long MonedaOperacionId { get; set; }

        public decimal MontoMonedaOperacion { get; set; }

        public decimal MontoMonedaLocal { get; set; }

        public double? Coeficiente { get; set; }

        public int EmpresaTransaccionId { get; set; }

        public int? SucursalTransaccionId { get; set; }

        /// <summary>
        /// The capture's control columns, as every business's capture model has them.
        /// </summary>
        public bool EsManual { get; set; }
        public int Expansion { get; set; }
        public string ExpansionFromId { get; set; }
        public string ExpansionConfig { get; set; }
        public string BusinessRulesIdentfier { get; set; }
        public bool SkipBusinessRules0 { get; set; }
        public bool BusinessRules0 { get; set; }
        public bool BusinessRules1 { get; set; }

        public string CreationApp { get; set; }

        /// <summary>
        /// The accumulators the capture left pending for the operation, comma-separated, and the alert
        /// configurations its business rules take.
        /// </summary>
        public string AcumulatorInfo { get; set; }

        public string AlertConfigurations { get; set; }

        public long? Field1Id { get; set; }
        public long? Field2Id { get; set; }
        public long? Field3Id { get; set; }
        public long? Field4Id { get; set; }
        public long? Field5Id { get; set; }
        public long? Field6Id { get; set; }
        public long? Field7Id { get; set; }
        public long? Field8Id { get; set; }
        public string Field1Value { get; set; }
        public string Field2Value { get; set; }
        public string Field3Value { get; set; }
        public string Field4Value { get; set; }
        public string Field5Value { get; set; }
        public string Field6Value { get; set; }
        public string Field7Value { get; set; }
        public string Field8Value { get; set; }
        public string FieldSubtype { get; set; }
    }
}
