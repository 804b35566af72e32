using Abp.Domain.Repositories;
using Peltafen.Compliance.Commons;
using System.Collections.Generic;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Reads accumulators and their configuration by id and recomputes one with its configuration.
    /// </summary>
    public interface IAcumulatorService
    {
        SosAcumulatorConfiguration GetConfigurationForAcumulator(int tenantId, SqlServerApi dbapi, 
            string acumulatorId);

        /// <summary>
        /// Needs the configuration returned by GetConfigurationForAcumulator for the same
        /// accumulator.
        /// </summary>
        void RecomputeAcumulator(int tenantId, SqlServerApi dbapi, 
            SosAcumulatorConfiguration config, SosAcumulator acumulator);

        SosAcumulator GetAcumulator(int tenantId, SqlServerApi dbapi, string acumulatorId);

        /// <summary>
        /// What the operation added to accumulators.
        /// </summary>
        SosAcumulatorRefCollection GetAcumulatorsRefByOperationId(SqlServerApi dbapi, string operationId);

        /// <summary>
        /// Takes out of the tenant's accumulators what the operations of the set (their
        /// Acumulators) added to them as SE of the given type.
        /// </summary>
        void SubstractFromSeAcumulators(int tenantId, SosSeType seType, List<OperationInfo> operationSet);
    }
}
