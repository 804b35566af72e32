/*
 * Declares which capture-only repositories the account-person link screen may use: people,
 * accounts and account-person links. Each is recognized in four spellings, with a dot or an
 * underscore between segments and with captureonly or capture-only as the suffix.
 * GetRepositoryDataServiceType maps each of those 12 names to the data service class that handles
 * it.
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
using System.Threading.Tasks;
using Peltafen.Compliance.EntityFrameworkCore;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.People;
using Abp.Domain.Repositories;
using Peltafen.Compliance.SosModule.Parametrization;
using Peltafen.Compliance.Commons;

namespace Peltafen.Compliance.SosModule.Universal {
	public class SosCuentaPersonCaptureOnlyRepositoryServices : RepositoryServices, ITransientDependency {

		/// <summary>
		/// The result depends only on the name, never on tenantId. The answer is returned as an
		/// already completed task.
		/// </summary>
		public override Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName) {

			// Matching is exact and case-sensitive, so sos_cuentas and sos_cuentas_persons are
			// distinct labels and neither matches the other by prefix.
			switch (repositoryName) {
				case "tenant%human_lists.people%captureonly":
				case "tenant%human_lists.people%capture-only":
				case "tenant%human_lists_people%captureonly":
				case "tenant%human_lists_people%capture-only":
					return Task.FromResult(true);
				case "tenant%business_catalogs.sos_cuentas%captureonly":
				case "tenant%business_catalogs.sos_cuentas%capture-only":
				case "tenant%business_catalogs_sos_cuentas%captureonly":
				case "tenant%business_catalogs_sos_cuentas%capture-only":
					return Task.FromResult(true);
				case "tenant%business_catalogs.sos_cuentas_persons%captureonly":
				case "tenant%business_catalogs.sos_cuentas_persons%capture-only":
				case "tenant%business_catalogs_sos_cuentas_persons%captureonly":
				case "tenant%business_catalogs_sos_cuentas_persons%capture-only":
					return Task.FromResult(true);
			}

			return Task.FromResult(false);
		}

		/// <summary>
		/// For example, "tenant%business_catalogs.sos_cuentas_persons%captureonly" resolves to
		/// SosCuentaPersonCaptureOnlyDataServices, while the same name without _persons resolves to
		/// SosCuentaCaptureOnlyDataServices.
		/// </summary>
		public override Type GetRepositoryDataServiceType(string repositoryName) {

			switch (repositoryName) {
				case "tenant%business_catalogs.sos_cuentas%captureonly":
				case "tenant%business_catalogs.sos_cuentas%capture-only":
				case "tenant%business_catalogs_sos_cuentas%captureonly":
				case "tenant%business_catalogs_sos_cuentas%capture-only":
					return typeof(SosCuentaCaptureOnlyDataServices);
				case "tenant%business_catalogs.sos_cuentas_persons%captureonly":
				case "tenant%business_catalogs.sos_cuentas_persons%capture-only":
				case "tenant%business_catalogs_sos_cuentas_persons%captureonly":
				case "tenant%business_catalogs_sos_cuentas_persons%capture-only":
					return typeof(SosCuentaPersonCaptureOnlyDataServices);
				case "tenant%human_lists.people%captureonly":
				case "tenant%human_lists.people%capture-only":
				case "tenant%human_lists_people%captureonly":
				case "tenant%human_lists_people%capture-only":
					return typeof(PeopleCaptureOnlyDataServices);
			}

			// Any name not accepted above gives null.
			return null;

		}
	}
}
