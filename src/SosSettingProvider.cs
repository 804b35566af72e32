/*
 * Registers two tenant-scoped settings with string defaults: AcumulaPersonasCuenta as "1" and
 * FinDeSemanaP as "true", the flag that ComputeRangeStartAndEndOfPeriod reads as a bool to choose
 * Sunday-start weeks.
 */
using System.Collections.Generic;
using Abp.Configuration;

namespace Peltafen.Compliance.SosModule
{
    /// <summary>
    /// Defines settings for the sos application module.
    /// </summary>
    public class SosSettingProvider : SettingProvider
    {
        public override IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context)
        {
            return new List<SettingDefinition>
            {
                new SettingDefinition(SosSettingNames.AcumulaPersonasCuenta, "1", scopes: SettingScopes.Tenant),
                new SettingDefinition(SosSettingNames.FinDeSemanaP, "true", scopes: SettingScopes.Tenant)
            };
        }
    }

}
