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
        public string OperacionId { get; set; }
        public int TenantId { get; set; }
        public string OperacionNro { get; set; }
        public long OperacionTipoId { get; set; }
        public string OperacionTipoName { get; set; }
        public string OperacionTipoAlias { get; set; }
        public string OperacionClase { get; set; }
        public string OperacionSubClase { get; set; }
        public decimal OperacionTipoMonto { get; set; }
        public long PersonId { get; set; }
        public string PersonName { get; set; }
        public string PersonSecondName { get; set; }
        public string PersonSurName { get; set; }
        public string PersonLastName { get; set; }
        public long? PersonType { get; set; }
        public string MonedaOperacionName { get; set; }
        public double? MonedaOperacionCoeficiente { get; set; }
        public decimal MontoMonedaOperacion { get; set; }
        public string LocalMonedaOperacionName { get; set; }
        public decimal MontoMonedaLocal { get; set; }
        public DateTime FechaOperacion { get; set; }
        public DateTime FechaInformacion { get; set; }
        public long? ProductoId { get; set; }
        public string ProductoName { get; set; }
        public long? CuentaId { get; set; }
        public string CuentaName { get; set; }
        public string CuentaEmpresaName { get; set; }
        public DateTime? CuentaFechaInicio { get; set; }
        public string CreationApp { get; set; }
        public DateTime CreationTime { get; set; }
        public long? CreatorUserId { get; set; }
        public string OficialName { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string CreatedByFullName { get; set; }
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
        public string SourceId { get; set; }
        public string TargetId { get; set; }

        /// <summary>
        /// The operations as list rows, with their type and person names (left joins: a row is kept
        /// without them).
        /// </summary>
        public static IQueryable<T> From<T, TOperacion>(ComplianceDbContext cntx, IQueryable<TOperacion> operaciones)
            where T : SosOperacionListView, new()
            where TOperacion : SosOperacion =>
            from o in operaciones
            from ot in cntx.SosOperacionTipos.Where(ot => ot.Id == o.OperacionTipoId).DefaultIfEmpty()
            from p in cntx.HlPeople.Where(p => p.PersonId == o.PersonId).DefaultIfEmpty()
            select new T
            {
                OperacionId = o.Id,
                TenantId = o.TenantId,
                OperacionNro = o.OperacionNro,
                OperacionTipoId = o.OperacionTipoId,
                OperacionTipoName = ot.Nombre,
                PersonId = o.PersonId,
                PersonName = p.Name,
                PersonSurName = p.SurName,
                MontoMonedaOperacion = o.MontoMonedaOperacion,
                MontoMonedaLocal = o.MontoMonedaLocal,
                FechaOperacion = o.FechaOperacion,
                FechaInformacion = o.FechaInformacion,
                ProductoId = o.ProductoId,
                CuentaId = o.CuentaId,
                CreationApp = o.CreationApp,
                CreationTime = o.CreationTime,
                CreatorUserId = o.CreatorUserId,
                SourceId = o.Id,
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
        /// The request's own filters: types and persons (a null list filters nothing) and the
        /// operation dates, both bounds inclusive.
        /// </summary>
        public static IQueryable<T> LocalFilters<T>(ComplianceDbContext cntx, IQueryable<T> results, SosOperacionListInput input)
            where T : SosOperacionListView
        {
            var optypeids = input.OpTypeIdsForFilter?.Select(t => t.Id).ToArray();
            var personids = input.PersonIdsForFilter?.Select(t => t.Id).ToArray();
            return results.Where(x =>
                (optypeids == null || optypeids.Contains(x.OperacionTipoId)) &&
                (personids == null || personids.Contains(x.PersonId)) &&
                (input.FechaOperacionFrom == null || x.FechaOperacion >= input.FechaOperacionFrom) &&
                (input.FechaOperacionTo == null || x.FechaOperacion <= input.FechaOperacionTo));
        }
    }
}
