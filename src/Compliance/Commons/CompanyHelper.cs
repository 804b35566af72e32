using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Commons
{
    /// <summary>
    /// The catalog tables of Descriptive.GetCatálogoDescripciones.
    /// </summary>
    public enum TablasCatálodo
    {
        EmpresasTransaccion
    }

    public static class CompanyHelper
    {
        /// <summary>
        /// The provinces of Mexico (country code MX) of the current tenant.
        /// </summary>
        public static async Task<IEnumerable<ElementOptions>> GetProvinceMXList()
        {
            var context = ComplianceUnitOfWorkExtensions.CurrentDbContext();
            return await context.Set<Provincia>()
                .Where(p => context.Set<Pais>().Any(c => c.Id == p.PaisId && c.Codigo == "MX"))
                .OrderBy(p => p.Nombre)
                .Select(p => new ElementOptions { Key = p.Id.ToString(), Value = p.Nombre })
                .ToListAsync();
        }
    }
}
