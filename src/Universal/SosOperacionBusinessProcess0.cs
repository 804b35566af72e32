using Peltafen.Compliance.Data.Query;
using System.Collections.Generic;
using static Peltafen.Compliance.SosModule.Universal.SosCaptureBusinessRulesProcessControl;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.SosModule.Governance;
using Peltafen.Compliance.SosModule.Operations;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// The business process 0 shared by the businesses: a new operation adds to its pending
    /// accumulators and, when the later business-rule pass applies, is submitted to it.
    /// </summary>
    public abstract class SosOperacionBusinessProcess0 : ISosOperacionBusinessProcess0
    {
        public virtual void ExecuteBusinessRulesForNewOperation(SqlServerApi dbapi,
            SosCaptureBusinessRulesProcessControl brpc, string alertConfigurations, bool businessRules1)
        {
            if (brpc.AcumulatorsToProcess.Count > 0)
                UpdateAcumulators(dbapi, brpc.TenantId, alertConfigurations, brpc.AcumulatorsToProcess);

            if (businessRules1)
                SubmitOperationToProcess(dbapi, brpc);
        }

        /// <summary>
        /// Registers the operation in each accumulator, with the alert configurations it was
        /// evaluated with.
        /// </summary>
        public virtual void UpdateAcumulators(SqlServerApi dbapi, int tenantId, string alertConfigurations, List<AcumulatorToProcess> acumulatorsToProcess)
        {
            foreach (var acumulator in acumulatorsToProcess)
            {
                dbapi.NQueryExecuteScalar(
                    "INSERT INTO Sos_Acumulator (TenantId, AcumulatorId, OperationId, AlertConfigurations, Fecha) VALUES (@TenantId, @AcumulatorId, @OperationId, @AlertConfigurations, SYSDATETIME())",
                    "TenantId", tenantId, "AcumulatorId", acumulator.AcumulatorId, "OperationId", acumulator.OperationId, "AlertConfigurations", alertConfigurations);
            }
        }

        /// <summary>
        /// Queues the operation for the business-rule pass that follows this one.
        /// </summary>
        public virtual void SubmitOperationToProcess(SqlServerApi dbapi, SosCaptureBusinessRulesProcessControl brpc)
        {
            dbapi.NQueryExecuteScalar(
                "INSERT INTO Sos_OperationProcess (TenantId, OperationId, EntityName, Estado, Fecha) VALUES (@TenantId, @OperationId, @EntityName, 'Pending', SYSDATETIME())",
                "TenantId", brpc.TenantId, "OperationId", brpc.Bri, "EntityName", brpc.Ic.BussinessEntityType);
        }

        /// <summary>
        /// Queues an operation captured through a data service (on its SQL Server) as an operation of the entity,
        /// with its business, company, branch, user, execution and states.
        /// </summary>
        public virtual void SubmitOperationToProcess(DataServices dataServices, string executionId, string operationId, string entityName, SosBusinesses business,
            int empresaId, int? sucursalId, long? userId, EstadosDeProceso estado, EstadosDeProceso estadoSiguiente) =>
            dataServices.DbApi.NQueryExecuteScalar(
                "INSERT INTO Sos_OperationProcess (TenantId, OperationId, EntityName, ExecutionId, Business, EmpresaId, SucursalId, UserId, Estado, EstadoSiguiente, Fecha) VALUES (@TenantId, @OperationId, @EntityName, @ExecutionId, @Business, @EmpresaId, @SucursalId, @UserId, @Estado, @EstadoSiguiente, SYSDATETIME())",
                "TenantId", dataServices.TenantId, "OperationId", operationId, "EntityName", entityName, "ExecutionId", executionId, "Business", business.ToString(),
                "EmpresaId", empresaId, "SucursalId", sucursalId, "UserId", userId, "Estado", estado.ToString(), "EstadoSiguiente", estadoSiguiente.ToString());
    }
}
