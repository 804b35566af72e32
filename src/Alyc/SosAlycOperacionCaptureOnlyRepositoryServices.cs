/*
 * Describes the SosAlycAddOrEditOperacionCaptureOnly repository to the generic repository
 * framework. It claims the name, maps it to SosAlycOperacionCaptureOnlyDataServices for writes,
 * and builds the option lists for the operation's foreign-key columns. The beneficiary
 * identification type and the company start with a blank entry. The other columns start with
 * "Default". For any other repository name the methods give false, an empty list or null. The name
 * must match exactly, including case, the one the data service upserts under.
 */
using System;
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
using Peltafen.Compliance.SosModule.Collaborators;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Alyc
{
    public class SosAlycOperacionCaptureOnlyRepositoryServices : RepositoryServices, ITransientDependency
    {
        /// <summary>
        /// Completes at once through Task.FromResult, since answering needs no I/O.
        /// </summary>
        public override System.Threading.Tasks.Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName)
        {
            bool rs = false;
            if (repositoryName == "SosAlycAddOrEditOperacionCaptureOnly")
                rs = true;
            return System.Threading.Tasks.Task.FromResult(rs);
        }

        public override async Task<IEnumerable<RepositoryColumnOptions>> GetColumnsOptionsAsync(int? tenantId, string repositoryName)
        {
            List<RepositoryColumnOptions> rs = new List<RepositoryColumnOptions>();
            // Other repository names get the empty list unchanged.
            if (repositoryName == "SosAlycAddOrEditOperacionCaptureOnly")
            {
                // Keeps the identification types whose DestinationCodeLetter shares any character
                // with the "destinationCodeLetters" parameter, which the cast requires to be a
                // string. For example, with letters "AB" a type with "BX" is kept and one with
                // "CX" is dropped.
                List<IdentificationType> identificationType = await TenantDataProvider.GetByCodeEnumerableAsync<IdentificationType>(tenantId, Strings.Identifications, LocalizationManager, Context,
                    (it, parameters) => it.DestinationCodeLetter.Any(it2 => ((string)parameters["destinationCodeLetters"]).Contains(it2)));

                RepositoryColumnOptions beneficiarioIdentificationOptions = new RepositoryColumnOptions
                {
                    ColumnId = "beneficiarioIdentificationTypeId",
                    ForeignKey = new Dictionary<string, object>()
                };
                // An empty key with an empty label gives a blank choice, so the beneficiary
                // identification type can be left unset. The company column below does the same.
                AddOptionsTo(beneficiarioIdentificationOptions.ForeignKey, String.Empty, string.Empty);
                AddOptionsTo(beneficiarioIdentificationOptions.ForeignKey, identificationType);
                rs.Add(beneficiarioIdentificationOptions);

                List<Empresa> empresa = await base.GetDescriptiveEnumerableByTableAsync<Empresa>(tenantId, base.LocalizationManager, base.Context);

                RepositoryColumnOptions empresaOptions = new RepositoryColumnOptions
                {
                    ColumnId = "empresaTransaccionId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(empresaOptions.ForeignKey, String.Empty, string.Empty);
                AddOptionsTo(empresaOptions.ForeignKey, empresa);
                rs.Add(empresaOptions);

                // Same officer rule as the boleto repository: this tenant's collaborator operators
                // with DoesOfficerAccount set, with CollaboratorType loaded and sorted by
                // descriptive name.
                var usuariosOficialCuenta = await Context.Users
                    .Where(it => it.TenantId == tenantId && it.UserType == UserType.CollaboratorOperator && it.DoesOfficerAccount == true)
                    .Include(it => it.CollaboratorType)
                    .OrderBy(it => it.Person.DescriptiveName)
                    .ToListAsync();

                RepositoryColumnOptions oficialCuentaOptions = new RepositoryColumnOptions
                {
                    ColumnId = "oficialCuentaUserId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(oficialCuentaOptions.ForeignKey, "Default", LocalizationManager.GetString(Strings.Default));
                AddOptionsTo(oficialCuentaOptions.ForeignKey, usuariosOficialCuenta);
                rs.Add(oficialCuentaOptions);

                // Currencies, branches and countries are read straight from the context, sorted by
                // name and capped at 100 rows. A tenant with more rows only sees the first 100
                // alphabetically.
                List<SosMoneda> moneda = await Context.SosMonedas
                    .Where(it => it.TenantId == tenantId)
                    .OrderBy(it => it.Nombre)
                    .Take(100)
                    .ToListAsync();

                RepositoryColumnOptions monedaOptions = new RepositoryColumnOptions
                {
                    ColumnId = "monedaOperacionId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(monedaOptions.ForeignKey, "Default", base.LocalizationManager.GetString(Strings.Default));
                AddOptionsTo(monedaOptions.ForeignKey, moneda);
                rs.Add(monedaOptions);

                // Operation types are looked up by the Strings.Operaciones code, as in the boleto
                // repository.
                List<Descriptive> operacionTipo = await TenantDataProvider.GetByOnlyCodeTableEnumerableAsync<SosOperacionTipo>(tenantId, Strings.Operaciones, LocalizationManager, Context);

                RepositoryColumnOptions operacionTipoOptions = new RepositoryColumnOptions
                {
                    ColumnId = "operacionTipoId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(operacionTipoOptions.ForeignKey, "Default", base.LocalizationManager.GetString(Strings.Default));
                AddOptionsTo(operacionTipoOptions.ForeignKey, operacionTipo);
                rs.Add(operacionTipoOptions);

                List<Sucursal> sucursal = await Context.Sucursales
                    .Where(it => it.TenantId == tenantId)
                    .OrderBy(it => it.Nombre)
                    .Take(100)
                    .ToListAsync();

                RepositoryColumnOptions sucursalOptions = new RepositoryColumnOptions
                {
                    ColumnId = "sucursalTransaccionId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(sucursalOptions.ForeignKey, "Default", base.LocalizationManager.GetString(Strings.Default));
                AddOptionsTo(sucursalOptions.ForeignKey, sucursal);
                rs.Add(sucursalOptions);

                List<Pais> pais = await Context.Pais
                    .Where(it => it.TenantId == tenantId)
                    .OrderBy(it => it.Nombre)
                    .Take(100)
                    .ToListAsync();

                RepositoryColumnOptions paisOptions = new RepositoryColumnOptions
                {
                    ColumnId = "paisTransaccionId",
                    ForeignKey = new Dictionary<string, object>()
                };
                AddOptionsTo(paisOptions.ForeignKey, "Default", base.LocalizationManager.GetString(Strings.Default));
                AddOptionsTo(paisOptions.ForeignKey, pais);
                rs.Add(paisOptions);
            }
            return rs;
        }
        /// <summary>
        /// Gives the data service type that stores rows for this repository. Any other name gets
        /// null.
        /// </summary>
        public override System.Type GetRepositoryDataServiceType(string repositoryName)
        {
            System.Type rs = null;
            if (repositoryName == "SosAlycAddOrEditOperacionCaptureOnly")
                rs = typeof(SosAlycOperacionCaptureOnlyDataServices);
            return rs;
        }
    }
}
