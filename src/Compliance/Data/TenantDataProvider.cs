using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Localization;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// A tenant's rows of a descriptive table, by name.
    /// </summary>
    public static class TenantDataProvider
    {
        public static async Task<List<Descriptive>> GetByTableEnumerableAsync<T>(int? tenantId, ILocalizationManager localizationManager, ComplianceDbContext context) where T : Descriptive =>
            (await Rows<T>(tenantId, context)).Cast<Descriptive>().ToList();

        /// <summary>
        /// The rows of the table that the list named code offers (its name titles the column).
        /// </summary>
        public static Task<List<Descriptive>> GetByOnlyCodeTableEnumerableAsync<T>(int? tenantId, string code, ILocalizationManager localizationManager, ComplianceDbContext context) where T : Descriptive =>
            GetByTableEnumerableAsync<T>(tenantId, localizationManager, context);

        /// <summary>
        /// The rows the predicate keeps, given the tenant's parameters named code (TenantParameters,
        /// a JSON object).
        /// </summary>
        public static async Task<List<T>> GetByCodeEnumerableAsync<T>(int? tenantId, string code, ILocalizationManager localizationManager, ComplianceDbContext context,
            Func<T, IDictionary<string, object>, bool> predicate) where T : Descriptive
        {
            var content = await context.TenantParameters.Where(p => p.TenantId == tenantId && p.Name == code).Select(p => p.Content).FirstOrDefaultAsync();
            var parameters = JsonConvert.DeserializeObject<Dictionary<string, object>>(content ?? "{}");
            return (await Rows<T>(tenantId, context)).Where(it => predicate(it, parameters)).ToList();
        }

        private static Task<List<T>> Rows<T>(int? tenantId, ComplianceDbContext context) where T : Descriptive =>
            context.Set<T>().Where(it => it.TenantId == tenantId).OrderBy(it => it.Nombre).ToListAsync();
    }
}
