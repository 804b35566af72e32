/*
 * Registers the capture-only CVA repository. It claims the name Sos.SosCvaOperacion, routes its
 * data to SosCvaOperacionCaptureOnlyDataServices, and supplies option lists for six capture
 * columns. The lists are fetched one after another, each awaited before the next. They are
 * returned in the order they are added below.
 */
using Abp.Authorization;
using Abp.Dependency;
using Abp.MultiTenancy;
using Castle.Components.DictionaryAdapter;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.Authorization;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.AppServices.Catalogs;
using Peltafen.Compliance.SosModule.Governance;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.SosModule.Pld;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Cva
{
    public class SosCvaOperacionCaptureOnlyRepositoryServices : RepositoryServices
    {
        public override Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName)
        {
            // Matching is exact and case-sensitive, so any other spelling is not served. tenantId
            // plays no part in the answer.
            return Task.FromResult(repositoryName == "Sos.SosCvaOperacion");
        }

        public override Type GetRepositoryDataServiceType(string repositoryName)
        {
            // The name is ignored, so every repository name yields the same data services type.
            return typeof(SosCvaOperacionCaptureOnlyDataServices);
        }

        public override async Task<IEnumerable<RepositoryColumnOptions>> GetColumnsOptionsAsync(int ? tenantId, string repositoryName)
        {
            // Each entry pairs a column name with a domain code and its option list. The domain
            // and catalog codes are passed exactly as written.
            List<RepositoryColumnOptions> columnsOptions = new List<RepositoryColumnOptions>();

            // Options for EmpresaTransaccionId come from the EmpresasTransaccion catalog table.
            var descripciones = await Descriptive.GetCatálogoDescripciones("17.50.50", TablasCatálodo.EmpresasTransaccion);
            RepositoryColumnOptions colopsEmpresasTransaccion = new RepositoryColumnOptions()
            {
                ColumnName = "EmpresaTransaccionId",
                ColumnDomain = "29.30.30.",
                Options = descripciones.ToList(),
            };
            columnsOptions.Add(colopsEmpresasTransaccion);

            // The identification types for IdentificacionConcesionarioId are requested with the
            // Pasaporte type as an argument.
            var peopleIdentifications = await PeopleIdentification.GetIdentificationTypesList("20.20.20", TablasPeople.PersonsIdentificationType.Pasaporte);
            RepositoryColumnOptions colopsIdentifications = new RepositoryColumnOptions()
            {
                ColumnName = "IdentificacionConcesionarioId",
                ColumnDomain = "29.60.20.",
                Options = peopleIdentifications.ToList(),
            };
            columnsOptions.Add(colopsIdentifications);

            // The EmpresaId and SucursalTransaccionId options come from ComplianceDataCatalogs.
            var empresas = await ComplianceDataCatalogs.OptionsEmpresas();
            RepositoryColumnOptions colopsEmpresas = new RepositoryColumnOptions()
            {
                ColumnName = "EmpresaId",
                ColumnDomain = "29.60.30.",
                Options = empresas.ToList(),
            };
            columnsOptions.Add(colopsEmpresas);

            // Options for MonedaOperacionId come from SosCatalogHelper.
            var monedas = await SosCatalogHelper.GetSosMoneda();
            RepositoryColumnOptions colopsMonedas = new RepositoryColumnOptions()
            {
                ColumnName = "MonedaOperacionId",
                ColumnDomain = "29.58.40.",
                Options = monedas.ToList(),
            };
            columnsOptions.Add(colopsMonedas);

            var branches = await ComplianceDataCatalogs.OptionsBranches();
            RepositoryColumnOptions colopsSucursales = new RepositoryColumnOptions()
            {
                ColumnName = "SucursalTransaccionId",
                ColumnDomain = "29.30.40.",
                Options = branches.ToList(),
            };
            columnsOptions.Add(colopsSucursales);

            // Options for ProvinciaConcesionarioId come from CompanyHelper.GetProvinceMXList.
            var provinces = await CompanyHelper.GetProvinceMXList();
            RepositoryColumnOptions colopsProvincias = new RepositoryColumnOptions()
            {
                ColumnName = "ProvinciaConcesionarioId",
                ColumnDomain = "29.60.60.",
                Options = provinces.ToList(),
            };
            columnsOptions.Add(colopsProvincias);

            // If any lookup throws, the exception propagates and no partial list is returned.
            return columnsOptions;
        }
    }
}
