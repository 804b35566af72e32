using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using System.Linq;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Dto;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// The configuration of an accumulator: which operations it counts and over which period.
    /// Stored under the columns the tenant initializer's insert writes.
    /// </summary>
    [EntityTypeConfiguration(typeof(SosAcumulatorConfigurationTypeConfiguration))]
    public class SosAcumulatorConfiguration : FullAuditedEntity<long>, IMustHaveTenant
    {
        /// <summary>
        /// The configuration id as the accumulator keys carry it.
        /// </summary>
        [NotMapped]
        public long AclId { get => Id; set => Id = value; }

        [Column("TEN_ID")]
        public int TenId { get; set; }

        /// <summary>
        /// TenId, as ABP's tenant filter reads it (a column computed from TEN_ID).
        /// </summary>
        public int TenantId { get => TenId; set => TenId = value; }

        public string BaseConceptId { get; set; }

        public string AclNombre { get; set; }

        public string AclDescripcion { get; set; }

        /// <summary>
        /// The operations table the accumulator counts; it is {a} in the formats and criteria.
        /// </summary>
        public string AclTabla { get; set; }

        /// <summary>
        /// The column of AclTabla holding the operation's date.
        /// </summary>
        public string AclColumnaFecha { get; set; }

        /// <summary>
        /// The column of AclTabla holding the operation's amount.
        /// </summary>
        public string AclColumnaMonto { get; set; }

        /// <summary>
        /// SQL giving an operation's accumulable id; {a} is the operation. Null: {a}.IdAcumulable.
        /// </summary>
        public string AclIdAcumulableFormato { get; set; }

        /// <summary>
        /// SQL condition an operation must meet to count; {a} is the operation and {Metadata} its
        /// Metadata column. Null: every operation counts.
        /// </summary>
        public string AclFilterCriteria { get; set; }

        public string AclCalculo { get; set; }

        /// <summary>
        /// DD, WW, MM or AA.
        /// </summary>
        public string AclPeriodo { get; set; }

        [Column("FNC_ID")]
        public long FncId { get; set; }

        [Column("TBC_ID")]
        public long? TbcId { get; set; }

        [Column("NPR_ID")]
        public long? NprId { get; set; }

        public string AclFiltroProductoSujeto { get; set; }

        [Column("ORE_ID")]
        public long? OreId { get; set; }

        public string AclFiltroOrigenSujeto { get; set; }

        public int? AclSeverity { get; set; }

        public int? AclScore { get; set; }

        public int AclMaxOffset { get; set; }

        public int AclToleranceOffset { get; set; }

        public decimal AclDivisor { get; set; }

        public int AclFlags { get; set; }

        public bool AclMonitor { get; set; }

        public decimal AclFactor { get; set; }

        public string AclMoneda { get; set; }

        public decimal? AclMonedaValor { get; set; }

        public string AclInstrumentoBuro { get; set; }

        public bool AclWhPartidaDoble { get; set; }

        public bool AclSistema { get; set; }

        public DateTime AclCreado { get; set; }

        public DateTime AclModificado { get; set; }

        [Column("CFI_ID")]
        public long? CfiId { get; set; }

        public string AclAcumutter { get; set; }

        public int AclEstado { get; set; }

        public bool? AclWhVerificacion { get; set; }

        public long AceID { get; set; }

        public long AceIDSos { get; set; }

        public string CatalogId { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }

        public string Acumulator { get; set; }

        public string AcumulatorBusinessLayerConfiguration { get; set; }

        public string CaptureIdentifier { get; set; }

        public string ImportJobIdentifier { get; set; }

        public string RuleConfigurationForProcessIdentifier { get; set; }

        public string AcumuladorIdentifierForPostProcessing { get; set; }

        public bool PublicarEnPortalUsuario { get; set; }

        public bool UseCongruenceSchemaForOurApplicationEngine { get; set; }

        public bool NotifyUpdatesByEmail { get; set; }

        public bool UseInDataCapture { get; set; }

        public bool UseInDataImport { get; set; }

        public bool UsePostProcessButton { get; set; }

        public bool UseDataViewResult { get; set; }

        public bool UseMasterWithOutDetail { get; set; }

        public bool UseBackgroundJobForPostProcessing { get; set; }

        public bool UseSosWorkProcessControl { get; set; }

        public long? AcuTiposInstrEmail { get; set; }

        public long? AcuOrigenPersonaEmail { get; set; }

        public long? AcuTipoBusqRapida { get; set; }

        public long? AcuTipoFiltroSegmento { get; set; }

        public long? PlaId { get; set; }

        public long? MonID { get; set; }

        public long? AcuOrigenPersonaTrabajo { get; set; }

        public long? AcuOrigenPersonaVivienda { get; set; }

        public long? AcuOrigenPersonaJudicial { get; set; }

        public long? AcuOrigenPersonaContacto { get; set; }

        // What the columns above name, filled by PopulateProperty.
        [NotMapped] public Descriptive Funcion { get; set; }
        [NotMapped] public Descriptive Tablacorp { get; set; }
        [NotMapped] public Descriptive Nivelproductosujeto { get; set; }
        [NotMapped] public Descriptive Origensujeto { get; set; }
        [NotMapped] public SosAcumulatorCalculo Calculo { get; set; }
        [NotMapped] public Descriptive Tipoinstrumentoemail { get; set; }
        [NotMapped] public Descriptive Origenpersonemail { get; set; }
        [NotMapped] public Descriptive Tipobusquedarapida { get; set; }
        [NotMapped] public Descriptive Tipofiltrosegmento { get; set; }
        [NotMapped] public Descriptive Plantillaemail { get; set; }
        [NotMapped] public Descriptive Actividadeconomica { get; set; }
        [NotMapped] public SosMoneda Moneda { get; set; }
        [NotMapped] public Descriptive Origenpersonatrabajo { get; set; }
        [NotMapped] public Descriptive Origenpersonevivienda { get; set; }
        [NotMapped] public Descriptive Origenpersonjudicial { get; set; }
        [NotMapped] public Descriptive Origenpersoncontacto { get; set; }

        /// <summary>
        /// The values of an accumulator property (e.g. ItemCount or Amount) of the person's
        /// accumulators of this configuration and period kind, oldest first; those whose column
        /// (when given) holds columnValue, dated between from and to (whole days, when given).
        /// </summary>
        public List<decimal> GetPeriodPropertyValues(string periodKind, string property, string column, string columnValue, long personId, DateTime? from, DateTime? to)
        {
            using var db = new ComplianceDbContext();
            string prefix = $"acc{Id}.", suffix = "." + periodKind;
            var query = db.Sos_Acumuladores.Where(a => a.PersonId == personId && a.Id.StartsWith(prefix) && a.Id.EndsWith(suffix));
            if (from != null)
                query = query.Where(a => a.Fecha.Date >= from.Value.Date);
            if (to != null)
                query = query.Where(a => a.Fecha.Date <= to.Value.Date);
            object Read(SosAcumulator a, string name) => typeof(SosAcumulator).GetProperty(name).GetValue(a);
            return query.OrderBy(a => a.Fecha).AsEnumerable()
                .Where(a => column == null || Convert.ToString(Read(a, column), CultureInfo.InvariantCulture) == columnValue)
                .Select(a => Convert.ToDecimal(Read(a, property), CultureInfo.InvariantCulture))
                .ToList();
        }

        /// <summary>
        /// What the client offers when the configuration is edited; built on each edit load.
        /// </summary>
        [NotMapped]
        public PlataformClientFeatures PlataformClientFeatures { get; set; } = new PlataformClientFeatures();

        [NotMapped]
        public List<PlataformFeatures> ListColumnsRenderersForAcumulatorTable => PlataformClientFeatures.ListColumnsRenderersForAcumulatorTable;

        [NotMapped]
        public List<EntityColumnMetadata> ColumnsForFilterByEntity { get; set; } = new List<EntityColumnMetadata>();

        [NotMapped]
        public List<EntityColumnMetadata> ColumnsForFilterTable { get; set; } = new List<EntityColumnMetadata>();
    }

    public class SosAcumulatorConfigurationTypeConfiguration : IEntityTypeConfiguration<SosAcumulatorConfiguration>
    {
        public void Configure(EntityTypeBuilder<SosAcumulatorConfiguration> builder)
        {
            builder.Property(c => c.TenantId).HasComputedColumnSql("TEN_ID");
            // Defaults for the columns the tenant initializer's insert leaves out.
            builder.Property(c => c.CreationTime).HasDefaultValueSql("CURRENT_TIMESTAMP");
            builder.Property(c => c.AceID).HasDefaultValue(0L);
            builder.Property(c => c.AceIDSos).HasDefaultValue(0L);
            foreach (var flag in new[] { "IsDeleted", "IsActive", "PublicarEnPortalUsuario", "UseCongruenceSchemaForOurApplicationEngine",
                "NotifyUpdatesByEmail", "UseInDataCapture", "UseInDataImport", "UsePostProcessButton", "UseDataViewResult",
                "UseMasterWithOutDetail", "UseBackgroundJobForPostProcessing", "UseSosWorkProcessControl" })
            {
                builder.Property(flag).HasDefaultValue(false);
            }
        }
    }
}
