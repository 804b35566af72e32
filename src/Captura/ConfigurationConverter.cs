using System.Linq;
using Peltafen.Compliance.Agent.Storages;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.SosModule.Capture;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Captura
{
    public static class ConfigurationConverter
    {
        /// <summary>
        /// The import of a local-file capture configuration: its folders, the schema given, and
        /// its import configurations as the external ones the files go to.
        /// </summary>
        public static ImportConfiguration ConvertToImportConfiguration(SosCaptureConfiguration captureConfiguration, string schema)
        {
            return new ImportConfiguration
            {
                TenantId = captureConfiguration.TenantId,
                Name = captureConfiguration.CaptureName,
                Schema = schema,
                SourceDirectory = LocalFileStorage.GetSourceDirectoryPath(null, captureConfiguration.TenantId, SosCaptureEntityKinds.Operation, captureConfiguration),
                BackupDirectory = LocalFileStorage.GetBackupDirectoryPath(null, captureConfiguration.TenantId, SosCaptureEntityKinds.Operation, captureConfiguration),
                ExternalCaptureConfigurations = captureConfiguration.ImportConfigurationList.ToList()
            };
        }
    }
}
