/*
 * Serves SOS threshold values through IValueProvider. GetOptionsAsync lists a tenant's thresholds
 * as pairs with the value as the name and the id as the value, and GetValueAsync resolves one id
 * back to its value. Each call runs in its own unit of work with a DbContext that is resolved and
 * disposed within it.
 */
using Abp;
using Abp.Dependency;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.SosModule
{
    public partial class SosUmbralValueProvider : IValueProvider, ITransientDependency
    {
        public string ProviderName => SosUmbralMetadata.ProviderName;
        public string ProviderDisplayName => "Umbrales Sos";

        public async Task<NameValue[]> GetOptionsAsync(int? tenantId)
        {
            return await UnitOfWorkManager.WithUnitOfWorkAsync(async () => 
            {
                using var dbContextWrapper = IocResolver.ResolveAsDisposable<ComplianceDbContext>();
                var dbContext = dbContextWrapper.Object;
                var umbrales = dbContext.SosUmbral;

                var filtrado = await umbrales.FindByTenant(tenantId).ToArrayAsync();
                return Array.ConvertAll(filtrado, umbral => new NameValue(umbral.Valor, umbral.Id.ToString()));
            });
        }

        public async Task<object> GetValueAsync(int? tenantId, string name)
        {
            return await UnitOfWorkManager.WithUnitOfWorkAsync(async() =>
            {
                using var dbContextWrapper = IocResolver.ResolveAsDisposable<ComplianceDbContext>();
                var dbContext = dbContextWrapper.Object;
                var umbrales = dbContext.SosUmbral;

                // The name must be a numeric id: long.Parse throws FormatException or
                // OverflowException otherwise, and an unknown id returns a message containing the
                // id instead of null.
                var id = long.Parse(name);
                var umbral = await umbrales.FindByTenantAndId(tenantId, id).FirstOrDefaultAsync();
                return umbral != null ? umbral.Valor : $"Información no disponible [{id}]";
            });
        }
    }
}
