using System.Transactions;

namespace Peltafen.Compliance
{
    /// <summary>
    /// ABP's unit of work options, with IsTransactionScopeAvailable: false when the unit of work may
    /// not join the surrounding one (it then runs on its own).
    /// </summary>
    public class UnitOfWorkOptions : Abp.Domain.Uow.UnitOfWorkOptions
    {
        public bool IsTransactionScopeAvailable
        {
            get => Scope != TransactionScopeOption.RequiresNew;
            set => Scope = value ? null : TransactionScopeOption.RequiresNew;
        }
    }
}
