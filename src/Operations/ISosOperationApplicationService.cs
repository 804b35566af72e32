/*
 * Declares the operations service. Filter options, a paged preview and a deletion launch share
 * SosOperationFilter. It also gives the delete page's view model and marks an alert as unusual
 * while taking its operations out of statistics.
 */
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;

namespace Peltafen.Compliance.SosModule.Operations
{
    public interface ISosOperationApplicationService : IApplicationService
    {
        Task LaunchDeletionProcess(SosOperationFilter input);

        Task<SosOperationFilterOptions> GetFilterOptions(string businessValue);

        Task<PagedResultDto<SosOperationListView>> LoadOperationPreview(SosOperationFilter input);

        Task<SosOperationsDeleteViewModel> GetOperationsDeleteViewModel();

        Task MarkAlertAsUnusualAndRemoveOperationsFromStatistics(SosMarkAlertAsUnusualInput input);
    }
}
