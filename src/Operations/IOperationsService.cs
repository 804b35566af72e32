/*
 * Defines the contract for operation services that vary by business. It covers naming the
 * business, filter options, paged operation listing, and finding, copying and deleting operation
 * sets through a SqlServerApi.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// Services that depends on the business definitions (ie. Lavado, Alyc, So on).
    /// </summary>
    public interface IOperationsService
    {
        /// <summary>
        /// AlycOperationsService, for example, returns SosBusinesses.Alyc here.
        /// </summary>
        SosBusinesses Business { get; }

        void CopyOperationToDeletionTable(SqlServerApi dbapi, 
            string operationId, long userId, DateTime timestamp);

        /// <summary>
        /// Takes the same List&lt;OperationInfo&gt; type that GetDeleteableOperationSet receives,
        /// so a set gathered there can be passed here.
        /// </summary>
        void DeleteOperationSet(int tenantId, long userId, SqlServerApi dbapi, 
            List<OperationInfo> operationSet);

        IEnumerable<string> EnumerateOperationIdsForDelete(int tenantId, SosOperationFilter filter);

        bool GetDeleteableOperationSet(int tenantId, SqlServerApi dbapi, 
            string operationId, List<OperationInfo> operationSet);

        Task<SosOperationFilterOptions> GetFilterOptionsAsync(int tenantId);

        Task<PagedResultDto<SosOperationListView>> GetOperationsAsync(int tenantId, SosOperationFilter filter);
    }
}
