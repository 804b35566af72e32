using Abp.Dependency;
using Abp.MultiTenancy;
using Newtonsoft.Json;
using ServiceStack;
using System.Collections.Concurrent;
using Peltafen.Compliance.Application;
using Peltafen.Compliance.Application.Shared;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Commons.Helpers;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Configuration.Settings;
using Peltafen.Compliance.Data.Graph;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.Logging.NLoggerService;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Accounts;
using Peltafen.Compliance.SosModule.Alerts;
using Peltafen.Compliance.SosModule.AppServices.Catalogs;
using Peltafen.Compliance.SosModule.Cva;
using Peltafen.Compliance.SosModule.Governance;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Operations.Model;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Pld;
using Peltafen.Compliance.SosModule.ReportableTransactions;
using Peltafen.Compliance.SosModule.Universal;
using static Peltafen.Compliance.SosModule.Universal.SosCaptureBusinessRulesProcessControl;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    [Abp.MultiTenancy.MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
    public class SosConcesionariosOperacionBusinessProcess0 : SosOperacionBusinessProcess0, ITransientDependency
    {
        /// <summary>
        /// This override keeps the base class's new-operation rules from running for this business.
        /// </summary>
        public override void ExecuteBusinessRulesForNewOperation(SqlServerApi dbapi, SosCaptureBusinessRulesProcessControl brpc, string alertConfigurations, bool businessRules1)
        {
        }
    }
}
