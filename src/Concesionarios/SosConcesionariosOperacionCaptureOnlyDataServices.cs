/*
 * Stores one captured concesionarios operation. Inside the tenant scope it looks up the in-process
 * state and builds the tenant schema name, serialized dynamic properties and a business-rules
 * identifier. It then copies the incoming data model onto the shared Model record, sets state,
 * audit and capture flags, and upserts it through the general operations repository. Finally it
 * reloads the concesionarios-specific row by tenant and id and converts it to table form, which
 * requires the save to come first.
 */
using System;
using System.Linq;

using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;

using HandlebarsDotNet;
using IdentityModel;
using Newtonsoft.Json;

using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.Universal;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    [MultiTenancySide(MultiTenancySides.Tenant)]
    public class SosConcesionariosOperacionCaptureOnlyDataServices : DataServices, ITransientDependency
    {
        /// <summary>
        /// model must be a SosConcesionariosOperacionDataModel. executionId and the raw data string
        /// are stored on the record as given.
        /// </summary>
        public override void Upsert(int? tenantId, long? userId, IDataModel model, string executionId, string data)
        {
            // For any other model type operacion is null, and the first member access below throws
            // NullReferenceException.
            var operacion = model as SosConcesionariosOperacionDataModel;

            using (CurrentUnitOfWork.SetTenantId(tenantId))
            {
                var estadoEnProcesoId = (int)SosConcesionariosOperacionEstadosCodes.EnProceso;

                // Single throws when the tenant has no such state row, or more than one, so the
                // state must exist before capture.
                var estado = SosOperacionEstadosRepository.Single(x => x.TenantId == tenantId && x.Id == estadoEnProcesoId);
                var estadoNombre = estado.Nombre;

                // The tenant id is padded to at least five digits: 42 gives COMPLIANCE_T00042, and
                // 123456 gives COMPLIANCE_T123456.
                var schema = $"COMPLIANCE_T{TenantId:00000}";

                var dynamicProperties = BuildDynamicProperties(operacion.DynamicProperties);

                // processform business rules identifier var...
                var bri = BuildBRI(tenantId, schema);

                Model.UserId = userId;
                Model.ExecutionId = executionId;
                Model.Model = operacion.GetType().FullName;

                // The id comes from BuildId over schema, operation number, operation type,
                // operation date and the state name read above. InsertOrUpdateAndGetId below keys
                // on it.
                Model.Id = SosConcesionariosOperacionDataServicesConfiguration.BuildId(Model.TenantId, schema, operacion.OperacionNro, operacion.OperacionTipoId, operacion.FechaOperacion, estadoNombre);
                Model.TenantId = TenantId;

                Model.Expansion = operacion.Expansion;
                Model.ExpansionFromId = operacion.ExpansionFromId;
                Model.ExpansionConfig = operacion.ExpansionConfig;
                // ProcessInfo keeps a full JSON snapshot of the incoming model, and OrigenData
                // keeps the raw input string.
                Model.ProcessInfo = JsonConvert.SerializeObject(operacion, Formatting.Indented, Utilities.CommonJsonSerializerSettings());

                Model.EsManual = operacion.EsManual;
                Model.OrigenData = data;
                Model.DynamicProperties = JsonConvert.SerializeObject(dynamicProperties, Formatting.Indented, Utilities.CommonJsonSerializerSettings());
                Model.OperacionNro = operacion.OperacionNro;
                Model.OperacionTipoId = operacion.OperacionTipoId;
                Model.FechaOperacion = operacion.FechaOperacion;
                Model.FechaInformacion = operacion.FechaInformacion;
                Model.PersonId = operacion.PersonId;
                Model.CuentaId = operacion.CuentaId;
                Model.ProductoId = operacion.ProductoId;
                Model.MonedaOperacionId = operacion.MonedaOperacionId;
                Model.MontoMonedaOperacion = operacion.MontoMonedaOperacion;
                Model.MontoMonedaLocal = operacion.MontoMonedaLocal;
                Model.Coeficiente = operacion.Coeficiente;
                Model.EmpresaTransaccionId = operacion.EmpresaTransaccionId;
                Model.SucursalTransaccionId = operacion.SucursalTransaccionId;
                Model.EstadoId = estadoEnProcesoId;
                Model.PersonIntervinienteId = operacion.PersonIntervinienteId;
                Model.Dominio = operacion.Dominio;
                Model.FechaFactura = operacion.FechaFactura;
                Model.NumeroFactura = operacion.NumeroFactura;
                Model.NumeroRecibo = operacion.NumeroRecibo;
                Model.MontoFactura = operacion.MontoFactura;
                Model.MontoCheque = operacion.MontoCheque;
                Model.MontoDeposito = operacion.MontoDeposito;
                Model.MontoEfectivo = operacion.MontoEfectivo;
                Model.MontoFinanciado = operacion.MontoFinanciado;
                Model.MontoTomaUsado = operacion.MontoTomaUsado;
                Model.MontoTransferencia = operacion.MontoTransferencia;
                Model.Comentarios = operacion.Comentarios;
                Model.EstadoId = estadoEnProcesoId;
                // The state date and last-modification time both take Timestamp. Creation time and
                // creator are carried over from the incoming model.
                Model.EstadoFecha = Timestamp;
                Model.BusinessRulesIdentfier = bri;
                Model.SkipBusinessRules0 = operacion.SkipBusinessRules0;
                Model.BusinessRules0 = operacion.BusinessRules0;
                Model.BusinessRules1 = operacion.BusinessRules1;

                Model.CreationTime = operacion.CreationTime;
                Model.CreatorUserId = operacion.CreatorUserId;
                Model.LastModificationTime = Timestamp;
                Model.LastModifierUserId = userId;

                // Marks the record as captured and updated, not imported and not deleted.
                Model.HasBeenImported = false;
                Model.HasBeenCaptured = true;
                Model.HasBeenUpdated = true;
                Model.HasBeenDeleted = false;

                // Saves through the general operations repository. The concesionarios row is read
                // back only afterwards, so it reflects this save.
                SosOperacionesRepository.InsertOrUpdateAndGetId(Model);

                // convert the model into table...
                SosConcesionariosOperacionModelMappings.ModelToTable(SosConcesionariosOperacionesRepository.FirstOrDefault(x => x.TenantId == tenantId && x.Id == Model.Id));
            }
        }
    }
}
