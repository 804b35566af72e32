using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.EntityFrameworkCore
{
    public static class ComplianceUnitOfWorkExtensions
    {
        /// <summary>
        /// The unit of work's context of that type.
        /// </summary>
        public static TDbContext GetDbContext<TDbContext>(this IActiveUnitOfWork unitOfWork) where TDbContext : DbContext
            => Abp.EntityFrameworkCore.Uow.UnitOfWorkExtensions.GetDbContext<TDbContext>(unitOfWork);
    }
}
