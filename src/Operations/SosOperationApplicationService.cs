/*
 * Tenant-side application service behind the operation screens. It previews filtered operations
 * and filter options by passing each request to the OperationsServiceBase of the requested
 * business, picked by concrete type from all resolved instances. It queues OperationsDeleteJob
 * with the filter and reports which deletion settings are on. It also marks an operational alert
 * as unusual and queues RemoveOperationsFromStatistictsJob. Before each job is queued, a task
 * status is created and its code becomes the job's Code.
 */
using System;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Microsoft.AspNetCore.Mvc;

using Abp.Authorization;
using Abp.BackgroundJobs;
using Abp.Configuration;
using Abp.MultiTenancy;

using Peltafen.Compliance;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Alerts.Operational;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.MultiTenancy;

namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// Every method needs Sos.Tenant; LaunchDeletionProcess also needs
    /// Sos.Tenant.Management.OperationDeletion.
    /// </summary>
    [Abp.MultiTenancy.MultiTenancySide(MultiTenancySides.Tenant)]
    [AbpAuthorize("Sos.Tenant")]
    public class SosOperationApplicationService : SosApplicationServiceBase, ISosOperationApplicationService
    {
        /// <summary>
        /// Both dependencies are required; a null argument throws at construction.
        /// </summary>
        public SosOperationApplicationService(
            IBackgroundJobManager backgroundJobManager,
            TaskStatusService taskStatusService
        )
        {
            this.BackgroundJobManager = backgroundJobManager ?? throw new ArgumentNullException(nameof(backgroundJobManager));
            this.TaskStatusService = taskStatusService ?? throw new ArgumentNullException(nameof(taskStatusService));
        }

        [HttpPost]
        [AbpAuthorize("Sos.Tenant.Management.OperationDeletion")]
        public async Task LaunchDeletionProcess(SosOperationFilter input)
        {
            // The task status is created first so that its code can be put in the job's Code.
            string launchCode = await this.TaskStatusService.CreateTaskStatusAsync(this.TenantId, Operations.OperationsDeleteJob.TaskName,
                "", this.TenantId.ToString(), "0"
            );

            // The filter is not validated here. The job checks it and its Business value itself
            // and logs any problem, so the request succeeds either way.
            await this.BackgroundJobManager.EnqueueAsync<Operations.OperationsDeleteJob, JobArgs>(
                new JobArgs(JobTypeId.Sos_OperationsDeleteJob)
                {
                    Code = launchCode,
                    Description = "Eliminar Operaciones",
                    InvokedByUserId = this.SosUserId,
                    TenantId = this.TenantId
                }.SetParameter(Operations.OperationsDeleteJob.FilterArgName, input)
            );
        }

        [HttpGet]
        public async Task<Operations.SosOperationFilterOptions> GetFilterOptions(string businessValue)
        {
            // Enum.Parse ignores case but throws for an unknown name, unlike the job's TryParse. A
            // parsed value with no case in the switch leads to a null result.
            var business = (SosBusinesses)Enum.Parse(typeof(SosBusinesses), businessValue, true);
            OperationsServiceBase service = null;
            // ResolveAll returns every registered OperationsServiceBase; Array.Find takes the
            // first one of the wanted concrete type, or null if there is none.
            var serviceOptions = this.ResolveAll<OperationsServiceBase>();
            switch (business)
            {
                case SosBusinesses.Cambio:
                    // Se obtienen los servicios de acumulado desde Winsor Castle Resolver
                    service = Array.Find(serviceOptions, (s) => s is Operations.OperationsServiceSos);
                    break;
                case SosBusinesses.Psp:
                    // Se obtienen los servicios de acumulado desde Winsor Castle Resolver
                    service = Array.Find(serviceOptions, (s) => s is Psp.PspOperationsService);
                    break;
            }
            if (service == null)
                return null;

            return await service.GetFilterOptionsAsync(this.TenantId);
        }

        [HttpPost]
        public async Task<PagedResultDto<Operations.SosOperationListView>> LoadOperationPreview(SosOperationFilter input)
        {
            // Same dispatch as GetFilterOptions, but the business comes from input.Business.
            var business = (SosBusinesses)Enum.Parse(typeof(SosBusinesses), input.Business, true);
            OperationsServiceBase service = null;
            var serviceOptions = this.ResolveAll<OperationsServiceBase>();
            switch (business)
            {
                case SosBusinesses.Cambio:
                    // Se obtienen los servicios de acumulado desde Winsor Castle Resolver
                    service = Array.Find(serviceOptions, (s) => s is Operations.OperationsServiceSos);
                    break;
                case SosBusinesses.Psp:
                    // Se obtienen los servicios de acumulado desde Winsor Castle Resolver
                    service = Array.Find(serviceOptions, (s) => s is Psp.PspOperationsService);
                    break;
            }
            if (service == null)
                return null;

            return await service.GetOperationsAsync(this.TenantId, input);
        }

        public async Task<SosOperationsDeleteViewModel> GetOperationsDeleteViewModel()
        {
            bool canDeleteNewOperations = false;
            bool canDeleteForCambio = false;
            bool canDeleteForPsp = false;
            bool canDeleteForSpot = false;
            bool canDeleteForSimulador = false;

            // Each setting is read only when the session has a tenant; otherwise all five flags
            // stay false.
            if (this.Session.TenantId != null)
            {
                if (!canDeleteNewOperations && await this.SettingManager.GetSettingValueAsync<bool>(AppSettingNames.OperationDeletorCanDeleteNewOperations))
                    canDeleteNewOperations = true;
                if (!canDeleteForCambio && await this.SettingManager.GetSettingValueAsync<bool>(AppSettingNames.OperationDeletorCanDeleteForCambio))
                    canDeleteForCambio = true;
                if (!canDeleteForPsp && await this.SettingManager.GetSettingValueAsync<bool>(AppSettingNames.OperationDeletorCanDeleteForPsp))
                    canDeleteForPsp = true;
                if (!canDeleteForSpot && await this.SettingManager.GetSettingValueAsync<bool>(AppSettingNames.OperationDeletorCanDeleteForSpot))
                    canDeleteForSpot = true;
                if (!canDeleteForSimulador && await this.SettingManager.GetSettingValueAsync<bool>(AppSettingNames.OperationDeletorCanDeleteForSimulador))
                    canDeleteForSimulador = true;
            }

            return new SosOperationsDeleteViewModel()
            {
                CanDeleteForCambio = canDeleteForCambio,
                CanDeleteForPsp = canDeleteForPsp,
                CanDeleteForSpot = canDeleteForSpot,
                CanDeleteForSimulador = canDeleteForSimulador,
                CanDeleteNewOperations = canDeleteNewOperations
            };
        }

        [HttpPost]
        public async Task MarkAlertAsUnusualAndRemoveOperationsFromStatistics(SosMarkAlertAsUnusualInput input)
        {
            // Saves the opinion and returns the operational alert. Its OperationId, SeFileCode and
            // SeInformationResultId fill the origin operation below.
            var operational = await this.AlertService.GetOperationalAlertAndUpdateOpinionAsync(input.OperationalAlertId, input.Opinion);
            var originOperation = new AlertOriginOperation
            {
                InvolveInStatistics = false,
                Opinion = input.Opinion,
                RuleCode = "",
                AlertType = "",
                OriginOperationId = operational.OperationId,
                InvolveInWarning = "NO",
                SeFileCode = operational.SeFileCode,
                SeInformationResultId = operational.SeInformationResultId
            };
            // The alert is authorized here while the request waits. The queued job later calls
            // AuthorizeOperationalAlertAsync again for the same operation id and opinion, without
            // the Se fields.
            var alert = await this.AlertService.AuthorizeOperationalAlertAsync(originOperation);
            var alertClob = await this.AlertService.GetAlertClobAsync(alert.Id);

            // The task status and the job's Description are both keyed on the authorized alert's
            // Id.
            string launchCode = await this.TaskStatusService.CreateTaskStatusAsync(this.TenantId, RemoveOperationsFromStatistictsJob.TaskName,
                "", alert.Id, "1");

            // Las operaciones también deben ser eliminadas de estadísticas
            await this.BackgroundJobManager.EnqueueAsync<Operations.RemoveOperationsFromStatistictsJob, JobArgs>(
                new JobArgs(JobTypeId.Sos_RemoveOperationsFromStatistictsJob)
                {
                    Code = launchCode,
                    Description = alert.Id,
                    InvokedByUserId = this.SosUserId,
                    TenantId = this.TenantId
                }
                .SetParameter(RemoveOperationsFromStatistictsJob.OriginOperationIdsArgName, originOperation.OriginOperationId)
                .SetParameter(RemoveOperationsFromStatistictsJob.OpinionArgName, input.Opinion)
            );
        }
    } // Fin class
}
