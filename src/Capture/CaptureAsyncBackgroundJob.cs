/*
 * Runs a capture background job for one tenant. It opens a unit of work scoped to the job's tenant
 * and loads the capture configuration named in the job arguments. It stops early, after logging,
 * when that configuration is missing or not a local file. Otherwise it builds a lazy sequence that
 * imports data and runs business rules, yielding one control record per rule identifier, and
 * drains it into a HashSet. Operation-context configurations take the external-configuration
 * import path and log elapsed time. Other configurations import the plain-text file directly.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Threading;
using IdentityModel;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

using NPOI.SS.UserModel;

using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Data.Capture.Services;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.SosModule.Captura;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Capture
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public partial class CaptureAsyncBackgroundJob : AgentAsyncBackgroundJobBase<JobArgs>, ITransientDependency
    {
        /// <summary>
        /// Job task name, also used in log messages.
        /// </summary>
        public const string TaskName = "Sos.CaptureBackgroundJob";

        /// <summary>
        /// Keys looked up in args.ArgsDictionary. They must match the ArgsDictionary keys the job
        /// launcher writes into the job arguments.
        /// </summary>
        public const string RecurringJobIdArgName = "RecurringJobId";
        public const string ConfigurationIdArgName = "ConfigurationId";
        public const string SourceDirectoryArgName = "SourceDirectory";
        public const string BackupDirectoryArgName = "BackupDirectory";
        public const string SkipImportProcessArgName = "SkipImportProcess";

        public override async Task ExecuteAsync(JobArgs args)
        {
            // Stays null when the import is skipped, which suppresses the elapsed-time log at the
            // end.
            Stopwatch sw = null;

            using (var uow = UnitOfWorkManager.Begin())
            {
                // Tenant scoping must wrap the configuration lookup and all repository and context
                // access inside the iterator.
                using (CurrentUnitOfWork.SetTenantId(args.TenantId))
                {
                    // ConfigurationId must be present and numeric, or int.Parse throws; an unknown
                    // or deleted id gives null, which is logged and the unit of work completes.
                    var captureConfiguration = SosCaptureConfigurationsRepository.GetAll().Where(x => x.Id == int.Parse(args.ArgsDictionary[ConfigurationIdArgName])).FirstOrDefault();

                    if (captureConfiguration == null)
                    {
                        Logger.Warn($"La configuración de captura {args.ArgsDictionary[ConfigurationIdArgName]} no existe.");
                        uow.Complete();

                        return;
                    }

                    // Selects the import path. It is also the only case in which elapsed time is
                    // logged.
                    var isTheOperationCaptureConfig = captureConfiguration.ContextTypeId == (int)FroappContextTypes.Operation;

                    // Returning also completes the unit of work, so nothing started here is left
                    // open.
                    if (captureConfiguration.EsArchivoLocal == false)
                    {
                        var message = $"La configuración de captura {captureConfiguration.Id} no es un archivo local. No se pude procesar como captura JOB.";

                        Logger.Warn(message);
                        uow.Complete();

                        return;
                    }

                    // Lazy iterator: no import or rule work runs until the HashSet below
                    // enumerates it.
                    IEnumerable<SosCaptureBusinessRulesProcessControl> brpcs()
                    {
                        // Exact string match, so only lowercase "true" skips work. The launcher
                        // writes the flag lowercased.
                        if (args.ArgsDictionary[SkipImportProcessArgName] == "true")
                        {
                            yield break;
                        }

                        sw = Stopwatch.StartNew();

                        if (isTheOperationCaptureConfig)
                        {
                            // The schema name for the tenant is prepared before converting, so the
                            // import configuration and its derived external configurations share
                            // it.
                            var icc = ConfigurationConverter.ConvertToImportConfiguration(captureConfiguration, DbHelper.PreapareSchema(TenantId));

                            var importService = new ImportPlainTextFileWithSeparatorsService { Configuration = icc };

                            var ofKind = SosCaptureEntityKinds.Operation;

                            var cfgs = new List<ImportConfiguration>();

                            foreach (var ecc in importService.GetExternalCaptureConfigurations())
                            {
                                // The iterator method cannot await, so the async configuration
                                // build is blocked on with Result. The schema is then copied from
                                // the parent configuration.
                                var ecic = GetImportConfigurationFromSosCaptureConfigurationAsync(ofKind, ecc, CurrentUnitOfWork.GetDbContext<ComplianceDbContext>()).Result;
                                ecic.Schema = icc.Schema;
                                cfgs.Add(ecic);
                            }

                            // Every external configuration is built first, and business rules then
                            // run for each in turn.
                            foreach (var eic in cfgs)
                                foreach (string bri in BusinessRulesRunner.Run(CurrentUnitOfWork, eic))
                                    yield return new SosCaptureBusinessRulesProcessControl { Ic = eic, Bri = bri };
                        }
                        else
                        {
                            var ic = ConfigurationConverter.ConvertToImportConfiguration(captureConfiguration, DbHelper.PreapareSchema(TenantId));

                            Logger.Info($"Calling on {TaskName} Processing...");

                            // Each enumerated item is one exception list from the plain-text
                            // import. A non-empty list is saved as errors, and an empty one
                            // records a nothing-to-process message.
                            foreach (var fileExceptions in ic.ImportPlainTextFile())
                            {
                                if (fileExceptions.Count != 0)
                                {
                                    SaveErrorExceptions(ic, fileExceptions);
                                }
                                else
                                {
                                    var message = "Nada para procesar";
                                    Logger.Info(message);
                                    SaveMessage(message);
                                }
                            }

                            // Rules run for the configuration's external capture configurations
                            // only after the whole file import has been enumerated.
                            foreach (var eic in ic.ExternalCaptureConfigurations)
                                foreach (string bri in BusinessRulesRunner.Run(CurrentUnitOfWork, eic))
                                    yield return new SosCaptureBusinessRulesProcessControl { Ic = eic, Bri = bri };
                        }
                    }

                    // Constructing the set enumerates brpcs, which is what actually performs the
                    // import and rule runs.
                    var brpc_hashset = new HashSet<SosCaptureBusinessRulesProcessControl>(brpcs());

                    if (isTheOperationCaptureConfig && sw != null)
                        Logger.Info($"{TaskName} Finished in {sw.Elapsed}.");
                }

                // Completes the unit of work after the tenant scope is disposed.
                uow.Complete();
            }
        }
    }

    internal class RiskEvalLaunchInfo
    {
        public long EntityId { get; }
        public long MatrixId { get; }
        public bool NotRegisterIfEqualsToLast { get; }
    }
}
