/*
 * Gives tenant users read access to Psp operations in the tenant's compliance database.
 * GetOperacion fetches one operation by id and maps it to a DTO. GetOperacionesForList turns the
 * optional filter lists into arrays and builds one joined LINQ query over operations and their
 * catalogs. It then runs that query twice, once to count and once to fetch a page. Both methods
 * get the tenant's database context from the base class and limit every query to one tenant id.
 */
using Abp.Authorization;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Services;
using Abp.Extensions;
using Abp.Localization;
using Abp.MultiTenancy;
using Abp.Runtime.Caching;
using Peltafen.Compliance.Authorization.Users;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.People;
using Abp.Domain.Repositories;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.Commons;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc;

namespace Peltafen.Compliance.SosModule.Psp {
	/// <summary>
	/// Both attributes apply to every method below: the service is exposed only on the tenant side
	/// and only to callers holding the Sos.Tenant permission.
	/// </summary>
	[MultiTenancySide(MultiTenancySides.Tenant)]
	[AbpAuthorize("Sos.Tenant")]
	public class SosPspApplicationService : SosApplicationServiceBase, ISosPspApplicationService {

		public SosPspApplicationService()
			: base() {
		}

		[HttpGet]
		public async Task<SosPspOperacionDto> GetOperacion(string operacionId) {

			// Create the dbcontext
			var cntx = await GetTenantComplianceConnectionContext();

			// If the context carries no tenant id, GetValueOrDefault yields 0, and the lookup then
			// matches only rows stored with TenantId 0.
			var tenantId = cntx.TenantId.GetValueOrDefault();

			// Because the match is on tenant as well as id, an id that exists under another tenant
			// returns no row. FirstOrDefaultAsync then gives null, and that null is what reaches
			// the mapper.
			var operacion = await cntx.SosPspOperacions.Where(t => t.Id == operacionId && t.TenantId == tenantId).FirstOrDefaultAsync();

			return ObjectMapper.Map<SosPspOperacionDto>(operacion);

		}

		[HttpPost]
		public async Task<SosPspOperacionListOutput> GetOperacionesForList(SosPspOperacionListInput input) {

			// Unlike GetOperacion, this method takes the tenant from the base class, not from the
			// context.
			var tenantId = GetTenantId();

			// Create the dbcontext
			var cntx = await GetTenantComplianceConnectionContext();

			// Each filter list becomes a plain array so that Contains can become an SQL IN list.
			// The null test in the query checks the input list, not the array. A null list turns
			// that filter off, but an empty list gives an empty array, so Contains matches nothing
			// and the result is empty.
			var optypeids = input.OpTypeIdsForFilter == null ? null : input.OpTypeIdsForFilter.Select(t => t.Id).ToArray();
			var productids = input.ProductIdsForFilter == null ? null : input.ProductIdsForFilter.Select(t => t.Id).ToArray();
			var empresaids = input.EmpresaIdsForFilter == null ? null : input.EmpresaIdsForFilter.Select(t => t.Id).ToArray();
			var cuentaids = input.CuentaIdsForFilter == null ? null : input.CuentaIdsForFilter.Select(t => t.Id).ToArray();
			var personids = input.PersonIdsForFilter == null ? null : input.PersonIdsForFilter.Select(t => t.Id).ToArray();
			// Origins are matched by Name against each operation's CreationApp.
			var origins = input.OriginsForFilter == null ? null : input.OriginsForFilter.Select(t => t.Name).ToArray();
			// The company is filtered by name, not by id, against the company linked to the
			// operation's account.
			var empresa = input.Empresa == null ? null : input.Empresa.Name;

			// Get all the selected entities
			var query = from o in cntx.SosPspOperacions
						where o.TenantId == tenantId &&
							(input.OriginsForFilter == null || origins.Contains(o.CreationApp))
						join ot in cntx.SosOperacionTipos on o.OperacionTipoId equals ot.Id
						join p in cntx.HlPeople on o.PersonId equals p.PersonId
						from c in cntx.SosCuentas.Where(c => c.Id == o.CuentaId).DefaultIfEmpty()
						from pd in cntx.SosProductos.Where(pd => pd.Id == o.ProductoId).DefaultIfEmpty()
						join me in cntx.SosMonedas on o.MonedaOperacionId equals me.Id
						join local in cntx.SosMonedas on me.MonedaLocalId equals local.Id
						from emptr in cntx.Empresas.Where(emptr => emptr.Id == o.EmpresaTransaccionId).DefaultIfEmpty()
						join oficial in cntx.ComplianceUsers on o.CreatorUserId equals oficial.Id
						from cuentaEmpresa in cntx.Empresas.Where(cuentaEmpresa => cuentaEmpresa.Id == c.EmpresaId).DefaultIfEmpty()
						from operacionUser in cntx.ComplianceUsers.Where(operacionUser => operacionUser.Id == o.CreatorUserId).DefaultIfEmpty()
						where o.TenantId == tenantId &&
							(input.OpTypeIdsForFilter == null || optypeids.Contains(o.OperacionTipoId)) &&
							(input.ProductIdsForFilter == null || productids.Contains(o.ProductoId)) &&
							(input.EmpresaIdsForFilter == null || empresaids.Contains(c.EmpresaId)) &&
							(input.CuentaIdsForFilter == null || cuentaids.Contains(o.CuentaId)) &&
							(input.PersonIdsForFilter == null || personids.Contains(o.PersonId)) &&
							(input.FechaOperacionFrom == null || o.FechaOperacion >= input.FechaOperacionFrom) &&
							(input.FechaOperacionTo == null || o.FechaOperacion <= input.FechaOperacionTo) &&
							(input.Empresa == null || cuentaEmpresa.Nombre == empresa)
						orderby o.FechaOperacion descending
						select new SosPspOperacionListView {
							// Rows come from inner joins with the operation type, the person, the
							// operation currency, its local currency and the creator in
							// ComplianceUsers, so an operation missing any of these is left out.
							// Account, product and both companies are left joins and may be null,
							// which means the company-id and company-name filters exclude
							// operations that have no account. OperacionTipoMonto falls back to 0
							// when the type has no amount.
							OperacionId = o.Id,
							OperacionTipoId = o.OperacionTipoId,
							OperacionTipoName = ot.Name,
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
							MonedaOperacionName = me.Name,
							MonedaOperacionCoeficiente = o.Coeficiente,
							MontoMonedaOperacion = o.MontoMonedaOperacion,
							LocalMonedaOperacionName = local.Name,
							MontoMonedaLocal = o.MontoMonedaLocal,
							FechaOperacion = o.FechaOperacion,
							FechaInformacion = o.FechaInformacion,
							ProductoId = o.ProductoId,
							ProductoName = pd.Name,
							CuentaId = o.CuentaId,
							CuentaName = c.Name,
							CuentaEmpresaName = cuentaEmpresa.Nombre,
							CuentaFechaInicio = c.ContratoFechaInicio,
							CreationApp = o.CreationApp,
							CreationTime = o.CreationTime,
							OficialName = oficial.Name,
							CreatedDateTime = o.CreationTime,
							CreatedByFullName = operacionUser.FullName,
							// 20210621 - Agregado para devolver información de súper campos calculados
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
							TargetId = ""
						};

			// The count runs over the whole filtered query before paging, so TotalCount covers
			// every match while Items holds one page. For example, with 95 matches, SkipCount 40
			// and MaxResultCount 20, rows 41 to 60 in descending FechaOperacion order come back
			// and TotalCount is 95.
			var totalCount = await query.CountAsync();
			var items = await query.Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync();

			return new SosPspOperacionListOutput() {
				Items = items,
				TotalCount = totalCount
			};
		}

	}
}
