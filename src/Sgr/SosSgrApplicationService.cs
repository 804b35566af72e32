/*
 * Gives tenant users read access to Sgr operations stored per tenant. GetOperacion returns one
 * operation mapped to a DTO. GetOperacionesForList collects the optional filters into arrays and
 * composes a single query that joins operations with types, people, currencies, accounts,
 * products, companies and users. It then counts the matches and fetches one page sorted by
 * operation date, newest first. Every query is limited to a single tenant id.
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

namespace Peltafen.Compliance.SosModule.Sgr {
	/// <summary>
	/// Both attributes cover every method here: the service works only on the tenant side and only
	/// for callers holding Sos.Tenant.
	/// </summary>
	[MultiTenancySide(MultiTenancySides.Tenant)]
	[AbpAuthorize("Sos.Tenant")]
	public class SosSgrApplicationService : SosApplicationServiceBase, ISosSgrApplicationService {

		public SosSgrApplicationService()
			: base() {
		}

		[HttpGet]
		public async Task<SosSgrOperacionDto> GetOperacion(string operacionId) {

			// Create the dbcontext
			var cntx = await GetTenantComplianceConnectionContext();
			// A context without a tenant id falls back to 0, so only rows with TenantId 0 could
			// match.
			var tenantId = cntx.TenantId.GetValueOrDefault();

			// The tenant condition means an id owned by another tenant finds nothing.
			// FirstOrDefaultAsync then returns null, and null is handed to the mapper.
			var operacion = await cntx.SosSgrOperacions.Where(t => t.Id == operacionId && t.TenantId == tenantId).FirstOrDefaultAsync();

			return ObjectMapper.Map<SosSgrOperacionDto>(operacion);

		}

		[HttpPost]
		public async Task<SosSgrOperacionListOutput> GetOperacionesForList(SosSgrOperacionListInput input) {

			// This method takes its tenant from the base class, whereas GetOperacion reads it from
			// the context.
			var tenantId = GetTenantId();

			// Create the dbcontext
			var cntx = await GetTenantComplianceConnectionContext();

			// Filter lists are reduced to id arrays so that Contains can be translated to an SQL
			// IN list. The query tests the input list for null, not the array, so a null list
			// skips the filter. An empty list, however, produces an empty array that matches no
			// row.
			var optypeids = input.OpTypeIdsForFilter == null ? null : input.OpTypeIdsForFilter.Select(t => t.Id).ToArray();
			var productids = input.ProductIdsForFilter == null ? null : input.ProductIdsForFilter.Select(t => t.Id).ToArray();
			var empresaids = input.EmpresaIdsForFilter == null ? null : input.EmpresaIdsForFilter.Select(t => t.Id).ToArray();
			var cuentaids = input.CuentaIdsForFilter == null ? null : input.CuentaIdsForFilter.Select(t => t.Id).ToArray();
			var personids = input.PersonIdsForFilter == null ? null : input.PersonIdsForFilter.Select(t => t.Id).ToArray();
			// Origins are matched by Name against the operation's CreationApp.
			var origins = input.OriginsForFilter == null ? null : input.OriginsForFilter.Select(t => t.Name).ToArray();
			// The company filter compares a name with the name of the company on the operation's
			// account.
			var empresa = input.Empresa == null ? null : input.Empresa.Name;

			// Get all the selected entities
			var query = from o in cntx.SosSgrOperacions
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
						select new SosSgrOperacionListView {
							// The operation type, person, both currencies and the creator user are
							// inner joins, so an operation missing any of them is dropped.
							// Account, product and the two companies are left joins and can be
							// null, so any filter on the account's company removes operations that
							// have no account. OperacionTipoMonto becomes 0 when the type has no
							// amount.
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

			// Counting happens before paging, so TotalCount reflects all matches. For example,
			// with 95 matches, SkipCount 0 and MaxResultCount 25, Items holds the 25 newest
			// operations and TotalCount is 95.
			var totalCount = await query.CountAsync();
			var items = await query.Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync();

			return new SosSgrOperacionListOutput() {
				Items = items,
				TotalCount = totalCount
			};
		}

	}
}
