/*
 * Provides the CONCESIONARIOS variant of the first business-rules process. It is resolved as a
 * transient dependency on the tenant side.
 */
using Abp.Dependency;
using Abp.MultiTenancy;
using Newtonsoft.Json;
using ServiceStack;
using System.Collections.Concurrent;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Cva;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Universal;
using static Peltafen.Compliance.SosModule.Universal.SosCaptureBusinessRulesProcessControl;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    [Abp.MultiTenancy.MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
    public class SosConcesionariosOperacionBusinessProcess0 : SosOperacionBusinessProcess0, ITransientDependency
    {
        /// <summary>
        /// The empty body replaces the inherited behaviour, so a new operation of this business
        /// runs no business rules here, whatever brpc, alertConfigurations or businessRules1 hold.
        /// </summary>
        public override void ExecuteBusinessRulesForNewOperation(SqlServerApi dbapi, SosCaptureBusinessRulesProcessControl brpc, string alertConfigurations, bool businessRules1)
        {
        }
    }
}
