using Abp.Dependency;
using Abp.MultiTenancy;

using Hangfire;

using Microsoft.Extensions.Primitives;

using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Agent.Storages;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Capture
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class CaptureJobLauncher : AgentJobLauncherBase, ITransientDependency
    {
        public void LaunchCaptureBackgroundJob(int tenantId, long userId, SosCaptureConfiguration config, bool skipCaptureProcess = false)
        {
            var recurringJobId = GetRecurringJobId(tenantId, config);
            var jobName = $"{SosCaptureEntityKinds.Operation}.{tenantId}";

            var jobArgs = new string[] {
                $"--{SourceDirectoryOptions.ConfigurationSectionPath}:Directory",
                LocalFileStorage.GetSourceDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, config),
                $"--{BackupDirectoryOptions.ConfigurationSectionPath}:Directory",
                LocalFileStorage.GetBackupDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, config)
            };

            var jobClassNameWithNetNamespacePrefix = "Peltafen.Compliance.Sos.Agent.SosAgentModule.SosCaptureWorker";
            var jobMethodName = "nada";

            var options = GetRecurringJobOptions();

            string jobURn = GetJobUrn(tenantId, config);

            string fixedArgs = $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:RecurringJobId={recurringJobId} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:TenantId={tenantId} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:ConfigurationId={config.Id} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:SkipImportProcess={skipCaptureProcess.ToString().ToLower()} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:SourceDirectory={LocalFileStorage.GetSourceDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, config)} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:BackupDirectory={LocalFileStorage.GetBackupDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, config)} ";

#if SCHEDULED
            RecurringJob.AddOrUpdate(jobURn, jobName, jobClassNameWithNetNamespacePrefix, jobMethodName, jobArgs, null, options, fixedArgs);
            RecurringJob.Trigger(jobURn);
#else
            _ = BackgroundJob.Enqueue(() => BackgroundJobExecutor.ExecuteAsync(jobName, jobClassNameWithNetNamespacePrefix, jobMethodName, jobArgs, fixedArgs));
#endif
        }


        public void LaunchCaptureBackgroundJob(int tenantId, long userId, string recurringJobId, long operacionCaptureConfigId)
        {
            var jobName = $"{SosCaptureEntityKinds.Operation}.{tenantId}";

            var jobArgs = new string[] {
                $"--{SourceDirectoryOptions.ConfigurationSectionPath}:Directory",
                LocalFileStorage.GetSourceDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, operacionCaptureConfigId),
                $"--{BackupDirectoryOptions.ConfigurationSectionPath}:Directory",
                LocalFileStorage.GetBackupDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, operacionCaptureConfigId)
            };

            var jobClassNameWithNetNamespacePrefix = "Peltafen.Compliance.Sos.Agent.SosAgentModule.SosCaptureWorker";
            var jobMethodName = "nada";

            var options = GetRecurringJobOptions();

            string fixedArgs = $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:RecurringJobId={recurringJobId} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:TenantId={tenantId} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:ConfigurationId={operacionCaptureConfigId} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:SkipImportProcess=false " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:SourceDirectory={LocalFileStorage.GetSourceDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, operacionCaptureConfigId)} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:BackupDirectory={LocalFileStorage.GetBackupDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, operacionCaptureConfigId)} ";

#if SCHEDULED
            var jobURn = $"{recurringJobId}";

            RecurringJob.AddOrUpdate(jobURn, jobName, jobClassNameWithNetNamespacePrefix, jobMethodName, jobArgs, null, options, fixedArgs);
            RecurringJob.Trigger(jobURn);
#else
            _ = BackgroundJob.Enqueue(() => BackgroundJobExecutor.ExecuteAsync(jobName, jobClassNameWithNetNamespacePrefix, jobMethodName, jobArgs, fixedArgs));
#endif
        }

        public void LaunchCaptureBackgroundJob(int tenantId, long userId, string recurringJobId, long operacionCaptureConfigId, bool skipCaptureProcess)
        {
            var jobName = $"{SosCaptureEntityKinds.Operation}.{tenantId}";

            var jobArgs = new string[] {
                $"--{SourceDirectoryOptions.ConfigurationSectionPath}:Directory",
                LocalFileStorage.GetSourceDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, operacionCaptureConfigId),
                $"--{BackupDirectoryOptions.ConfigurationSectionPath}:Directory",
                LocalFileStorage.GetBackupDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, operacionCaptureConfigId)
            };

            var jobClassNameWithNetNamespacePrefix = "Peltafen.Compliance.Sos.Agent.SosAgentModule.SosCaptureWorker";
            var jobMethodName = "nada";

            var options = GetRecurringJobOptions();

            string fixedArgs = $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:RecurringJobId={recurringJobId} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:TenantId={tenantId} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:ConfigurationId={operacionCaptureConfigId} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:SkipImportProcess={skipCaptureProcess.ToString().ToLower()} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:SourceDirectory={LocalFileStorage.GetSourceDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, operacionCaptureConfigId)} " +
                $"--{BackgroundJobArgsKeysOptions.ConfigurationSectionPath}:ArgsDictionary:BackupDirectory={LocalFileStorage.GetBackupDirectoryPath(null, tenantId, SosCaptureEntityKinds.Operation, operacionCaptureConfigId)} ";

#if SCHEDULED
            var jobURn = $"{recurringJobId}";

            RecurringJob.AddOrUpdate(jobURn, jobName, jobClassNameWithNetNamespacePrefix, jobMethodName, jobArgs, null, options, fixedArgs);
            RecurringJob.Trigger(jobURn);
#else
            _ = BackgroundJob.Enqueue(() => BackgroundJobExecutor.ExecuteAsync(jobName, jobClassNameWithNetNamespacePrefix, jobMethodName, jobArgs, fixedArgs));
#endif
        }

        public static void ScheduleJob(int tenantId, long userId, SosCaptureConfiguration config)
        {
            using (var jm = new CaptureJobManager(tenantId, SosCaptureEntityKinds.Operation, config))
            {
                jm.ScheduleJob(userId);
            }
        }

        public static void UnscheduleJob(int tenantId, SosCaptureConfiguration config)
        {
            using (var jm = new CaptureJobManager(tenantId, SosCaptureEntityKinds.Operation, config))
            {
                jm.UnscheduleJob();
            }
        }
    }
}
