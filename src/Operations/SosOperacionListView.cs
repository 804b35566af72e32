/*
 * Turns operations into flat list rows and narrows them for a list screen. From left-joins each
 * operation with its type, person, account, product, currency, that currency's local currency, the
 * account's company and the creator user, so an operation is kept even when any of these is
 * missing and the joined columns then come out null. Query limits From to one tenant and a
 * free-text filter, and VisibilitySettingsEnforcerFilter and LocalFilters narrow the rows further.
 * Each step only composes an IQueryable, so nothing reaches the database until the caller
 * enumerates the result, and the generic T lets derived rows such as SosPspOperacionListView reuse
 * the same query.
 */
using System;
using System.Linq;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.SosModule.Operations
{
    /// <summary>
    /// One row of a business's operation list, with the names of what the operation refers to.
    /// </summary>
    public class SosOperacionListView
    {
        /// <summary>
        /// String key of the operation; SourceId is filled with the same value.
        /// </summary>
        public string OperacionId { get; set; }
        public int TenantId { get; set; }
        public string OperacionNro { get; set; }
        /// <summary>
        /// Copied from the operation, so it is set even when no type row matches; LocalFilters
        /// tests the type-id filter against this value.
        /// </summary>
        public long OperacionTipoId { get; set; }
        /// <summary>
        /// This and the other type columns come from the joined type row and are null when none
        /// matches; Query's text filter searches this name.
        /// </summary>
        public string OperacionTipoName { get; set; }
        public string OperacionTipoAlias { get; set; }
        public string OperacionClase { get; set; }
        public string OperacionSubClase { get; set; }
        /// <summary>
        /// Set to 0 when the type's Monto has no value, because this property is not nullable.
        /// </summary>
        public decimal OperacionTipoMonto { get; set; }
        /// <summary>
        /// Copied from the operation. The person columns below come from the joined person row and
        /// are null when none matches, and Query's text filter searches PersonName but no other
        /// name part.
        /// </summary>
        public long PersonId { get; set; }
        public string PersonName { get; set; }
        public string PersonSecondName { get; set; }
        public string PersonSurName { get; set; }
        public string PersonLastName { get; set; }
        public long? PersonType { get; set; }
        public string MonedaOperacionName { get; set; }
        /// <summary>
        /// Taken from the operation itself, not from the currency row.
        /// </summary>
        public double? MonedaOperacionCoeficiente { get; set; }
        public decimal MontoMonedaOperacion { get; set; }
        /// <summary>
        /// Name of the currency that the operation currency's MonedaLocalId points at; it is null
        /// when either the operation currency or that local currency is missing.
        /// </summary>
        public string LocalMonedaOperacionName { get; set; }
        /// <summary>
        /// Copied from the operation, as is MontoMonedaOperacion; nothing here converts between the
        /// two amounts.
        /// </summary>
        public decimal MontoMonedaLocal { get; set; }
        public DateTime FechaOperacion { get; set; }
        public DateTime FechaInformacion { get; set; }
        public long? ProductoId { get; set; }
        public string ProductoName { get; set; }
        public long? CuentaId { get; set; }
        /// <summary>
        /// Holds the account's Numero.
        /// </summary>
        public string CuentaName { get; set; }
        /// <summary>
        /// Name of the company whose Id is the account's EmpresaId; LocalFilters compares it
        /// exactly with the requested company name.
        /// </summary>
        public string CuentaEmpresaName { get; set; }
        /// <summary>
        /// Holds the account's Apertura.
        /// </summary>
        public DateTime? CuentaFechaInicio { get; set; }
        public string CreationApp { get; set; }
        /// <summary>
        /// The same value is also copied into CreatedDateTime.
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// VisibilitySettingsEnforcerFilter compares this with the user id. A null never equals a
        /// user id, so rows with no creator drop out when only own transactions are shown.
        /// </summary>
        public long? CreatorUserId { get; set; }
        /// <summary>
        /// Name of the compliance user matched on CreatorUserId; CreatedByFullName is that user's
        /// FullName.
        /// </summary>
        public string OficialName { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string CreatedByFullName { get; set; }
        /// <summary>
        /// The eight FieldNId and FieldNValue pairs and FieldSubtype are copied unchanged from the
        /// operation.
        /// </summary>
        public long? Field1Id { get; set; }
        public long? Field2Id { get; set; }
        public long? Field3Id { get; set; }
        public long? Field4Id { get; set; }
        public long? Field5Id { get; set; }
        public long? Field6Id { get; set; }
        public long? Field7Id { get; set; }
        public long? Field8Id { get; set; }
        public string Field1Value { get; set; }
        public string Field2Value { get; set; }
        public string Field3Value { get; set; }
        public string Field4Value { get; set; }
        public string Field5Value { get; set; }
        public string Field6Value { get; set; }
        public string Field7Value { get; set; }
        public string Field8Value { get; set; }
        public string FieldSubtype { get; set; }
        /// <summary>
        /// Always equal to OperacionId, while TargetId is always set to an empty string.
        /// </summary>
        public string SourceId { get; set; }
        public string TargetId { get; set; }

        /// <summary>
        /// The operations as list rows, with the names of their type, person, currencies, product,
        /// account, account's company and creator user (left joins: a row is kept without them).
        /// </summary>
        public static IQueryable<T> From<T, TOperacion>(ComplianceDbContext cntx, IQueryable<TOperacion> operaciones)
            where T : SosOperacionListView, new()
            where TOperacion : SosOperacion =>
            from o in operaciones
            from ot in cntx.SosOperacionTipos.Where(ot => ot.Id == o.OperacionTipoId).DefaultIfEmpty()
            from p in cntx.HlPeople.Where(p => p.PersonId == o.PersonId).DefaultIfEmpty()
            from c in cntx.SosCuentas.Where(c => c.Id == o.CuentaId).DefaultIfEmpty()
            from pd in cntx.SosProductos.Where(pd => pd.Id == o.ProductoId).DefaultIfEmpty()
            from me in cntx.SosMonedas.Where(me => me.Id == o.MonedaOperacionId).DefaultIfEmpty()
            from local in cntx.SosMonedas.Where(local => local.Id == me.MonedaLocalId).DefaultIfEmpty()
            from cuentaEmpresa in cntx.Empresas.Where(cuentaEmpresa => cuentaEmpresa.Id == c.EmpresaId).DefaultIfEmpty()
            from oficial in cntx.ComplianceUsers.Where(oficial => oficial.Id == o.CreatorUserId).DefaultIfEmpty()
            select new T
            {
                // Each assignment reads either the operation o, which is always present, or one of
                // the left-joined rows, which may be missing.
                OperacionId = o.Id,
                TenantId = o.TenantId,
                OperacionNro = o.OperacionNro,
                OperacionTipoId = o.OperacionTipoId,
                OperacionTipoName = ot.Nombre,
                OperacionTipoAlias = ot.Alias,
                OperacionClase = ot.Clase,
                OperacionSubClase = ot.ClaseSub,
                OperacionTipoMonto = ot.Monto.HasValue ? ot.Monto.Value : 0,
                PersonId = o.PersonId,
                PersonName = p.Name,
                PersonSecondName = p.SecondName,
                PersonSurName = p.SurName,
                PersonLastName = p.LastName,
                PersonType = p.PersonTypeId,
                MonedaOperacionName = me.Nombre,
                MonedaOperacionCoeficiente = o.Coeficiente,
                MontoMonedaOperacion = o.MontoMonedaOperacion,
                LocalMonedaOperacionName = local.Nombre,
                MontoMonedaLocal = o.MontoMonedaLocal,
                FechaOperacion = o.FechaOperacion,
                FechaInformacion = o.FechaInformacion,
                ProductoId = o.ProductoId,
                ProductoName = pd.Nombre,
                CuentaId = o.CuentaId,
                CuentaName = c.Numero,
                CuentaEmpresaName = cuentaEmpresa.Nombre,
                CuentaFechaInicio = c.Apertura,
                CreationApp = o.CreationApp,
                CreationTime = o.CreationTime,
                CreatorUserId = o.CreatorUserId,
                OficialName = oficial.Name,
                CreatedDateTime = o.CreationTime,
                CreatedByFullName = oficial.FullName,
                Field1Id = o.Field1Id,
                Field2Id = o.Field2Id,
                Field3Id = o.Field3Id,
                Field4Id = o.Field4Id,
                Field5Id = o.Field5Id,
                Field6Id = o.Field6Id,
                Field7Id = o.Field7Id,
                Field8Id = o.Field8Id,
                Field1Value = o.Field1Value,
                Field2Value = o.Field2Value,
                Field3Value = o.Field3Value,
                Field4Value = o.Field4Value,
                Field5Value = o.Field5Value,
                Field6Value = o.Field6Value,
                Field7Value = o.Field7Value,
                Field8Value = o.Field8Value,
                FieldSubtype = o.FieldSubtype,
                SourceId = o.Id,
                TargetId = "",
            };

        /// <summary>
        /// The tenant's rows whose number, person or type holds the filter text (all when it is empty).
        /// </summary>
        protected static IQueryable<T> Query<T, TOperacion>(ComplianceDbContext cntx, IQueryable<TOperacion> operaciones, int tenantId, string filter)
            where T : SosOperacionListView, new()
            where TOperacion : SosOperacion =>
            From<T, TOperacion>(cntx, operaciones.Where(o => o.TenantId == tenantId))
                .Where(x => string.IsNullOrEmpty(filter) || x.OperacionNro.Contains(filter) || x.PersonName.Contains(filter) || x.OperacionTipoName.Contains(filter));

        /// <summary>
        /// The rows the user may see: only those the user created when onlyOwnTransactions is set.
        /// </summary>
        public static IQueryable<T> VisibilitySettingsEnforcerFilter<T>(ComplianceDbContext cntx, IQueryable<T> results, long userId, bool onlyOwnTransactions)
            where T : SosOperacionListView =>
            onlyOwnTransactions ? results.Where(x => x.CreatorUserId == userId) : results;

        /// <summary>
        /// The request's own filters: types, products, companies (of the account), accounts, persons
        /// and origins (a null list filters nothing), the account's company by name and the
        /// operation dates, both bounds inclusive.
        /// </summary>
        public static IQueryable<T> LocalFilters<T>(ComplianceDbContext cntx, IQueryable<T> results, SosOperacionListInput input)
            where T : SosOperacionListView
        {
            // A null list stays null and filters nothing. An empty list becomes an empty array
            // that holds no row's id, so it removes every row. The arrays are built here so that
            // the query carries plain values.
            var optypeids = input.OpTypeIdsForFilter?.Select(t => t.Id).ToArray();
            var productids = input.ProductIdsForFilter?.Select(t => t.Id).ToArray();
            // Company ids are not matched on the row itself. The query looks for an account with
            // the row's CuentaId whose EmpresaId is in the list, so rows with no account never
            // pass.
            var empresaids = input.EmpresaIdsForFilter?.Select(t => t.Id).ToArray();
            var cuentaids = input.CuentaIdsForFilter?.Select(t => t.Id).ToArray();
            var personids = input.PersonIdsForFilter?.Select(t => t.Id).ToArray();
            // Origins are matched by their Name against the row's CreationApp.
            var origins = input.OriginsForFilter?.Select(t => t.Name).ToArray();
            // The company is tested by its name, but the test is skipped only when input.Empresa
            // itself is null.
            var empresa = input.Empresa?.Name;
            // All conditions are joined with AND, and each one passes when its filter is absent.
            // Both date bounds are inclusive, so a From equal to To keeps operations at exactly
            // that instant.
            return results.Where(x =>
                (optypeids == null || optypeids.Contains(x.OperacionTipoId)) &&
                (productids == null || productids.Contains(x.ProductoId)) &&
                (empresaids == null || cntx.SosCuentas.Any(c => c.Id == x.CuentaId && empresaids.Contains(c.EmpresaId))) &&
                (cuentaids == null || cuentaids.Contains(x.CuentaId)) &&
                (personids == null || personids.Contains(x.PersonId)) &&
                (origins == null || origins.Contains(x.CreationApp)) &&
                (input.Empresa == null || x.CuentaEmpresaName == empresa) &&
                (input.FechaOperacionFrom == null || x.FechaOperacion >= input.FechaOperacionFrom) &&
                (input.FechaOperacionTo == null || x.FechaOperacion <= input.FechaOperacionTo));
        }
    }
}
