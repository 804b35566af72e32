/*
 * Lists the current context's companies and branches as key/value options, sorted by name, with
 * the id as text for the key and Nombre as the value. For example, Id 7 with Nombre North gives
 * Key "7" and Value "North". Both methods query the context that
 * ComplianceUnitOfWorkExtensions.CurrentDbContext returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Commons;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// The current tenant's companies and branches as options.
    /// </summary>
    public static class ComplianceDataCatalogs
    {
        public static async Task<IEnumerable<ElementOptions>> OptionsEmpresas() =>
            await ComplianceUnitOfWorkExtensions.CurrentDbContext().Empresas.OrderBy(e => e.Nombre)
                .Select(e => new ElementOptions { Key = e.Id.ToString(), Value = e.Nombre }).ToListAsync();

        public static async Task<IEnumerable<ElementOptions>> OptionsBranches() =>
            await ComplianceUnitOfWorkExtensions.CurrentDbContext().Sucursales.OrderBy(e => e.Nombre)
                .Select(e => new ElementOptions { Key = e.Id.ToString(), Value = e.Nombre }).ToListAsync();
    }
}
