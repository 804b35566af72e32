/*
 * Supplies the shared pieces of AcumulatorsPersonInformationService: a property-injected
 * unit-of-work manager and logger, and GetTenant, which only turns the tenant id into a nullable
 * int.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Peltafen.Compliance.SosModule.PersonInformationServices
{
    public partial class AcumulatorsPersonInformationService : ITransientDependency
    {
        public IUnitOfWorkManager UnitOfWorkManager { get; set; }

        /// <summary>
        /// Defaults to a logger that discards messages, so logging works even when none is
        /// injected.
        /// </summary>
        public ILogger<AcumulatorsPersonInformationService> Logger { get; set; } = NullLogger<AcumulatorsPersonInformationService>.Instance;

        /// <summary>
        /// The tenant whose context the information is read from.
        /// </summary>
        private static int? GetTenant(int tenantId) => tenantId;
    }
}
