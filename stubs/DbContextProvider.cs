// Stand-in for ABP's EF Core integration (Abp.EntityFrameworkCore, not served here): the DbContext of
// the current unit of work, and the GetDbContext extensions.
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.Uow;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore
{
    public interface IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        TDbContext GetDbContext();

        Task<TDbContext> GetDbContextAsync();
    }

    public class UnitOfWorkDbContextProvider<TDbContext> : IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        private readonly ICurrentUnitOfWorkProvider _currentUnitOfWorkProvider;

        public UnitOfWorkDbContextProvider(ICurrentUnitOfWorkProvider currentUnitOfWorkProvider)
        {
            _currentUnitOfWorkProvider = currentUnitOfWorkProvider;
        }

        /// <summary>
        /// With no current unit of work this dereferences null, where ABP throws an exception
        /// saying a DbContext can only be created inside a unit of work.
        /// </summary>
        public TDbContext GetDbContext() => _currentUnitOfWorkProvider.Current.GetDbContext<TDbContext>();

        public Task<TDbContext> GetDbContextAsync() => Task.FromResult(GetDbContext());
    }
}

namespace Abp.EntityFrameworkCore.Uow
{
    public static class UnitOfWorkExtensions
    {
        public static TDbContext GetDbContext<TDbContext>(this IActiveUnitOfWork unitOfWork) where TDbContext : DbContext
        {
            if (unitOfWork is not EfCoreUnitOfWork efCoreUnitOfWork)
            {
                throw new AbpException("The current unit of work is not an EfCoreUnitOfWork.");
            }
            return efCoreUnitOfWork.GetOrCreateDbContext<TDbContext>();
        }

        public static Task<TDbContext> GetDbContextAsync<TDbContext>(this IActiveUnitOfWork unitOfWork) where TDbContext : DbContext
        {
            return Task.FromResult(unitOfWork.GetDbContext<TDbContext>());
        }
    }
}
