/*
 * Registers a transient, tenant-side banking variant of the operation business process whose
 * new-operation rule step is empty.
 */
using Abp.Dependency;
using Abp.MultiTenancy;

using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Banking
{
    using SosOperation = SosBankingOperacion;

    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class SosBankingOperacionBusinessProcess0 : SosOperacionBusinessProcess0, ITransientDependency
    {
        /// <summary>
        /// Runs no rules and leaves dbapi and brpc untouched.
        /// </summary>
        public override void ExecuteBusinessRulesForNewOperation(SqlServerApi dbapi, SosCaptureBusinessRulesProcessControl brpc, string alertConfigurations, bool businessRules1)
        {
        }
    }
}
