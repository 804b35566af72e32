/*
 * Runs Alyc's first business process after an operation is captured. When the control object lists
 * accumulators to process, it updates them for the tenant with the given alert configurations.
 * When the list is empty, nothing happens.
 */
using Abp.Collections.Extensions;
using Abp.Dependency;
using Abp.MultiTenancy;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Alyc
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class SosAlycOperacionBusinessProcess0 : SosOperacionBusinessProcess0, ITransientDependency
    {
        public override void ExecuteBusinessRulesForNewOperation(SqlServerApi dbapi, 
            SosCaptureBusinessRulesProcessControl brpc, 
            string alertConfigurations, bool businessRules1)
        {
            if (brpc.AcumulatorsToProcess.Count > 0)
                UpdateAcumulators(dbapi, brpc.TenantId, alertConfigurations, brpc.AcumulatorsToProcess);
        }
    }
}
