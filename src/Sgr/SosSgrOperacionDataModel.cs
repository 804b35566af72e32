/*
 * Defines a plain property bag for one Sgr operation as used by the generic DataModel layer, with
 * no logic of its own. It carries the operation's identity, tenant, dates, person, optional
 * account and product, amounts in the operation currency and in local currency, transaction
 * company and branch, rule flags and creation audit fields.
 */
using Peltafen.Compliance.Data;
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
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.People;
using Abp.Domain.Repositories;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Sgr {
	public class SosSgrOperacionDataModel : DataModel {
		public string Id { get; set; }
		public int TenantId { get; set; }
		public bool EsManual { get; set; }
		public int Expansion { get; set; }
		public string ExpansionFromId { get; set; }
		public string ExpansionConfig { get; set; }
		public string AcumulatorInfo { get; set; }
		public string AlertConfigurations { get; set; }
		public string OperacionNro { get; set; }
		public long OperacionTipoId { get; set; }
		public DateTime FechaOperacion { get; set; }
		public DateTime FechaInformacion { get; set; }
		public long PersonId { get; set; }
		/// <summary>
		/// Only the properties typed with a question mark can be absent. The others are value types
		/// that read 0, false or DateTime.MinValue when never set.
		/// </summary>
		public long? CuentaId { get; set; }
		public long? ProductoId { get; set; }
		public long? OficialCuentaUserId { get; set; }
		public long MonedaOperacionId { get; set; }
		public decimal MontoMonedaOperacion { get; set; }
		public decimal MontoMonedaLocal { get; set; }
		/// <summary>
		/// The amounts are decimal, but Coeficiente is a double.
		/// </summary>
		public double Coeficiente { get; set; }
		public int EmpresaTransaccionId { get; set; }
		public int? SucursalTransaccionId { get; set; }
		public string BusinessRulesIdentfier { get; set; }
		public bool SkipBusinessRules0 { get; set; }
		public bool BusinessRules0 { get; set; }
		public bool BusinessRules1 { get; set; }
		public DateTime CreationTime { get; set; }
		public long? CreatorUserId { get; set; }
	}
}
