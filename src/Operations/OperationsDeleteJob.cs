/*
 * Background job that deletes the operations matching a SosOperationFilter stored in its
 * arguments. It checks the filter and its Business name, then takes the operation service for that
 * business from the container. Under the tenant found by the configured domain name, it streams
 * the matching ids from EnumerateOperationIdsForDelete. For each id it checks the cancel token,
 * builds the set with GetDeleteableOperationSet, deletes it with DeleteOperationSet on the job's
 * Dbapi, logs Dbapi's messages and raises a progress event. Failures are logged and the method
 * returns; it does not throw. The count and elapsed time are logged only when the loop finishes.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;

using Peltafen.Compliance;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.MultiTenancy;
using Peltafen.Compliance.CancelTokens;
using Peltafen.Compliance.Errors;


namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// TaskName and FilterArgName are the keys SosOperationApplicationService uses when it creates
    /// the task status and stores the filter in JobArgs.
    /// </summary>
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class OperationsDeleteJob : AgentAsyncBackgroundJobBase<JobArgs>, ITransientDependency
    {
        public const string TaskName = "Sos.OperationsDeleteJob";
        public const string FilterArgName = "Filter";

        public override async Task ExecuteAsync(JobArgs args)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            // exceptionPoint only holds the error object that gets logged on each exit path; the
            // method returns instead of throwing it.
            object exceptionPoint = null;
            // The as-cast gives null when the stored value is null or is not a SosOperationFilter,
            // so both cases go to the validation branch below.
            SosOperationFilter filter = args[FilterArgName] as SosOperationFilter;

            if (filter == null)
            {
                exceptionPoint = new ValidationException("No se pueden eliminar las operaciones porque el filtro es incorrecto.");
                this.Logger.Fatal(exceptionPoint);
                return;
            }

            SosBusinesses business;
            // The parse ignores case, so "psp" and "Psp" both give SosBusinesses.Psp. A numeric
            // string also parses, but a value with no case in the switch below leaves the service
            // null.
            if (Enum.TryParse(filter.Business, true, out business) == false)
            {
                exceptionPoint = new ValidationException($"No se pueden eliminar las operaciones porque el negocio {filter.Business} es incorrecto.");
                this.Logger.Fatal(exceptionPoint);
                return;
            }

            IOperationsService operationService = null;
            // Only Cambio and Psp resolve a service; any other parsed value is rejected by the
            // null check below.
            switch (business)
            {
                case SosBusinesses.Cambio:
                    // Se obtienen los servicios de acumulado desde Windsor Castle Resolver
                    operationService = this.Resolve<OperationsServiceSos>();
                    break;
                case SosBusinesses.Psp:
                    // Se obtienen los servicios de acumulado desde Windsor Castle Resolver
                    operationService = this.Resolve<Psp.PspOperationsService>();
                    break;
            }

            if (operationService == null)
            {
                exceptionPoint = new ValidationException($"No se pueden eliminar las operaciones porque el negocio '{filter.Business}' no tiene un servicio de operaciones inplementado.");
                this.Logger.Fatal(exceptionPoint);
                return;
            }

            int contador = 0;
            try
            {
                // The tenant comes from the configured domain name, not from args.TenantId.
                Tenant tenant = await this.TenantManager.GetTenantByTenancyNameOrNullAsync(this.ConfigurationProvider, dbo_System_Domain.Name);

                using (CurrentUnitOfWork.SetTenantId(tenant.Id))
                {
                    await StoreContractsProvisioner.EnsureStoreContractsAsync();

                    // Ids are yielded lazily from a reader on the service's own connection, which
                    // stays open while each delete runs through the job's Dbapi.
                    foreach (string operId in operationService.EnumerateOperationIdsForDelete(tenant.Id, filter))
                    {
                        // The cancel check runs before each id, so a cancel stops at the next id
                        // and leaves the ids already deleted as they are.
                        if (await this.CancelTokenService.IsCanceledAsync(tenant.Id, CancelTokenType.OnDelete, operId))
                            this.RequestStop();

                        if (this.StopRequested)
                        {
                            // contador + 1 is the 1-based position of the id that was not
                            // processed; after 3 deletions the message names element 4.
                            exceptionPoint = new ValidationException($"Se ha abortado la ejecución del Job en el elemento {contador + 1}.");
                            if (contador == 0)
                                Console.WriteLine("No se eliminó ninguna operación.");
                            else
                                Console.WriteLine($"Se eliminaton {contador} operaciones.");
                            this.Logger.Warn(exceptionPoint);
                            return;
                        }

                        // Se obtiene la lista de operaciones que van a ser eliminadas
                        var operationSet = new System.Collections.Generic.List<OperationInfo>();
                        // The service fills operationSet. A false result ends the job, and the
                        // sets deleted by earlier DeleteOperationSet calls stay deleted.
                        if (operationService.GetDeleteableOperationSet(tenant.Id, Dbapi, operId, operationSet) == false)
                        {
                            exceptionPoint = new ValidationException($"Se ha abortado la ejecución del Job en el elemento {contador + 1}.");
                            var e = new ValidationException($"No se pueden eliminar la operacion {operId}.");
                            this.Logger.Fatal(e);
                            return;
                        }

                        // Se realiza la eliminación de las operaciones
                        operationService.DeleteOperationSet(tenant.Id, args.InvokedByUserId.Value, Dbapi, operationSet);

                        if (Dbapi.Messages.Count > 0)
                            foreach (var message in Dbapi.Messages)
                                this.Logger.Info(message);

                        // The last argument is the number of ids finished before this one, so the
                        // first progress event carries 0.
                        CarrierEventArgs progressEvent = new CarrierEventArgs(this.JobTypeId, args.InvokedByUserId, TaskName, null, sos_Operation.Id, operId, contador);
                        await this.EventBus.TriggerAsync(progressEvent);

                        contador++;
                    }
                } // Fin using
            }
            catch (Exception e)
            {
                // Any exception from the tenant lookup, the enumeration or a delete ends the job;
                // contador + 1 names the element that was in progress.
                exceptionPoint = new PeltafenComplianceException($"No se pueden eliminar la operaciones porque ha ocurrido el error '{e.Message}' en el elemento {contador + 1}.", e);
                this.Logger.Fatal(exceptionPoint);
                return;
            }
            finally
            {
                stopWatch.Stop();
            }

            try
            {
                // The empty catch keeps a logging failure from surfacing after the work is already
                // done.
                this.Logger.Info(String.Format("{0} operaciones eliminadas en {1} ms", contador, stopWatch.ElapsedMilliseconds));
            }
            catch
            {
            }

        } // Fin ExecuteAsync        
    } // Fin class
}
