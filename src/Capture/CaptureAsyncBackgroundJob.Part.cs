/*
 * Adds the job's tenant-aware helpers. The container fills two repositories through settable
 * public properties. TenantId comes from the current unit of work. One method loads the stored
 * import configuration that a capture configuration points to and sets its source and backup
 * folders for the tenant and entity kind. The other methods write exceptions and messages as
 * ErrorLog rows under TaskName.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Agent.Storages;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Capture
{
    public partial class CaptureAsyncBackgroundJob
    {
        /// <summary>
        /// Settable public properties so that the container fills them by property injection.
        /// </summary>
        public IRepository<SosCaptureConfiguration, long> SosCaptureConfigurationsRepository { get; set; }

        public IRepository<ErrorLog, long> ErrorLogsRepository { get; set; }

        /// <summary>
        /// The tenant the job runs for.
        /// </summary>
        protected int TenantId => CurrentUnitOfWork.GetTenantId().Value;

        /// <summary>
        /// The stored import configuration an external capture configuration refers to, with the
        /// folders of its own captures of that kind.
        /// </summary>
        private async Task<ImportConfiguration> GetImportConfigurationFromSosCaptureConfigurationAsync(SosCaptureEntityKinds kind, ImportConfiguration ecc, ComplianceDbContext dbContext)
        {
            // Only the id is taken from ecc. FirstAsync throws when no stored import configuration
            // has it.
            var ic = await dbContext.ImportConfigurations.FirstAsync(x => x.Id == ecc.ImportConfigurationId);
            ic.SourceDirectory = LocalFileStorage.GetSourceDirectoryPath(null, TenantId, kind, ic);
            ic.BackupDirectory = LocalFileStorage.GetBackupDirectoryPath(null, TenantId, kind, ic);
            return ic;
        }

        private void SaveErrorExceptions(ImportConfiguration ic, List<Exception> exceptions)
        {
            foreach (var exception in exceptions)
            {
                // The log line and the ErrorLog Source both use TaskName with the configuration's
                // name and file, so the two can be matched.
                Logger.Error($"{TaskName} {ic.Name}/{ic.FileName}: {exception.Message}");
                // Writes one row per exception, and nothing for an empty list.
                ErrorLogsRepository.Insert(new ErrorLog { TenantId = TenantId, Source = $"{TaskName} {ic.Name}/{ic.FileName}", Severity = "Error", Message = exception.Message });
            }
        }

        private void SaveMessage(string message)
        {
            // Informational rows use Severity "Info" and TaskName alone as Source, which sets them
            // apart from the error rows.
            ErrorLogsRepository.Insert(new ErrorLog { TenantId = TenantId, Source = TaskName, Severity = "Info", Message = message });
        }
    }
}
