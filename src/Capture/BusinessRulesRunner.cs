/*
 * Runs the business rules of an import's entity type over each imported operation. The process
 * class is found by name through reflection and resolved from the container. One SqlServerApi
 * connection serves all operations. For each entity, the method builds a process control from its
 * Id, tenant and AcumulatorInfo list, then calls the rules. A failure is logged and added as an
 * ErrorLog to the unit of work's context, and that id is not yielded. As an iterator, nothing runs
 * until the caller enumerates it, and the connection is disposed when enumeration ends or the
 * enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Logging;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Data.Capture;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Capture
{
    public static class BusinessRulesRunner
    {
        /// <summary>
        /// Runs the business process 0 of the configuration's business entity (class
        /// {BussinessEntityType}BusinessProcess0) for each operation it imported, and yields the id
        /// of each one it ran for. An operation whose rules fail is recorded as an error and the
        /// others go on. SQL Server is reached through ConnectionStrings:SqlServer.
        /// </summary>
        public static IEnumerable<string> Run(IActiveUnitOfWork uow, ImportConfiguration ic)
        {
            // Searches only the assembly that declares ISosOperacionBusinessProcess0. Entity type
            // "X" needs a class named "XBusinessProcess0" that implements the interface, and the
            // first match wins.
            var processType = typeof(ISosOperacionBusinessProcess0).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == $"{ic.BussinessEntityType}BusinessProcess0" && typeof(ISosOperacionBusinessProcess0).IsAssignableFrom(t));
            // With no matching process or nothing imported, the sequence is empty and no
            // connection is created.
            if (processType == null || ic.ImportedEntities.Count == 0)
                yield break;

            var process = (ISosOperacionBusinessProcess0)IocManager.Instance.Resolve(processType);
            // Without a registered IConfiguration, the connection string passed on is null.
            var configuration = IocManager.Instance.IsRegistered<IConfiguration>() ? IocManager.Instance.Resolve<IConfiguration>() : null;
            using var dbapi = new SqlServerApi(new SqlConnection(configuration?.GetConnectionString("SqlServer")));

            foreach (var operation in ic.ImportedEntities)
            {
                // Reads a public property by name through reflection, so any entity type works. A
                // missing property or a null value gives null.
                string Value(string name) => operation.GetType().GetProperty(name)?.GetValue(operation)?.ToString();

                // Bri is the operation's Id as text. Value throws when the unit of work has no
                // tenant.
                var brpc = new SosCaptureBusinessRulesProcessControl { Ic = ic, Bri = Value("Id"), TenantId = uow.GetTenantId().Value };
                // Example: " a1 , ,a2" gives accumulators "a1" and "a2" because entries are
                // trimmed and empty ones dropped. Each is tied to this operation.
                brpc.AcumulatorsToProcess.AddRange((Value("AcumulatorInfo") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(a => new SosCaptureBusinessRulesProcessControl.AcumulatorToProcess { AcumulatorId = a, OperationId = brpc.Bri }));
                var alertConfigurations = Value("AlertConfigurations");

                try
                {
                    // The last argument is true only when the operation has a non-empty
                    // AlertConfigurations value.
                    process.ExecuteBusinessRulesForNewOperation(dbapi, brpc, alertConfigurations, !string.IsNullOrEmpty(alertConfigurations));
                }
                catch (Exception e)
                {
                    var message = $"Reglas de negocio de {ic.BussinessEntityType} {brpc.Bri}: {e.Message}";
                    LogHelper.Logger.Error(message, e);
                    // The ErrorLog is only added to the context, not saved, so it is stored when
                    // the unit of work saves. The loop then moves on without yielding this id.
                    uow.GetDbContext<ComplianceDbContext>().Add(new ErrorLog { TenantId = brpc.TenantId, Source = processType.Name, Severity = "Error", Message = message });
                    continue;
                }

                yield return brpc.Bri;
            }
        }
    }
}
