using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.Capture
{
    /// <summary>
    /// How a plain-text file with separators is imported: into which table, which columns in
    /// which order, and which business entity its rows are. The unmapped members hold one run of
    /// an import.
    /// </summary>
    public class ImportConfiguration : Entity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A file whose name starts with this code is imported with this configuration; empty
        /// takes any file.
        /// </summary>
        public string IdentificationCode { get; set; }

        /// <summary>
        /// Class name of the entity the rows are (e.g. SosAlycOperacion).
        /// </summary>
        public string BussinessEntityType { get; set; }

        public string TableName { get; set; }

        /// <summary>
        /// The file's column names, in order, separated by commas.
        /// </summary>
        public string ColumnNames { get; set; }

        public string Separator { get; set; }

        public long ImportConfigurationId => Id;

        [NotMapped]
        public string Schema { get; set; }

        [NotMapped]
        public string SourceDirectory { get; set; }

        [NotMapped]
        public string BackupDirectory { get; set; }

        /// <summary>
        /// The file being imported.
        /// </summary>
        [NotMapped]
        public string FileName { get; set; }

        [NotMapped]
        public List<ImportConfiguration> ExternalCaptureConfigurations { get; set; } = new List<ImportConfiguration>();

        /// <summary>
        /// The entities this configuration stored in the run.
        /// </summary>
        [NotMapped]
        public List<object> ImportedEntities { get; set; } = new List<object>();

        public bool IsActive { get; set; }
    }
}
