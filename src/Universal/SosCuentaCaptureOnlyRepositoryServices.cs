/*
 * Describes the two capture-only repositories this module serves, "SosCuenta" and "Monitoreo":
 * which names it answers for, which column options each offers and which data service type imports
 * rows for each. GetColumnsOptionsAsync gives fixed option lists. For accounts it also adds
 * tenant-dependent lists read from stored accounts and descriptives, when a tenant is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.Data;

namespace Peltafen.Compliance.SosModule.Universal
{
    public partial class SosCuentaCaptureOnlyRepositoryServices: RepositoryServices, ITransientDependency
    {
        public override Task<bool> DoesServiceRepositoryAsync(int? tenantId, string repositoryName)
        {
            // Only these two names get true; the match is exact and case-sensitive.
            return Task.FromResult(new string[2] { nameof(SosCuenta), "Monitoreo" }.Contains(repositoryName));
        }

        public override async Task<IEnumerable<RepositoryColumnOptions>> GetColumnsOptionsAsync(int? tenantId, string repositoryName)
        {
            var list = new List<RepositoryColumnOptions>();
            // An unknown repository name matches no case and gets an empty list.
            switch (repositoryName)
            {
                case "Monitoreo":
                {
                    var option = new RepositoryColumnOptions
                    {
                        Name = "ResultType",
                        SuppressUi = false,
                        DefaultValue = "Sin clasificar"
                    };
                    // The indexes are the keys offered to the form; Unknown sits at 99, apart from
                    // 0 to 4.
                    option.Domain[0] = "SosUniversalMonitoringResultType.Inadmisible";
                    option.Domain[1] = "SosUniversalMonitoringResultType.Retenido";
                    option.Domain[2] = "SosUniversalMonitoringResultType.Admisible";
                    option.Domain[3] = "SosUniversalMonitoringResultType.SinEvaluar";
                    option.Domain[4] = "SosUniversalMonitoringResultType.Evento";
                    option.Domain[99] = "SosUniversalMonitoringResultType.Unknown";
                    list.Add(option);
                    break;
                }
                case nameof(SosCuenta):
                {
                    var option = new RepositoryColumnOptions
                    {
                        Name = "TipoCuenta",
                        SuppressUi = false,
                        DefaultValue = "Sin clasificar"
                    };
                    // Account type codes are keyed 0 to 9 in this order, with "Sin clasificar" as
                    // the default.
                    option.Domain[0] = "CA";
                    option.Domain[1] = "CO";
                    option.Domain[2] = "IN";
                    option.Domain[3] = "LO";
                    option.Domain[4] = "PF";
                    option.Domain[5] = "PZ";
                    option.Domain[6] = "TC";
                    option.Domain[7] = "PT";
                    option.Domain[8] = "TI";
                    option.Domain[9] = "CLEAR";
                    list.Add(option);
                    // The Correspondencia and Clasificacion options depend on stored data, so they
                    // are built only when a tenant is given, inside that tenant's scope.
                    if (tenantId.HasValue)
                    {
                        using (UnitOfWorkManager.Current.SetTenantId(tenantId))
                        {
                            // All accounts are loaded, and a null Clasificacion becomes
                            // "SinClasificacion" before duplicates are removed; the list index of
                            // each value becomes its option key below.
                            var clasificaciones = SosCuentaRepository.GetAllList().Select((SosCuenta p) => p.Clasificacion ?? "SinClasificacion").Distinct().ToList();
                            option = new RepositoryColumnOptions
                            {
                                Name = "Correspondencia",
                                SuppressUi = false
                            };
                            foreach (Descriptive item in await DescriptiveRepository.GetAllListAsync((Descriptive p) => p.ModuleTypeKey == GlobalDescriptives.Correspondencia))
                            {
                                // Correspondence options are keyed by the descriptive's own Id,
                                // not by position.
                                option.Domain[item.Id] = item.Nombre;
                            }
                            list.Add(option);
                            var empresas = await EmpresaRepository.GetAllListAsync((Empresa p) => true);
                            // The list is empty only when the tenant has no accounts at all, since
                            // null classifications were already turned into a value; in that case
                            // no Clasificacion option is added.
                            if (clasificaciones.Count > 0)
                            {
                                option = new RepositoryColumnOptions
                                {
                                    Name = "Clasificacion",
                                    SuppressUi = false
                                };
                                for (int i = 0; i < clasificaciones.Count; i++)
                                {
                                    // Keys follow list order: for distinct values "A" and
                                    // "SinClasificacion" the keys are 0 and 1, so the numbering
                                    // can shift as the stored data changes.
                                    option.Domain[i] = clasificaciones[i];
                                }
                                list.Add(option);
                            }
                        }
                    }
                    // PerfilGanancias is added with or without a tenant, so it is always the last
                    // option for accounts.
                    option = new RepositoryColumnOptions
                    {
                        Name = "PerfilGanancias",
                        DefaultValue = "Supuesto",
                        SuppressUi = false
                    };
                    option.Domain[0] = "Confirmado";
                    option.Domain[1] = "Supuesto";
                    list.Add(option);
                    break;
                }
            }
            return list;
        }

        public override Type GetRepositoryDataServiceType(string repositoryName)
        {
            // Each supported repository name maps to the data service that imports its rows; any
            // other name throws ArgumentException.
            return repositoryName switch
            {
                nameof(SosCuenta) => typeof(SosCuentaCaptureOnlyDataServices),
                "Monitoreo" => typeof(SosUniversalMonitoreoCaptureOnlyDataServices),
                _ => throw new ArgumentException("RepositoryName doesn't exist: " + repositoryName),
            };
        }
    }
}
