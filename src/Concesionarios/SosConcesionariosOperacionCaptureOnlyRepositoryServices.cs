/*
 * Describes the capture-only repository for concesionarios operations. It answers whether a
 * repository name belongs to it and returns the data-service type for that name. It also builds
 * the column list for the capture form: select columns whose options come from tenant tables,
 * followed by fixed date, text and decimal columns. The repository name is composed with nameof in
 * two places, so a rename of the data-services class changes both together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.MultiTenancy;

using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Concesionarios
{
    public class SosConcesionariosOperacionCaptureOnlyRepositoryServices : RepositoryServices, ITransientDependency
    {
        /// <summary>
        /// Exact, case-sensitive match on the composed name. Any other name returns false.
        /// </summary>
        public override Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName)
        {
            return Task.FromResult(repositoryName == $"{nameof(SosConcesionariosOperacionCaptureOnlyDataServices)}.SosConcesionariosOperacionCaptureOnly");
        }

        /// <summary>
        /// Columns are returned in insertion order: six select columns first, then the fixed ones.
        /// </summary>
        public override async Task<IEnumerable<RepositoryColumnOptions>> GetColumnsOptionsAsync(int? tenantId, string repositoryName)
        {
            var options = new List<RepositoryColumnOptions>();

            RepositoryColumnOptions columnOptions;

            // Only operation types marked for capture and enabled are offered. An option's Detail
            // reads "id - name", so id 5 named X gives "5 - X".
            var operationTypes = await SosOperationTypesRepository.GetAllListAsync(x => x.TenantId == tenantId && x.EsCaptura == true && x.IsEnabled == true);

            var operationTypesFrom = new List<OptionDescriptive>();

            foreach (var ot in operationTypes)
                operationTypesFrom.Add(new OptionDescriptive { Id = ot.Id, Name = ot.Nombre, Detail = $"{ot.Id} - {ot.Nombre}" });

            // A fixed Manual option with id -1 is appended, so this list is never empty even when
            // the tenant has no capture types.
            operationTypesFrom.Add(new OptionDescriptive { Id = -1, Name = "Manual", Detail = "-1 - Manual" });

            columnOptions = new RepositoryColumnOptions
            {
                Column = "OperacionTipoId",
                Name = "FORMULARIO",
                Type = RepositoryColumnOptionTypes.OptionSelect,
                Required = true,
                OptionsFrom = operationTypesFrom,
            };
            options.Add(columnOptions);

            // Products use the same capture and enabled filters as operation types.
            var repoProductos = await SosProductosRepository.GetAllListAsync(x => x.TenantId == tenantId && x.EsCaptura == true && x.IsEnabled == true);

            var optionsFrom = new List<OptionDescriptive>();
            foreach (var sp in repoProductos)
                optionsFrom.Add(new OptionDescriptive { Id = sp.Id, Name = sp.Nombre, Detail = $"{sp.Id} - {sp.Nombre}" });

            columnOptions = new RepositoryColumnOptions
            {
                Column = "ProductoId",
                Name = "PRODUCTO",
                Type = RepositoryColumnOptionTypes.OptionSelect,
                Required = true,
                OptionsFrom = optionsFrom,

            };
            options.Add(columnOptions);

            // All identification types of the tenant are offered. Detail is just the name, and the
            // column length is 1.
            var repoTipoIdPersonales = await IdentificationTypesRepository.GetAllListAsync(x => x.TenantId == tenantId);

            optionsFrom = new List<OptionDescriptive>();
            foreach (var sp in repoTipoIdPersonales)
                optionsFrom.Add(new OptionDescriptive { Id = sp.Id, Name = sp.Name, Detail = sp.Name });

            columnOptions = new RepositoryColumnOptions
            {
                Column = "PersonTipoDocIdentidadId",
                Name = "TIPO DOCUMENTO",
                Type = RepositoryColumnOptionTypes.OptionSelect,
                Required = true,
                DataLength = 1,
                OptionsFrom = optionsFrom,
            };
            options.Add(columnOptions);

            // All companies of the tenant are offered, with "id - name" details, and a value is
            // required.
            var empresas = await EmpresasRepository.GetAllListAsync(x => x.TenantId == tenantId);

            optionsFrom = new List<OptionDescriptive>();

            foreach (var sp in empresas)
                optionsFrom.Add(new OptionDescriptive { Id = sp.Id, Name = $"{sp.Name}", Detail = $"{sp.Id} - {sp.Name}" });

            columnOptions = new RepositoryColumnOptions
            {
                Column = "EmpresaTransaccionId",
                Name = "EMP TRANS",
                Type = RepositoryColumnOptionTypes.OptionSelect,
                Required = true,
                OptionsFrom = optionsFrom
            };
            options.Add(columnOptions);

            // Branches are listed the same way, but this column is optional.
            var repoSucursales = await SucursalesRepository.GetAllListAsync(x => x.TenantId == tenantId);

            optionsFrom = new List<OptionDescriptive>();
            foreach (var sp in repoSucursales)
                optionsFrom.Add(new OptionDescriptive { Id = sp.Id, Name = $"{sp.Name}", Detail = $"{sp.Id} - {sp.Name}" });

            columnOptions = new RepositoryColumnOptions
            {
                Column = "SucursalTransaccionId",
                Name = "SUC TRANS",
                Type = RepositoryColumnOptionTypes.OptionSelect,
                Required = false,
                OptionsFrom = optionsFrom
            };
            options.Add(columnOptions);

            // Only tenant currencies with MonedaId of at least 97 come from the table. A fixed
            // entry with id 96 is then appended last, so it follows the tenant currencies in the
            // list.
            var repoMonedas = await SosMonedasRepository.GetAllListAsync(x => x.TenantId == tenantId && x.MonedaId >= 97);

            optionsFrom = new List<OptionDescriptive>();

            foreach (var sp in repoMonedas)
                optionsFrom.Add(new OptionDescriptive { Id = sp.Id, Name = sp.Nombre, Detail = $"{sp.Id} - {sp.Nombre}" });

            optionsFrom.Add(new OptionDescriptive { Id = 96, Name = "PERUANO NUEVO SOL", Detail = "96 - PERUANO NUEVO SOL" });

            columnOptions = new RepositoryColumnOptions
            {
                Column = "MonedaOperacionId",
                Name = "MONEDA",
                Type = RepositoryColumnOptionTypes.OptionSelect,
                Required = true,
                OptionsFrom = optionsFrom
            };
            options.Add(columnOptions);

            // Default for both date columns, written as yyyyMMdd digits.
            var fechaDefault = 20180101;

            // Eight-character operation date parsed with yyyyMMdd.
            columnOptions = new RepositoryColumnOptions { Column = "OPDT_FEC", Name = "FEC OPER", Type = RepositoryColumnOptionTypes.Date, DataLength = 8, Format = "yyyyMMdd", Default = fechaDefault };
            options.Add(columnOptions);

            // The operation number is required, marks the reference operation identifier, and
            // needs no predefined source, so free text is accepted.
            columnOptions = new RepositoryColumnOptions { Column = "OPDC_NRO", Name = "NRO OPERACIÓN", Type = RepositoryColumnOptionTypes.Text, Required = true, ReferenceOperationIdentifier = true, MustHavePredefinedSource = false };
            options.Add(columnOptions);

            // Account, intervening document, domain, invoice and receipt numbers are optional free
            // text.
            columnOptions = new RepositoryColumnOptions { Column = "OPCU_NRO", Name = "NRO CUENTA", Type = RepositoryColumnOptionTypes.Text };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "OPDC_DOC_ID", Name = "NRO DOC INTVNTE", Type = RepositoryColumnOptionTypes.Text };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "DOMINIO", Name = "DOMINIO", Type = RepositoryColumnOptionTypes.Text };
            options.Add(columnOptions);

            // Invoice date uses the yyyy-MM-dd format.
            columnOptions = new RepositoryColumnOptions { Column = "FECHA_FACTURA", Name = "FEC FACTURA", Type = RepositoryColumnOptionTypes.Date, Format = "yyyy-MM-dd", Default = fechaDefault };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "NRO_FACTURA", Name = "NRO FACTURA", Type = RepositoryColumnOptionTypes.Text };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "NRO_RECIBO", Name = "NRO RECIBO", Type = RepositoryColumnOptionTypes.Text };
            options.Add(columnOptions);

            // Amount columns allow 15 characters with 2 decimals, and none of them is required.
            columnOptions = new RepositoryColumnOptions { Column = "OPDN_TOT_MON_OPR", Name = "MONTO OPER", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "OPDN_TOT_MON_LOC", Name = "MONTO LOCAL", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "MONTO_FACTURA", Name = "MONTO FACTURA", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "MONTO_CHEQUE", Name = "MONTO CHEQUE", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "MONTO_DEPOSITO", Name = "MONTO DEPÓSITO", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "MONTO_EFECTIVO", Name = "MONTO EFECTIVO", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "MONTO_FINANCIADO", Name = "MONTO FINANCIADO", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "MONTO_TOMA_USADO", Name = "TOMA USADO", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            columnOptions = new RepositoryColumnOptions { Column = "MONTO_TRANSFERENCIA", Name = "MONTO TRANSFERENCIA", Type = RepositoryColumnOptionTypes.Decimal, DataLength = 15, Decimal = 2 };
            options.Add(columnOptions);

            return options;
        }

        /// <summary>
        /// Returns null for any name other than the one DoesServiceRepositoryAsync accepts.
        /// </summary>
        public override System.Type GetRepositoryDataServiceType(string repositoryName)
        {
            System.Type dataServiceType = null;

            switch (repositoryName)
            {
                case nameof(SosConcesionariosOperacionCaptureOnlyDataServices) + ".SosConcesionariosOperacionCaptureOnly":
                    dataServiceType = typeof(SosConcesionariosOperacionCaptureOnlyDataServices);
                    break;
            }
            return dataServiceType;
        }
    }
}
