using System.Linq;
using Abp.Localization;
using Abp.UI;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Resources;

namespace Peltafen.Compliance.SosModule.Universal
{
    /// <summary>
    /// Checks that a tenant has the data every capture refers to: its companies.
    /// </summary>
    public class MostUniversalDataSetValidator
    {
        public void Validate(int tenantId, ILocalizationManager localizationManager)
        {
            if (!ComplianceUnitOfWorkExtensions.CurrentDbContext().Empresas.Any(e => e.TenantId == tenantId))
                throw new UserFriendlyException(localizationManager.GetString(Strings.MostUniversalDataSetMissing));
        }
    }
}
