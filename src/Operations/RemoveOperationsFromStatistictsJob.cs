/*
 * Background job that takes one operation id from its arguments and authorizes that operation's
 * operational alert, using the opinion passed in and with the operation kept out of statistics. It
 * rejects an empty id. Under the tenant found by the configured domain name, it checks the cancel
 * token once, calls AuthorizeOperationalAlertAsync and raises a single progress event. Failures
 * are logged rather than thrown, and contador ends at 0 or 1.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;

using Peltafen.Compliance;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Alerts.Operational;
using Peltafen.Compliance.CancelTokens;
using Peltafen.Compliance.Errors;
using Peltafen.Compliance.MultiTenancy;


namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// this job authorize operations checked in the operational alert for remove from statistics
    /// </summary>
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class RemoveOperationsFromStatistictsJob : AgentAsyncBackgroundJobBase<JobArgs>, ITransientDependency
    {
        /// <summary>
        /// MarkAlertAsUnusualAndRemoveOperationsFromStatistics uses these keys to queue the job and
        /// store its arguments.
        /// </summary>
        public const string TaskName = "Sos.RemoveOperationsFromStatistictsJob";
        public const string OpinionArgName = "Opinion";
        public const string OriginOperationIdsArgName = "OriginOperationIds";

        public override async Task ExecuteAsync(JobArgs args)
        {
            var stopWatch = Stopwatch.StartNew();
            object exceptionPoint = null;
            // OriginOperationIds carries a single id as a string. The as-casts give null for a
            // null or non-string value.
            var originOperation = new AlertOriginOperation
            {
                InvolveInStatistics = false,
                Opinion = args[OpinionArgName] as string,
                RuleCode = "",
                AlertType = "",
                OriginOperationId = args[OriginOperationIdsArgName] as string,
                InvolveInWarning = "NO"
            };

            // The assertion is checked only when ManufacturerIsDeveloper is set, and only in
            // builds where Debug.Assert is compiled in. Otherwise an empty opinion goes through.
            if (ComplianceConsts.ManufacturerIsDeveloper)
                System.Diagnostics.Debug.Assert(!String.IsNullOrEmpty(originOperation.Opinion));

            // The id is the only required argument; the check catches both null and "".
            if (String.IsNullOrEmpty(originOperation.OriginOperationId))
            {
                exceptionPoint = new ValidationException("No se pueden quitar la operaciones de las estadísticas porque el Id de operacion no existe.");
                this.Logger.Fatal(exceptionPoint);
                return;
            }

            int contador = 0;
            try
            {
                Tenant tenant = await this.TenantManager.GetTenantByTenancyNameOrNullAsync(this.ConfigurationProvider, dbo_System_Domain.Name);
                using (CurrentUnitOfWork.SetTenantId(tenant.Id))
                {
                    await StoreContractsProvisioner.EnsureStoreContractsAsync();

                    // The cancel token is checked once, before the only unit of work, so a cancel
                    // that arrives after authorization has started does not stop it.
                    if (await this.CancelTokenService.IsCanceledAsync(tenant.Id, CancelTokenType.OnRemoveFromStatisticst, originOperation.OriginOperationId))
                        this.RequestStop();

                    // With a single element, contador is always 0 here, so the "no operation"
                    // message is the one printed.
                    if (this.StopRequested)
                    {
                        exceptionPoint = new ValidationException($"Se ha abortado la ejecución del Job en el elemento {contador + 1}.");
                        if (contador == 0)
                            Console.WriteLine("No se removió ninguna operación de las estadísticas.");
                        else
                            Console.WriteLine($"Se removieron {contador} operaciones de las estadísticas.");
                        this.Logger.Warn(exceptionPoint);
                        return;
                    }

                    // The authorization uses the statistics exclusion and the opinion set on
                    // originOperation above.
                    await ComplianceSosApplicationModule.AlertService.AuthorizeOperationalAlertAsync(originOperation);

                    // The progress event carries the operation id and index 0, since contador is
                    // increased only afterwards.
                    CarrierEventArgs progressEvent = new CarrierEventArgs(this.JobTypeId, args.InvokedByUserId, TaskName, null, sos_Operation.Id, originOperation.OriginOperationId, contador);
                    await this.EventBus.TriggerAsync(progressEvent);

                    contador++;
                }


            } // Fin try
            catch (Exception e)
            {
                // contador + 1 is 1 unless the event had already been raised when the error
                // happened.
                exceptionPoint = new PeltafenComplianceException($"No se pueden quitar la operaciones de las estadísticas porque ha ocurrido el error '{e.Message}' en el elemento {contador + 1}.", e);
                this.Logger.Fatal(exceptionPoint);
                return;
            }
            finally
            {
                stopWatch.Stop();
            }

            try
            {
                this.Logger.Info(String.Format("{0} operaciones oficializadas en la estadística en {1} ms", contador, stopWatch.ElapsedMilliseconds));
            }
            catch
            {
            }
        } // Fin ExecuteAsync
    } // Fin class
}
