/*
 * Stores captured CVA operations and, when the options enable CVA, submits each stored operation
 * to the operation business process. An id is assigned before anything else, so the stored row and
 * the submitted process refer to the same operation id.
 */
using System;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.SosModule.Governance;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Pld;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Cva
{
    [Abp.MultiTenancy.MultiTenancySide(Abp.MultiTenancy.MultiTenancySides.Tenant)]
    public class SosCvaOperacionCaptureOnlyDataServices : DataServices
    {
        public override void Upsert(int? tenantId, long? userId, IDataModel model, string executionId, string data)
        {
            var dbmodel = model as SosCvaOperacionDataModel;
            // A null, empty or whitespace id gets a new Guid in "N" format: 32 hex digits without
            // hyphens.
            if(string.IsNullOrWhiteSpace(dbmodel.Id))
            {
                dbmodel.Id = Guid.NewGuid().ToString("N");
            }

            // The base upsert receives the model with Id already set, and it runs before any
            // submission.
            base.Upsert(tenantId, userId, model, executionId, data);

            SosOptions options = new Pld.SosOptions(null);
            if (options.EnableCVA)
            {
                var bprocess = base.GetBusinessProcess(true) as SosOperacionBusinessProcess0;
                // The repository name matches the one SosCvaOperacionCaptureOnlyRepositoryServices
                // claims. The operation is submitted with the states Completed and None.
                bprocess.SubmitOperationToProcess(this, executionId, dbmodel.Id, "Sos.SosCvaOperacion", SosBusinesses.CVA, dbmodel.EmpresaTransaccionId, dbmodel.SucursalTransaccionId, userId, EstadosDeProceso.Completed, EstadosDeProceso.None);
            }
        }
    }
}
