/*
 * Saves captured Alyc operation data by passing the raw data straight to the base upsert under the
 * SosAlycAddOrEditOperacionCaptureOnly repository name, with no validator run first.
 */
using Abp.Dependency;
using Abp.MultiTenancy;
using Abp.UI;
using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.SosModule.Alyc
{
    public class SosAlycOperacionCaptureOnlyDataServices : DataServices, ITransientDependency
    {
        public override void Upsert(int? tenantId, long? userId, 
            Data.IDataModel model, string executionId, string data)
        {
            base.Upsert(tenantId, userId, executionId, 
                "SosAlycAddOrEditOperacionCaptureOnly", data);
        }
    }
}
