/*
 * Stores captured Alyc boleto data for a tenant. It first runs the universal dataset validator for
 * that tenant, then passes the raw data to the base upsert under the boleto capture-only
 * repository name.
 */
using Abp.Dependency;
using Abp.MultiTenancy;
using Abp.UI;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Resources;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Alyc
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class SosAlycBoletoCaptureOnlyDataService : DataServices, ITransientDependency
    {
        public override void Upsert(int? tenantId, long? userId, 
            Data.IDataModel model, string executionId, string data)
        {
            MostUniversalDataSetValidator validator = new MostUniversalDataSetValidator();

            // tenantId.Value throws when no tenant is given, so this path needs a tenant.
            validator.Validate(tenantId.Value, base.LocalizationManager);

            base.Upsert(tenantId, userId, executionId, 
                "SosAlycAddOrEditBoletoCaptureOnly", data);
        }
    }
}
