using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Peltafen.Compliance.Agent;
using Peltafen.Compliance.Data.Query;
using Peltafen.Compliance.SosModule.Parametrization;

namespace Peltafen.Compliance.SosModule.Maintenance
{
    public partial class SosMaintenanceAsyncBackgroundJob
    {
        private readonly IAcumulatorService _acumulatorService;
        private readonly IRepository<SosAcumulator, string> _acumulatorRepository;

        public SosMaintenanceAsyncBackgroundJob(IAcumulatorService acumulatorService, IRepository<SosAcumulator, string> acumulatorRepository)
        {
            _acumulatorService = acumulatorService;
            _acumulatorRepository = acumulatorRepository;
        }

        /// <summary>
        /// Recomputes every accumulator the tenant has registered, in one unit of work. An
        /// accumulator whose key names no configuration is left as it is.
        /// </summary>
        private async Task RecomputeRegisteredAcumulators(JobArgs args)
        {
            using var uow = UnitOfWorkManager.Begin();
            using (UnitOfWorkManager.Current.SetTenantId(args.TenantId))
            {
                // The accumulator service works on the unit of work's connection.
                SqlServerApi dbapi = null;
                foreach (var acumulatorId in _acumulatorRepository.GetAll().Select(a => a.Id).ToList())
                {
                    var acumulator = _acumulatorService.GetAcumulator(args.TenantId, dbapi, acumulatorId);
                    var config = _acumulatorService.GetConfigurationForAcumulator(args.TenantId, dbapi, acumulatorId);
                    if (config != null)
                        _acumulatorService.RecomputeAcumulator(args.TenantId, dbapi, config, acumulator);
                }
            }
            await uow.CompleteAsync();
        }
    }
}
