/*
 * Reads the currencies from the current unit of work's DbContext, ordered by Nombre, as key/value
 * options whose key is the id as text. The query runs asynchronously and returns a materialized
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.SosModule.AppServices.Catalogs
{
    public static class SosCatalogHelper
    {
        /// <summary>
        /// The current tenant's currencies as options.
        /// </summary>
        public static async Task<IEnumerable<ElementOptions>> GetSosMoneda() =>
            await ComplianceUnitOfWorkExtensions.CurrentDbContext().SosMonedas.OrderBy(m => m.Nombre)
                .Select(m => new ElementOptions { Key = m.Id.ToString(), Value = m.Nombre }).ToListAsync();
    }
}
