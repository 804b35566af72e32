/*
 * Stores one tenant's capture configuration as an audited entity and tells Entity Framework how to
 * load it. The EntityTypeConfiguration attribute points Entity Framework at
 * SosCaptureConfigurationTypeConfiguration, which makes ImportConfigurationList a one-to-many
 * relation that is loaded with every query of the entity. As a FullAuditedEntity implementing
 * IMustHaveTenant, the entity carries ABP's creation, modification and soft-delete audit fields
 * and is filtered to the current tenant.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Peltafen.Compliance.Data.Capture;

namespace Peltafen.Compliance.SosModule.Parametrization
{
    /// <summary>
    /// A capture configuration of the tenant: where its data comes from (a local file when
    /// EsArchivoLocal), the import configurations it feeds and how its job runs.
    /// </summary>
    [EntityTypeConfiguration(typeof(SosCaptureConfigurationTypeConfiguration))]
    public class SosCaptureConfiguration : FullAuditedEntity<long>, IMustHaveTenant
    {
        /// <summary>
        /// Required by IMustHaveTenant; ABP's tenant filter uses it to keep other tenants'
        /// configurations out of queries.
        /// </summary>
        public int TenantId { get; set; }

        public string CaptureName { get; set; }

        public string DescriptionOfTheScope { get; set; }

        /// <summary>
        /// A FroappContextTypes value.
        /// </summary>
        public int ContextTypeId { get; set; }

        public bool EsArchivoLocal { get; set; }

        public string WindowsFormsConnectionString { get; set; }

        public string Servidor { get; set; }

        public bool UseMasterWithOutDetail { get; set; }

        public string PostProcessingIdentifier { get; set; }

        public string DatabaseName { get; set; }

        public string DatabaseUser { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Identifier of the capture profile (see AgentJobLauncherBase.GetProfiles).
        /// </summary>
        public string ConfigurationProfilesKeyIdentifier { get; set; }

        /// <summary>
        /// Not stored in the database. It holds a value only when code sets it after loading, and
        /// SosCaptureConfigurationDto maps it by the same name.
        /// </summary>
        [NotMapped]
        public string ConfigurationProfilesKeyIdentifierValue { get; set; }

        public string CaptureIdentifierDescription { get; set; }

        public string RuleConfigurationLoadIdentifier { get; set; }

        public string RuleConfigurationLoadIdentifierDescription { get; set; }

        /// <summary>
        /// The import configurations of the capture; always loaded with it.
        /// </summary>
        public List<ImportConfiguration> ImportConfigurationList { get; set; } = new List<ImportConfiguration>();

        public string JobId { get; set; }

        public string CaptureBusinessLayerConfiguration { get; set; }

        public bool UseInformationManagementService { get; set; }

        public bool UseMatrixForCaptureLoadIdentifier { get; set; }

        public string RequestSignatureLoadIdentifier { get; set; }

        public string RequestSignatureLoadIdentifierDescription { get; set; }

        public bool UseTransactionalProcess { get; set; }

        public bool UseSpecificRowProcess { get; set; }

        public bool UseCaptureWithProcessByJob { get; set; }

        public bool ViewWithoutCloudUIConfigurations { get; set; }
    }

    /// <summary>
    /// Applied through the EntityTypeConfiguration attribute on SosCaptureConfiguration.
    /// </summary>
    public class SosCaptureConfigurationTypeConfiguration : IEntityTypeConfiguration<SosCaptureConfiguration>
    {
        public void Configure(EntityTypeBuilder<SosCaptureConfiguration> builder)
        {
            // Each import configuration belongs to one capture configuration; WithOne is given no
            // argument, so no navigation back to the owner is configured.
            builder.HasMany(x => x.ImportConfigurationList).WithOne();
            // AutoInclude makes every query of the entity load the list without an explicit
            // Include. Without it, the list would stay empty after loading unless callers included
            // it.
            builder.Navigation(x => x.ImportConfigurationList).AutoInclude();
        }
    }
}
