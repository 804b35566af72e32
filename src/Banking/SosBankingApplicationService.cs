/*
 * Serves banking operations to tenant users. One endpoint returns a single operation as a DTO, and
 * the other lists operations filtered by operation type and product. Both methods first read the
 * current tenant id and obtain a database context. The list query runs in the database with left
 * joins, is mapped to DTOs in memory, gets a currency code per row, and is then cut to the
 * requested result size.
 */
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.MultiTenancy;
using Abp.UI;

using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using Peltafen.Compliance.Commons;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.People;
using Peltafen.Compliance.SosModule.Operations;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Banking
{
    /// <summary>
    /// Reachable only on the tenant side and only by callers granted the Sos.Tenant permission.
    /// </summary>
    [MultiTenancySide(MultiTenancySides.Tenant)]
    [AbpAuthorize("Sos.Tenant")]
    public class SosBankingApplicationService : SosApplicationServiceBase, ISosBankingApplicationService
    {

        public SosBankingApplicationService()
        {
        }

        [HttpGet]
        public async Task<SosBankingOperacionDto> GetOperacion(string operacionId)
        {
            var tenantId = await GetCurrentTenantIdAsync();

            ComplianceDbContext cntx = await GetDbContextAsync();

            // An unknown id gives null, which is answered as an operation not found.
            var dbop = await cntx.SosBankingOperaciones.Where(x => x.TenantId == tenantId && x.Id == operacionId).SingleOrDefaultAsync();
            if (dbop == null)
                throw new UserFriendlyException($"No se encontró una operación asociada al identificador {operacionId}");

            // Uses the module mapper when it has a map for the entity's runtime type, which may be
            // a derived type. Otherwise it asks Compliance4LessCoreMapper for a mapper between
            // that type and the DTO.
            var mapper = SosBankingOperacionAndDto.Mapper.Configuration.IsMapped(dbop.GetType(), typeof(SosBankingOperacionDto))
                ? SosBankingOperacionAndDto.Mapper
                : Compliance4LessCoreMapper.GetMapper(dbop.GetType(), typeof(SosBankingOperacionDto));

            return mapper.Map<SosBankingOperacionDto>(dbop);
        }

        [HttpPost]
        public async Task<SosBankingOperacionListOutput> GetOperacionesForList(SosBankingOperacionListInput input)
        {
            var tenantId = await GetCurrentTenantIdAsync();

            var cntx = await GetDbContextAsync();

            // A null id list from either helper turns off that filter, because the where clauses
            // below accept every row when the list is null.
            var optypeids = await GetOperationTypesIds(cntx, tenantId, input.OperationTypes);
            var productids = await GetProductsIds(cntx, tenantId, input.ProductsFilter);

            // Each DefaultIfEmpty makes a left join, so operations lacking a product, person,
            // person type or detail row still appear, with null joined values. When
            // NaturalPersonId is 0 the name is the legal person's RazonSocial. Otherwise it is
            // built as "ApellidoPaterno ApellidoMaterno, PrimerNombre".
            var query = from op in cntx.SosBankingOperaciones
                      from pr in cntx.SosCanalVentaProductos.Where(pr => op.ProductoId == pr.ProductoId).DefaultIfEmpty()
                      from pi in cntx.People.Where(p => op.PersonId == p.Id).DefaultIfEmpty()
                      from ni in cntx.NaturalPeople.Where(ni => pi.NaturalPersonId == ni.Id).DefaultIfEmpty()
                      from li in cntx.LegalPeople.Where(pj => pi.LegalPersonId == pj.Id).DefaultIfEmpty()
                      from pt in cntx.PersonTypes.Where(p => op.PersonTypeId == p.Id).DefaultIfEmpty()
                      from sd in cntx.SosBankingOperacionDetalles.Where(x => x.TenantId == tenantId && x.Id == op.Id).DefaultIfEmpty()
                      where optypeids == null || optypeids.Contains(op.OperacionTipoId)
                      where productids == null || productids.Contains(op.ProductoId)
                      orderby op.Id ascending
                      select new SosBankingOperacionListView
                      {
                          OperacionId = op.Id,
                          Persona = new Person
                          {
                              Nombre = pi.NaturalPersonId == 0 ? li.RazonSocial : $"{ni.ApellidoPaterno} {ni.ApellidoMaterno}, {ni.PrimerNombre}",
                              TipoDocIdentidadId = pi.IdentificationTypeId,
                              TipoDocIdentidadNro = pi.IdentificationDocument,
                          },
                          Monto = sd.Monto,
                          Fecha = op.OperationDate,
                          ConceptoId = op.OperacionTipoId,
                          MonedaId = op.MonedaOperacionId,
                          PersonTipoId = op.PersonTypeId,
                          PersonTipoNombre = pt.Nombre,
                          OperacionNro = op.OperacionNro,
                          ProductoId = op.ProductoId,
                          ProductoNombre = pr.Nombre,
                      };

            input.resultSetCount++;

            // All matching rows are loaded, so totalCount counts every match before truncation.
            var result = await query.ToListAsync();
            var totalCount = result.Count;

            var dtoresult = ObjectMapper.Map<System.Collections.Generic.List<SosBankingOperacionDto>>(result);

            foreach (var it in dtoresult)
            {
                // Only ids 96, 97 and 98 get a code. Any other id leaves MonedaCodigo unset.
                switch (it.MonedaId)
                {
                    case 96:
                        it.MonedaCodigo = "PEN";
                        break;
                    case 97:
                        it.MonedaCodigo = "USD";
                        break;
                    case 98:
                        it.MonedaCodigo = "EUR";
                        break;
                    default:
                        break;
                }
            }

            // Items are reordered by id and truncated in memory. For example, with ResultSetSize
            // 100 and 250 matches, 100 items return and WasLimited is true. With exactly 100
            // matches, WasLimited is false.
            var output = new SosBankingOperacionListOutput
            {
                Items = dtoresult.OrderBy(x => x.OperacionId).Take(input.ResultSetSize).ToList(),
                WasLimited = (totalCount > input.ResultSetSize),
            };
            // The message is empty unless the result was truncated.
            output.DisplayResultMessage = output.WasLimited == true ? $"Resultado limitado a {input.ResultSetSize} registros. Si obtiene demasiados resultados pruebe una búsqueda más precisa." : string.Empty;

            return output;
        }
    }
}
