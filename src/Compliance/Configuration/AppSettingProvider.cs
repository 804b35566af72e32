using System.Collections.Generic;
using System.Linq;
using Abp.Configuration;

namespace Peltafen.Compliance.Configuration
{
    /// <summary>
    /// The platform's settings: what the operation deletor may delete, off unless the application
    /// or the tenant turns it on.
    /// </summary>
    public class AppSettingProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context) =>
            new[]
            {
                AppSettingNames.OperationDeletorCanDeleteNewOperations,
                AppSettingNames.OperationDeletorCanDeleteForCambio,
                AppSettingNames.OperationDeletorCanDeleteForPsp,
                AppSettingNames.OperationDeletorCanDeleteForSpot,
                AppSettingNames.OperationDeletorCanDeleteForSimulador
            }.Select(name => new SettingDefinition(name, "false", scopes: SettingScopes.Application | SettingScopes.Tenant));
    }
}
