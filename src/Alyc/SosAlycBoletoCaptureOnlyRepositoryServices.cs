/*
 * Describes the SosAlycAddOrEditBoletoCaptureOnly repository to the generic repository framework.
 * It claims that repository name, points it to SosAlycBoletoCaptureOnlyDataService for writes, and
 * builds the option lists for its foreign-key columns. Each list is loaded for the tenant, begins
 * with an "All" entry ("Default" for the operation type), and then gets the looked-up rows. For
 * any other name the methods give false, an empty list or a null type. The names are compared
 * exactly and are case-sensitive, so this string must equal the one the data service passes to the
 * base upsert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Localization;
using Abp.MultiTenancy;
using Abp.UI;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.People;
using Peltafen.Compliance.Resources;
using Peltafen.Compliance.SosModule.Alyc;
using Peltafen.Compliance.SosModule.Collaborators;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Alyc
{
    public class SosAlycBoletoCaptureOnlyRepositoryServices : RepositoryServices, ITransientDependency
    {
        /// <summary>
        /// Answers synchronously through Task.FromResult, since the check needs no data access.
        /// </summary>
        public override System.Threading.Tasks.Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName)
        {
            bool rs = false;
            if (repositoryName == "SosAlycAddOrEditBoletoCaptureOnly")
                rs = true;
            return System.Threading.Tasks.Task.FromResult(rs);
        }

        public override async Task<IEnumerable<RepositoryColumnOptions>> GetColumnsOptionsAsync(int? tenantId, string repositoryName)
        {
            List<RepositoryColumnOptions> rs = new List<RepositoryColumnOptions>();
            // Only this repository gets options. Any other name returns the empty list, so the
            // caller sees no columns rather than an error.
            if (repositoryName == "SosAlycAddOrEditBoletoCaptureOnly")
            {
                List<Empresa> empresa = await base.GetDescriptiveEnumerableByTableAsync<Empresa>(tenantId, base.LocalizationManager, base.Context);

                // ColumnId names the column the options belong to. AddOptionsTo fills ForeignKey
                // with key and label pairs.
                RepositoryColumnOptions empresaOptions = new RepositoryColumnOptions
                {
                    ColumnId = "empresaTransaccionId",
                    ForeignKey = new Dictionary<string, object>()
                };
                // The "All" key carries the localized text of Strings.All. It is added beside the
                // looked-up rows so each column has a choice that selects none in particular.
                AddOptionsTo(empresaOptions.ForeignKey, "All", base.LocalizationManager.GetString(Strings.All));
                AddOptionsTo(empresaOptions.ForeignKey, empresa);
                rs.Add(empresaOptions);

                // Lookup tables such as ApproxLocation come through TenantDataProvider as
                // Descriptive lists, while Empresa above comes through the base class helper as
                // entities. AddOptionsTo accepts each of these list types.
                List<Descriptive> approxLocation = await TenantDataProvider.GetByTableEnumerableAsync<ApproxLocation>(tenantId, LocalizationManager, Context);

                RepositoryColumnOptions approxLocationOptions = new RepositoryColumnOptions
                {
                    ColumnId = "approxLocationId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(approxLocationOptions.ForeignKey, "All", base.LocalizationManager.GetString(Strings.All));
                AddOptionsTo(approxLocationOptions.ForeignKey, approxLocation);
                rs.Add(approxLocationOptions);

                List<Descriptive> bicAddressType = await TenantDataProvider.GetByTableEnumerableAsync<BicAddressType>(tenantId, LocalizationManager, Context);

                RepositoryColumnOptions bicAddressTypeOptions = new RepositoryColumnOptions
                {
                    ColumnId = "bicAddressTypeId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(bicAddressTypeOptions.ForeignKey, "All", base.LocalizationManager.GetString(Strings.All));
                AddOptionsTo(bicAddressTypeOptions.ForeignKey, bicAddressType);
                rs.Add(bicAddressTypeOptions);

                List<Descriptive> conceptoDespacho = await TenantDataProvider.GetByTableEnumerableAsync<DespachoConcepto>(tenantId, LocalizationManager, Context);

                RepositoryColumnOptions conceptoDespachoOptions = new RepositoryColumnOptions
                {
                    ColumnId = "despachoConceptoId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(conceptoDespachoOptions.ForeignKey, "All", base.LocalizationManager.GetString(Strings.All));
                AddOptionsTo(conceptoDespachoOptions.ForeignKey, conceptoDespacho);
                rs.Add(conceptoDespachoOptions);

                List<Descriptive> conceptoLiquidaciones = await TenantDataProvider.GetByTableEnumerableAsync<LiquidacionConcepto>(tenantId, LocalizationManager, Context);

                RepositoryColumnOptions conceptoLiquidacionesOptions = new RepositoryColumnOptions
                {
                    ColumnId = "liquidacionConceptoId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(conceptoLiquidacionesOptions.ForeignKey, "All", base.LocalizationManager.GetString(Strings.All));
                AddOptionsTo(conceptoLiquidacionesOptions.ForeignKey, conceptoLiquidaciones);
                rs.Add(conceptoLiquidacionesOptions);

                List<Descriptive> despachoEgreso = await TenantDataProvider.GetByTableEnumerableAsync<DespachoEgreso>(tenantId, LocalizationManager, Context);

                RepositoryColumnOptions despachoEgresoOptions = new RepositoryColumnOptions
                {
                    ColumnId = "despachoEgresoId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(despachoEgresoOptions.ForeignKey, "All", base.LocalizationManager.GetString(Strings.All));
                AddOptionsTo(despachoEgresoOptions.ForeignKey, despachoEgreso);
                rs.Add(despachoEgresoOptions);

                // Account officers are this tenant's users who are collaborator operators with
                // DoesOfficerAccount set. Their CollaboratorType is loaded together with them, and
                // the list is sorted by the person's descriptive name.
                var usuariosOficialCuenta = await Context.Users.Where(it => it.TenantId == tenantId && it.UserType == UserType.CollaboratorOperator && it.DoesOfficerAccount == true)
                    .Include(it => it.CollaboratorType)
                    .OrderBy(it => it.Person.DescriptiveName)
                    .ToListAsync();

                RepositoryColumnOptions oficialCuentaOptions = new RepositoryColumnOptions
                {
                    ColumnId = "oficialCuentaUserId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(oficialCuentaOptions.ForeignKey, "All", LocalizationManager.GetString(Strings.All));
                AddOptionsTo(oficialCuentaOptions.ForeignKey, usuariosOficialCuenta);
                rs.Add(oficialCuentaOptions);

                List<Descriptive> origenFondos = await TenantDataProvider.GetByTableEnumerableAsync<OrigenFondos>(tenantId, LocalizationManager, Context);

                RepositoryColumnOptions origenFondosOptions = new RepositoryColumnOptions
                {
                    ColumnId = "origenFondosId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(origenFondosOptions.ForeignKey, "All", base.LocalizationManager.GetString(Strings.All));
                AddOptionsTo(origenFondosOptions.ForeignKey, origenFondos);
                rs.Add(origenFondosOptions);

                // Operation types are read by the Strings.Operaciones code. Unlike the other
                // columns here, their extra entry is "Default" instead of "All".
                List<Descriptive> operacionTipo = await TenantDataProvider.GetByOnlyCodeTableEnumerableAsync<SosOperacionTipo>(tenantId, Strings.Operaciones, LocalizationManager, Context);

                RepositoryColumnOptions operacionTipoOptions = new RepositoryColumnOptions
                {
                    ColumnId = "operacionTipoId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(operacionTipoOptions.ForeignKey, "Default", base.LocalizationManager.GetString(Strings.Default));
                AddOptionsTo(operacionTipoOptions.ForeignKey, operacionTipo);
                rs.Add(operacionTipoOptions);
            }
            return rs;
        }
        /// <summary>
        /// Gives the data service type the framework uses to store rows for this repository. Any
        /// other name gets null.
        /// </summary>
        public override System.Type GetRepositoryDataServiceType(string repositoryName)
        {
            System.Type rs = null;
            if (repositoryName == "SosAlycAddOrEditBoletoCaptureOnly")
                rs = typeof(SosAlycBoletoCaptureOnlyDataService);
            return rs;
        }
    }
}
