/*
 * Maps a person's role on an account as an EF Core entity with its own long key, a required
 * tenant, a soft-delete flag and many optional flags, limits and status fields for that role.
 * SosCuentaPersonTypeConfiguration, attached through the EntityTypeConfiguration attribute, sets
 * the two foreign keys and the eager loading. The role is held twice: as RelationTypeKey and as
 * the Relationship text that the capture's Upsert matches on, together with the account and person
 * ids.
 */
using System;
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Peltafen.Compliance.People;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// A person's link to an account (holder, additional, beneficiary); RelationTypeKey is the id of
    /// a TipoRelacion descriptive. The link is loaded with its account and person.
    /// </summary>
    [EntityTypeConfiguration(typeof(SosCuentaPersonTypeConfiguration))]
    public class SosCuentaPerson : Entity<long>, IMustHaveTenant, ISoftDelete
    {
        /// <summary>
        /// IMustHaveTenant makes this a plain int. AbpDbContext fills it from the current tenant on
        /// save when it is still 0, and its tenant filter compares against it.
        /// </summary>
        public int TenantId { get; set; }

        /// <summary>
        /// Through ISoftDelete, a delete of this entity becomes IsDeleted = true in AbpDbContext,
        /// and rows with true stay hidden while the SoftDelete filter is enabled.
        /// </summary>
        public bool IsDeleted { get; set; }

        public long SosCuentaId { get; set; }

        public SosCuenta SosCuenta { get; set; }

        public long PersonId { get; set; }

        public Person Person { get; set; }

        public bool IsSuplente { get; set; }

        public bool IsOwner { get; set; }

        public bool IsAdicional { get; set; }

        public decimal? PorcentajePropiedad { get; set; }

        public long RelationTypeKey { get; set; }

        public string EstadoRelcac { get; set; }

        public bool? Rucci { get; set; }

        public long? RelationSinceKey { get; set; }

        /// <summary>
        /// Compared as exact text by the capture's Upsert; the value Owner is also what sets
        /// IsOwner there.
        /// </summary>
        public string Relationship { get; set; }

        public bool? SolicitaFirma { get; set; }

        public int? Importancia { get; set; }

        public bool? EsUsuario { get; set; }

        public string Cargo { get; set; }

        public string Tratamiento { get; set; }

        public bool? SigueCriteriosReporte { get; set; }

        public bool? EnvioMail { get; set; }

        public bool? EnvioCarta { get; set; }

        public bool? EnvioSms { get; set; }

        public string CuentaRelacionada { get; set; }

        public bool? ObligatorioPago { get; set; }

        public string MotivoRaro { get; set; }

        public string Profesion { get; set; }

        public string Observacion { get; set; }

        public bool? Inactiva { get; set; }

        public string InactivaReason { get; set; }

        public string InactivaUser { get; set; }

        public DateTime? InactivaTimestamp { get; set; }

        public bool? Bloqueada { get; set; }

        public string BloqueadaReason { get; set; }

        public string BloqueadaUser { get; set; }

        public DateTime? BloqueadaTimestamp { get; set; }

        public bool? AprobarDudosas { get; set; }

        public bool? AprobarEfectivo { get; set; }

        public bool? AprobarTransferencias { get; set; }

        public bool? AprobarTransfInternacional { get; set; }

        public bool? AprobarOperNacion { get; set; }

        public bool? AprobarOperCambiarias { get; set; }

        public bool? AprobarCobranzInt { get; set; }

        public bool? AprobarTransfInterna { get; set; }

        public decimal? MontoMaxOperacion { get; set; }

        public decimal? MontoMaxDia { get; set; }

        public decimal? TotalEfectivoDia { get; set; }

        public decimal? TotalChequesDia { get; set; }

        public decimal? TotalPagosDia { get; set; }

        public int? PeriodCacValYear { get; set; }

        public decimal? PeriodCacVal { get; set; }
    }

    public class SosCuentaPersonTypeConfiguration : IEntityTypeConfiguration<SosCuentaPerson>
    {
        public void Configure(EntityTypeBuilder<SosCuentaPerson> builder)
        {
            // WithMany() with no argument means SosCuenta and Person keep no collection of their
            // links. Because SosCuentaId and PersonId are non-nullable longs, both relationships
            // are required.
            builder.HasOne(cp => cp.SosCuenta).WithMany().HasForeignKey(cp => cp.SosCuentaId);
            builder.HasOne(cp => cp.Person).WithMany().HasForeignKey(cp => cp.PersonId);
            // AutoInclude makes every query on SosCuentaPerson load its account and person without
            // an Include call, including the test's db.SosCuentaPersons query; IgnoreAutoIncludes
            // on a query turns this off.
            builder.Navigation(cp => cp.SosCuenta).AutoInclude();
            builder.Navigation(cp => cp.Person).AutoInclude();
        }
    }
}
