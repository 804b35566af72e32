using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Peltafen.Compliance.SosModule.Universal;

namespace Peltafen.Compliance.SosModule
{
    public partial class SosUniversalApplicationService
    {
        /// <summary>
        /// The stored alert snapshots; set by the container.
        /// </summary>
        public IRepository<SosAlertSnapshotStore, long> _snapshotStoreRepository { get; set; }

        /// <summary>
        /// Returns true when another link of the current tenant already ties the same person to the
        /// same account; an edit passes its own id so the row being edited is skipped.
        /// </summary>
        private async Task<bool> ExistsCuentaPerson(long sosCuentaId, long personId, int tenantId, SosCuentaPersonEditInput input)
        {
            using var _ = UnitOfWorkManager.Current.SetTenantId(tenantId);
            var id = input.Id ?? 0;
            return await this._sosCuentaPersonRepository.FirstOrDefaultAsync(
                cp => cp.Id != id && cp.SosCuentaId == sosCuentaId && cp.PersonId == personId) != null;
        }
    }
}
