using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Peltafen.Compliance.Data;
using Peltafen.Compliance.EntityFrameworkCore;

namespace Peltafen.Compliance.People
{
    public static class TablasPeople
    {
        public static class PersonsIdentificationType
        {
            public const string Pasaporte = "Pasaporte";
        }
    }

    public static class PeopleIdentification
    {
        /// <summary>
        /// The current tenant's identification types as options, the one named first in front
        /// (codigo: the list's version).
        /// </summary>
        public static async Task<IEnumerable<ElementOptions>> GetIdentificationTypesList(string codigo, string first) =>
            await ComplianceUnitOfWorkExtensions.CurrentDbContext().Set<IdentificationType>()
                .OrderBy(t => t.Nombre != first).ThenBy(t => t.Nombre)
                .Select(t => new ElementOptions { Key = t.Id.ToString(), Value = t.Nombre }).ToListAsync();
    }
}
