/*
 * Tells the generic repository layer which capture-only repositories the Sgr operation screen may
 * use, and which data service class backs each one. There are five repositories: people, accounts,
 * products, Sgr operations and operation types. Each is accepted in four spellings, with a dot or
 * an underscore between the segments and with captureonly or capture-only at the end. The two
 * switches list the same 20 names, so a name for which DoesServiceRepositoryAsync returns true
 * also gets a non-null type from GetRepositoryDataServiceType.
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
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule.Sgr {
	public class SosSgrOperacionCaptureOnlyRepositoryServices : RepositoryServices, ITransientDependency {

		/// <summary>
		/// The tenantId argument is not consulted; the answer depends only on the name and comes
		/// back as an already completed task.
		/// </summary>
		public override Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName) {

			// Case labels are exact, case-sensitive strings, so a variant such as a capitalized
			// prefix or a missing percent sign falls through to false.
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
				case "tenant%business_catalogs.sos_productos%captureonly":
				case "tenant%business_catalogs.sos_productos%capture-only":
				case "tenant%business_catalogs_sos_productos%captureonly":
				case "tenant%business_catalogs_sos_productos%capture-only":
					return Task.FromResult(true);
				case "tenant%operations.operations_sgr%captureonly":
				case "tenant%operations.operations_sgr%capture-only":
				case "tenant%operations_operations_sgr%captureonly":
				case "tenant%operations_operations_sgr%capture-only":
					return Task.FromResult(true);
				case "tenant%business_catalogs.sos_operation_types%captureonly":
				case "tenant%business_catalogs.sos_operation_types%capture-only":
				case "tenant%business_catalogs_sos_operation_types%captureonly":
				case "tenant%business_catalogs_sos_operation_types%capture-only":
					return Task.FromResult(true);
			}

			return Task.FromResult(false);
		}

		/// <summary>
		/// Maps an accepted repository name to the data service type that handles it. For example,
		/// "tenant%business_catalogs_sos_productos%capture-only" gives
		/// SosProductoCaptureOnlyDataServices.
		/// </summary>
		public override Type GetRepositoryDataServiceType(string repositoryName) {

			switch (repositoryName) {
				case "tenant%business_catalogs.sos_cuentas%captureonly":
				case "tenant%business_catalogs.sos_cuentas%capture-only":
				case "tenant%business_catalogs_sos_cuentas%captureonly":
				case "tenant%business_catalogs_sos_cuentas%capture-only":
					return typeof(SosCuentaCaptureOnlyDataServices);
				case "tenant%business_catalogs.sos_productos%captureonly":
				case "tenant%business_catalogs.sos_productos%capture-only":
				case "tenant%business_catalogs_sos_productos%captureonly":
				case "tenant%business_catalogs_sos_productos%capture-only":
					return typeof(SosProductoCaptureOnlyDataServices);
				case "tenant%human_lists.people%captureonly":
				case "tenant%human_lists.people%capture-only":
				case "tenant%human_lists_people%captureonly":
				case "tenant%human_lists_people%capture-only":
					return typeof(PeopleCaptureOnlyDataServices);
				case "tenant%operations.operations_sgr%captureonly":
				case "tenant%operations.operations_sgr%capture-only":
				case "tenant%operations_operations_sgr%captureonly":
				case "tenant%operations_operations_sgr%capture-only":
					return typeof(SosSgrOperacionCaptureOnlyDataServices);
				case "tenant%business_catalogs.sos_operation_types%captureonly":
				case "tenant%business_catalogs.sos_operation_types%capture-only":
				case "tenant%business_catalogs_sos_operation_types%captureonly":
				case "tenant%business_catalogs_sos_operation_types%capture-only":
					return typeof(SosTipoOperacionCaptureOnlyDataServices);
			}

			// Unknown names yield null, the same set for which DoesServiceRepositoryAsync returns
			// false.
			return null;

		}
	}
}
